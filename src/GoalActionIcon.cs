/*
 * When clicked with a civilian target set, sends that civilian to the owner Goal's waypoint and
 * clears all HUD selections.
 */
using UnityEngine;

public class GoalActionIcon : ActionIcon
{
	[System.NonSerialized] public GameObject civilianActionTarget = null;
	
	void OnClick ()
	{
		if (civilianActionTarget != null) {
			AICivilian actionTarget = civilianActionTarget.GetComponent<AICivilian> ();
			Goal goal = owner.GetComponent<Goal> ();
			
			actionTarget.GotoLocation (goal.waypoint.position);
			HudInterface.Instance.clearAllSelections ();
		}
	}
}
