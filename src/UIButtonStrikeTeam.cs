/*
 * Clicking opens the HUD's strike team selection.
 */
using UnityEngine;

public class UIButtonStrikeTeam : MonoBehaviour
{
	void OnClick ()
	{
		HudInterface.Instance.showStrikeTeamSelect();
	}
}
