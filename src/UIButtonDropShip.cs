/*
 * Opens the drop ship selection only while the game state is ticking.
 */
using UnityEngine;

public class UIButtonDropShip : MonoBehaviour
{
	void OnClick ()
	{
		if (GameState.Instance.IsTicking)
			HudInterface.Instance.showDropShipSelect();
	}
}
