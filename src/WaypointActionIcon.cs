/*
 * Clicking this waypoint icon sends the stored civilian to the position of the Waypoint on owner,
 * then clears all HUD selections.
 */
using System;

using UnityEngine;

public class WaypointActionIcon : ActionIcon
{
	[NonSerialized]
	public GameObject civilianActionTarget;

	private void OnClick()
	{
		if (civilianActionTarget != null)
		{
			AICivilian ai = civilianActionTarget.GetComponent<AICivilian>();
			Waypoint waypoint = owner.GetComponent<Waypoint>();
							
			ai.GotoLocation(waypoint.transform.position);
		
			HudInterface.Instance.clearAllSelections();
		}
	}
}
