/*
 * Clicking this button asks the HUD to hide all its dialogs.
 */
using UnityEngine;

public class UIButtonHidePauseDialog : MonoBehaviour
{
	void OnClick()
	{
		HudInterface.Instance.hideAllDialogs();
	}
}
