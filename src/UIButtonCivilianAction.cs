/*
 * One button of a civilian's radial menu, acting on the AICivilian on the menu's focus. Start
 * removes the button's parent when the game type forbids dropping or exiting. The DROP button's
 * collider and sprite follow IsCarrying in Start and every Update, so it can be clicked only while
 * something is carried. On click, STOP and WAYPOINT leave the menu open, GO_HOME and EXIT close it
 * with an animation, and DROP removes only this button's parent.
 */
using UnityEngine;

public class UIButtonCivilianAction : MonoBehaviour
{
	public enum ACTION
	{
		STOP,
		GO_HOME,
		WAYPOINT,
		DROP,
		EXIT
	};

	public UIButtonCivilianAction.ACTION action;
	public CivilianRadialMenu menu;
	
	// Use this for initialization
	void Start ()
	{
		if (menu.focus != null)
		{
			AICivilian ai = menu.focus.GetComponent<AICivilian>();
		
			if (ai != null)
			{
				switch (action)
				{
				case ACTION.DROP:
					// Destroy takes effect at the end of the frame, so the carrying check below
					// still runs.
					if (!GameType.Instance.CiviliansCanDrop)
						Destroy(transform.parent.gameObject);
					
					// Toggled only when out of step, so the sprite lookup happens only on a
					// change.
					if (ai.IsCarrying && !collider.enabled)
					{
						collider.enabled = true;
						GetComponentInChildren<UISprite>().enabled = true;
					}
					else if (!ai.IsCarrying && collider.enabled)
					{
						collider.enabled = false;
						GetComponentInChildren<UISprite>().enabled = false;
					}
					break;
					
				case ACTION.EXIT:
					if (!GameType.Instance.CiviliansCanExit)			
						Destroy(transform.parent.gameObject);
					break;
				}
			}
		}
	}	
	
	void Update()
	{
		// Re-checked every frame so the button tracks the civilian picking up or dropping while
		// the menu is open.
		if (action == ACTION.DROP)
		{
			if (menu.focus != null)
			{
				AICivilian ai = menu.focus.GetComponent<AICivilian>();
				
				if (ai != null)
				{
					if (ai.IsCarrying && !collider.enabled)
					{
						collider.enabled = true;
						GetComponentInChildren<UISprite>().enabled = true;
					}
					else if (!ai.IsCarrying && collider.enabled)
					{
						collider.enabled = false;
						GetComponentInChildren<UISprite>().enabled = false;
					}
				}
			}
		}
	}

	private void OnClick ()
	{
		if (menu.focus != null)
		{
			AICivilian ai = menu.focus.GetComponent<AICivilian>();
		
			if (ai != null)
			{		
				switch (action)
				{
				case ACTION.STOP:
					ai.State = AICivilian.AI_STATE.IDLE;
					break;
				
				case ACTION.GO_HOME:
					ai.State = AICivilian.AI_STATE.RUN_TO_GOAL;
					menu.AnimatedDestroy();
					break;
					
				case ACTION.WAYPOINT:
					menu.createWaypointMenu = CivilianCreateWaypoint.Create(menu.focus);
					break;
					
				case ACTION.DROP:
					ai.State = AICivilian.AI_STATE.IDLE;
					ai.DropItLikeItsHot();
					// Only the DROP button's parent goes; the rest of the radial menu stays open.
					Destroy(transform.parent.gameObject);
					break;
					
				case ACTION.EXIT:
					ai.State = AICivilian.AI_STATE.GOTO_EXIT;
					menu.AnimatedDestroy();
					break;
				}
			}
		}
	}	
}
