/*
 * Radial menu for a collectable. It follows the collectable's own transform at a zero radius, and
 * its overrides only forward to RadialMenu.
 */
using UnityEngine;

public class CollectableRadialMenu : RadialMenu
{
	[System.NonSerialized] public GameObject focus = null;
	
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
	}
	
	
	public static GameObject Create (GameObject attachToCollectable, GameObject menuTemplate)
	{
		GameObject go = Instantiate (menuTemplate) as GameObject;
		go.GetComponent<CollectableRadialMenu>().focus = attachToCollectable;
		go.GetComponent<CollectableRadialMenu>().radius = 0.0f;
		go.GetComponent<CollectableRadialMenu>().lookAt = attachToCollectable.transform;
		return go;
	}
}
