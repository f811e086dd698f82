/*
 * Opens the strike store with three supply offers and returns to the call_strike dialog on back.
 */
using UnityEngine;
using System.IO;

public class UIButtonAddStrikeTeams: MonoBehaviour
{
	void OnClick()
	{
		InGameStoreDialog.Create( "Strikes", new string[]{"strikes_1_vc", "strikes_3_vc", "strikes_50"}, null, "call_strike" );
	}
}
