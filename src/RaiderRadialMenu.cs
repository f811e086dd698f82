/*
 * Radial menu tied to a raider object. Create instantiates the template, sets the raider as focus,
 * zeroes the radius and, when the raider has a Character, uses its look-at point. Start subscribes
 * to the raider's Destructable killed event so the menu closes with its animation when the raider
 * dies. OnDestroy removes that subscription.
 */
using UnityEngine;

public class RaiderRadialMenu : RadialMenu
{
	[System.NonSerialized]
	public GameObject focus;
	
	protected override void Start ()
	{
		base.Start ();
		if(focus != null)
		{
			Destructable dest = focus.GetComponent<Destructable>();
			if(dest != null)
			{
				dest.DestructableKilledEvent += DestroyRadialMenu;
			}
		}
	}
	
	public void OnDestroy()
	{
		if(focus != null)
		{
			Destructable dest = focus.GetComponent<Destructable>();
			if(dest != null)
			{
				dest.DestructableKilledEvent -= DestroyRadialMenu;
			}
		}
	}
	
	protected override void Update ()
	{
		base.Update();
	}
	
	public override void AnimatedDestroy ()
	{
		base.AnimatedDestroy ();
	}
	
	public void DestroyRadialMenu()
	{
		AnimatedDestroy();
	}
	
	public static GameObject Create(GameObject attachToRaider, GameObject menuTemplate)
	{
		GameObject newRadialMenu = Object.Instantiate(menuTemplate) as GameObject;
		newRadialMenu.GetComponent<RaiderRadialMenu>().focus = attachToRaider;
		newRadialMenu.GetComponent<RaiderRadialMenu>().radius = 0;

		
		Character character = attachToRaider.GetComponent<Character>();
		// Without a Character on the raider, lookAt keeps whatever value the template carries.
		if(character != null)
		{
			newRadialMenu.GetComponent<RaiderRadialMenu>().lookAt = character.lookAtPoint;
		}
		

		
		return newRadialMenu;
	}
}
