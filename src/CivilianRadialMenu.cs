/*
 * Radial menu that follows a civilian. Create sets focus, a zero radius and the lookAt point from
 * the civilian's Character, then calls Bind so that losing focus closes the menu with its
 * animation. Closing also destroys the linked waypoint menu. OnDestroy unsubscribes from the focus
 * event.
 */
using UnityEngine;

public class CivilianRadialMenu : RadialMenu
{
	[System.NonSerialized] public GameObject focus = null;
	[System.NonSerialized] public GameObject createWaypointMenu = null;
	
	void Bind()
	{
		if (focus != null) {
			Character character = focus.GetComponent<Character>();
			if (character != null) {
				character.FocusLostEvent += new Character.CharacterDelegate(OnCancelFocus);
			}
		}
	}
	
	void OnDestroy()
	{
		if (focus != null) {
			Character character = focus.GetComponent<Character>();
			if (character != null) {
				character.FocusLostEvent -= new Character.CharacterDelegate(OnCancelFocus);
			}
		}
	}

	public void OnCancelFocus()
	{
		AnimatedDestroy();
	}
	

	protected override void Start ()
	{
		base.Start ();
	}
	
	
	protected override void Update ()
	{
		base.Update ();
	}
	
	
	public override void AnimatedDestroy ()
	{
		base.AnimatedDestroy ();
		
		// destroy daughter
		if (createWaypointMenu != null) {
			Destroy (createWaypointMenu);
		}
	}
	
	
	public static GameObject Create (GameObject attachToCivilian, GameObject menuTemplate)
	{
		GameObject go = Instantiate (menuTemplate) as GameObject;
		
		CivilianRadialMenu script = go.GetComponent<CivilianRadialMenu>();
		script.focus = attachToCivilian;		
		script.radius = 0.0f;
		// The civilian must have a Character component, or this throws.
		script.lookAt = attachToCivilian.GetComponent<Character>().lookAtPoint;
		script.Bind();

		return go;
	}
}
