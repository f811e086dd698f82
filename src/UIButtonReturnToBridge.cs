/*
 * Clicking this button asks the HUD to leave the current game through ExitGame.
 */
using UnityEngine;

public class UIButtonReturnToBridge : MonoBehaviour
{
	void OnClick()
	{
		HudInterface.Instance.ExitGame();
	}
}
