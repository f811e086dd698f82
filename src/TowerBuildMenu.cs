/*
 * Radial build menu for a build site. Create instantiates the template at zero scale, tweens it to
 * full size over 0.25 seconds, and sets the site as both focus and look-at target. AnimatedDestroy
 * starts a 0.3-second shrink to zero alongside the base close.
 */
using UnityEngine;

public class TowerBuildMenu : RadialMenu
{
	[System.NonSerialized]
	public GameObject focus;
	
	protected override void Start ()
	{
		base.Start ();
	}
	
	protected override void OnEnable ()
	{
		base.OnEnable ();
		GameState.Instance.ResourceCountChanged += OnResourceValueChange;
	}
	
	private void OnDisable()
	{
		GameState.Instance.ResourceCountChanged -= OnResourceValueChange;
	}
	
	private void OnResourceValueChange(float newResources)
	{ }
	
	protected override void Update ()
	{
		base.Update();
	}
	
	public override void AnimatedDestroy ()
	{
		TweenScale.Begin(gameObject, 0.3f, Vector3.zero);
		base.AnimatedDestroy ();
	}
	
	public static GameObject Create(GameObject buildSite, GameObject menuTemplate)
	{
		GameObject newRadialMenu = Object.Instantiate(menuTemplate) as GameObject;
		// UIButtonBuildCharacter reads this focus to find the site's Attach point when a unit is
		// bought.
		newRadialMenu.GetComponent<TowerBuildMenu>().focus = buildSite;
		newRadialMenu.GetComponent<TowerBuildMenu>().radius = 0;
		newRadialMenu.GetComponent<TowerBuildMenu>().lookAt = buildSite.transform;
		newRadialMenu.transform.localScale = Vector3.zero;
		TweenScale.Begin(newRadialMenu, 0.25f, Vector3.one);
		return newRadialMenu;
	}
}
