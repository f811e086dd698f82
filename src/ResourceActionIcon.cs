/*
 * On click, asks the target civilian to schedule a pickup for the owner, then clears HUD
 * selections.
 */
using UnityEngine;

public class ResourceActionIcon : ActionIcon
{
	[System.NonSerialized]
	public GameObject civilianActionTarget;
	
	private void OnClick()
	{
		if(civilianActionTarget != null)
		{
			AICivilian civ = civilianActionTarget.GetComponent<AICivilian>();
			civ.SchedulePickup(owner);
			HudInterface.Instance.clearAllSelections();
		}
		
	}
}
