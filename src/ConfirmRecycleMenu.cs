/*
 * Radial menu asking whether to recycle a unit on a build site. Create sets focus, radius and
 * lookAt, then sends OnSelected to the unit. Closing sends OnDeselected. Start records the menu as
 * HudInterface's upgrade panel. The buttons are wired when the menu is enabled.
 */
using UnityEngine;

public class ConfirmRecycleMenu : RadialMenu
{
	[System.NonSerialized] public GameObject focus = null;
	
	public UIButtonDelegate cancelButton;
	public UIButtonDelegate recycleButton;	
	
	protected override void Start ()
	{
		base.Start ();
		HudInterface.Instance.upgradePanel = this.gameObject;
	}
	
	
	protected override void OnEnable ()
	{	
		base.OnEnable();
		
		cancelButton.OnClickEvent += delegate {	
			AnimatedDestroy ();
		};
		
		recycleButton.OnClickEvent += delegate {
			if (focus != null) {
				// Expects the unit to sit two levels below its BuildSite. The site is fetched
				// before recyclePlayerUnit is called, and it is marked unoccupied afterwards.
				BuildSite buildSite = focus.transform.parent.parent.GetComponent<BuildSite>();
				
				GameState.Instance.recyclePlayerUnit (focus);
				
				// clear the build site		
				if (buildSite != null) {
					buildSite.onUnoccupy();
				}
			} else {
				Debug.LogError ("Could not find unit to be recycled on buildsite");
			}
			
			// The menu closes whether or not a unit was found.
			AnimatedDestroy ();
		};
	}
	
	
	void OnDestroy ()
	{
	}
	
	void OnDisable ()
	{
	}

	
	public override void AnimatedDestroy ()
	{
		base.AnimatedDestroy ();
		if (focus != null) {
			focus.SendMessage("OnDeselected");
		}
	}
	
	
	public static GameObject Create (GameObject attachToTurret, GameObject menuTemplate)
	{
		GameObject go = Instantiate (menuTemplate) as GameObject;
		
		go.GetComponent<ConfirmRecycleMenu>().focus = attachToTurret;		
		go.GetComponent<ConfirmRecycleMenu>().radius = 0.0f;
		Character c = attachToTurret.GetComponent<Character>();
		go.GetComponent<ConfirmRecycleMenu>().lookAt = c.lookAtPoint;
		// Pairs with the OnDeselected sent in AnimatedDestroy.
		attachToTurret.SendMessage("OnSelected");
		
		return go;
	}
}
