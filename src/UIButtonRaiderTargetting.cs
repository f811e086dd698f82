/*
 * A raider radial menu button that raises or lowers the focused Destructable's targeting priority,
 * then closes the menu. Start removes the button's parent when the priority is already at the
 * limit in that direction, so only steps that can be taken are offered.
 */
using UnityEngine;

public class UIButtonRaiderTargetting : MonoBehaviour
{
	public enum OPERATION
	{
		DECREASE_PRI,
		INCREASE_PRI
	}
	
	public UIButtonRaiderTargetting.OPERATION operation;
	
	public RaiderRadialMenu menu;
	
	// Use this for initialization
	void Start ()
	{
		// With no focus or no Destructable, the button stays in place and clicking it does
		// nothing, not even closing the menu.
		Destructable destructable = (menu.focus != null ? menu.focus.GetComponent<Destructable>() : null);
		
		if (destructable == null)
			return;
		
		switch (operation)
		{
		case OPERATION.DECREASE_PRI:
			if (destructable.TargettingPriorityIsMinimum == true)	
				Destroy(transform.parent.gameObject);
			break;
		case OPERATION.INCREASE_PRI:
			if (destructable.TargettingPriorityIsMaximum == true)	
				Destroy(transform.parent.gameObject);
			break;
		}
	}

	public void OnClick ()
	{
		Destructable destructable = (menu.focus != null ? menu.focus.GetComponent<Destructable>() : null);
	
		if (destructable == null)
			return;

		switch (operation)
		{
		case OPERATION.DECREASE_PRI:
			destructable.DecreaseTargettingPriority();
			break;
		case OPERATION.INCREASE_PRI:
			destructable.IncreaseTargettingPriority();
			break;
		}
		
		menu.AnimatedDestroy();		
	}
}
