/*
 * Radial menu that finds the game and HUD cameras by object name at Start and, after each frame's
 * updates, pins itself over its target's screen position.
 */
using UnityEngine;

public class RadialMenu: RadialMenuBase
{
	[System.NonSerialized]
	public Camera gameCamera;
	[System.NonSerialized]
	public Camera hudCamera;
	
	protected Transform lookAt;
	public bool destroyOnNoLookAt = true;
	
	// Use this for initialization
	protected override void Start() {
		gameCamera = GameObject.Find("GameCamera").GetComponent<Camera>();
		hudCamera = GameObject.Find("HudCamera").GetComponent<Camera>();
		
		base.Start();
	}
	
	// Update is called once per frame
	protected override void Update () {
		base.Update();
	}

	protected override void LateUpdate() {
		ClampUpdate();
	}

	private void ClampUpdate() {
		
		// The world position goes through the game camera to viewport space, back out through the
		// HUD camera, and into the parent's local space with z flattened. With no target and
		// destroyOnNoLookAt set, the collapse animation is selected instead.
		if (lookAt != null) {
			if (gameCamera != null && hudCamera != null && transform.parent != null) {
				Vector3 instanceViewport = gameCamera.WorldToViewportPoint (lookAt.position);
				Vector3 instanceInHudWorld = hudCamera.ViewportToWorldPoint (instanceViewport);
				
				Vector3 localPt = transform.parent.worldToLocalMatrix.MultiplyPoint(instanceInHudWorld);
				// Make sure the z position is flattened out
				localPt.z = 0.0f; 
			
				transform.localPosition = localPt;
			}
		} else if (destroyOnNoLookAt) {
			updateAnimation = UpdateCollapse;
			if (radius >= RADIUS_EXPANDED) {
				updateAnimation = UpdateCollapse;							
			}
		}
	}

}
