/*
 * Clicking docks the capsule linked to the HUD panel and reports the dailybread hint.
 */
using UnityEngine;

public class CapsuleHudDockButton : MonoBehaviour
{
	public CapsuleHudItem capsuleHud;
	
	private void OnClick ()
	{
		capsuleHud.DockCapsule();
		
		PlayerHints.Instance.reportButDontUnlockHint("dailybread");
	}
}
