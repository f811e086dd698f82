/*
 * Radial menu that freezes game time and fades the HUD out while enabled. When disabled it
 * restores time and fades back in, skipping the fade when no HUD instance exists.
 */
using UnityEngine;

public class PauseRadialMenu : RadialMenu {
	protected override void OnEnable() {
		base.OnEnable();
		Time.timeScale = 0.0f; 
		HudInterface.Instance.fadeOut();
	}
	
	void OnDisable() {
		Time.timeScale = 1.0f; 
		
		if (HudInterface.InstanceOrNull != null) {
			HudInterface.InstanceOrNull.fadeIn();
		}
	}
	
	// Use this for initialization
	protected override void Start () {
		base.Start();
	}
	
	// Update is called once per frame
	protected override void Update () {
		base.Update();
	}
	
	public override void AnimatedDestroy() {
		base.AnimatedDestroy();
	}
	
	static public GameObject Create() {
		GameObject go = Instantiate(HudInterface.Instance.pauseRadialMenuTemplate) as GameObject;
		// With radius 0 and no target, RadialMenu's LateUpdate leaves the position alone and, if
		// destroyOnNoLookAt is set, switches to the collapse animation.
		go.GetComponent<PauseRadialMenu>().radius = 0.0f;
		go.GetComponent<PauseRadialMenu>().lookAt = null;
		go.transform.parent = HudInterface.Instance.radialMenuAnchor;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		
		return go;
	}

}
