/*
 * Sets or clears a collectable's pickup schedule from the radial menu. Start removes the button's
 * parent when the schedule already has this button's value, leaving only the button that changes
 * it.
 */
using UnityEngine;

public class UIButtonSetResourcePickup : MonoBehaviour
{
	public bool enablePickupSchedule;
	public CollectableRadialMenu menu;
	
	private ResourceCollectable collectable;
	
	private void Start()
	{
		if (menu.focus != null)
		{
			collectable = menu.focus.gameObject.GetComponent<ResourceCollectable>();
		
			if (collectable != null)
			{
				if (collectable.IsScheduledForPickup == enablePickupSchedule)
					Destroy(transform.parent.gameObject);
			}
		}
	}

	private void OnClick ()
	{
		// collectable is cached in Start; without a focus or a component, the click only closes
		// the menu.
		if (collectable != null)
			collectable.IsScheduledForPickup = enablePickupSchedule;
		
		menu.AnimatedDestroy();
	}
}
