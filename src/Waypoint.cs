/*
 * Shows an action icon at this waypoint for a selected civilian and removes it when the selection
 * clears. While enabled it listens to the HUD's civilian-selected event. ShowActionIcon creates
 * the icon once and points it at whichever civilian is passed in.
 */
using System;
using UnityEngine;

public class Waypoint : MonoBehaviour
{
	public Transform attachUI;

	public GameObject actionIconTemplate;

	[NonSerialized]
	public GameObject actionIcon;

	private void OnEnable()
	{
		HudInterface instance = HudInterface.Instance;
		if (instance != null)
		{
			instance.CivilianSelectedEvent += OnCivilianSelected;
		}
	}

	private void OnDisable()
	{
		HudInterface instanceOrNull = HudInterface.InstanceOrNull;
		if (instanceOrNull != null)
		{
			instanceOrNull.CivilianSelectedEvent -= OnCivilianSelected;
		}
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = new Color(0f, 1f, 1f, 0.25f);
		Gizmos.DrawCube(transform.position, transform.localScale);
	}

	public void OnCivilianSelected(GameObject civilian)
	{
		// Only a cleared selection removes the icon; selecting a new civilian leaves it in place
		// for ShowActionIcon to retarget.
		if (civilian == null && actionIcon != null)
		{
			UnityEngine.Object.Destroy(actionIcon);
			actionIcon = null;
		}
	}

	public void ShowActionIcon(GameObject selectedCivilian)
	{
		if (selectedCivilian != null && actionIcon == null)
		{
			actionIcon = ActionIcon.Create(actionIconTemplate, gameObject, attachUI);
		}
		if (selectedCivilian != null && actionIcon != null)
		{
			actionIcon.GetComponent<WaypointActionIcon>().civilianActionTarget = selectedCivilian;
		}
	}
}
