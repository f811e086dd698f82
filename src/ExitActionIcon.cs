/*
 * When clicked with a civilian target set, sends that civilian to the owner Exit's door and clears
 * all HUD selections.
 */
using UnityEngine;

public class ExitActionIcon : ActionIcon
{
	[System.NonSerialized] public GameObject civilianActionTarget = null;
	
	void OnClick ()
	{
		if (civilianActionTarget != null) {
			AICivilian actionTarget = civilianActionTarget.GetComponent<AICivilian> ();
			Exit exit = owner.GetComponent<Exit> ();
			
			actionTarget.GotoLocation (exit.door.position);
			HudInterface.Instance.clearAllSelections ();
		}
	}
}
