/*
 * Keeps a HUD icon over a world object by projecting the target's position through the game camera
 * to viewport coordinates, then back out through the HUD camera, and finally into the parent's
 * local space on each LateUpdate. Create places the icon under the radial menu anchor and sets its
 * target and owner. If either of those is missing, the icon destroys itself on its next
 * LateUpdate.
 */
using System;
using UnityEngine;


//! action icon base class
public class ActionIcon : IgnoreTimeScale {

	[NonSerialized] public Camera gameCamera = null;
	[NonSerialized] public Camera hudCamera = null;
	protected Transform lookAt = null;
	[NonSerialized] public GameObject owner = null;

	protected virtual void Start ()
	{
		gameCamera = GameObject.Find("GameCamera").GetComponent<Camera>();
		hudCamera = GameObject.Find("HudCamera").GetComponent<Camera>();
	}

	
	protected virtual void LateUpdate ()
	{
		ClampUpdate ();
	}


	void ClampUpdate ()
	{
		// Unity reports destroyed objects as null, so losing the target or the owner removes the
		// icon. An icon not made through Create also has a null lookAt and is removed on its first
		// LateUpdate.
		if (lookAt != null && owner != null) {
			if (gameCamera != null && hudCamera != null && transform.parent != null) {
				Vector3 viewSpacePos = gameCamera.WorldToViewportPoint (lookAt.position);               
				Vector3 worldSpacePos = hudCamera.ViewportToWorldPoint (viewSpacePos);                
				Vector3 localSpacePos = transform.parent.worldToLocalMatrix.MultiplyPoint (worldSpacePos);
				// Depth is zeroed so the icon stays flat on the HUD plane.
				localSpacePos.z = 0.0f;
				transform.localPosition = localSpacePos;
			}
		}
		else
		{
			Destroy(gameObject);
		}
	}

	
	public static GameObject Create (GameObject prefabTemplate, GameObject owner, Transform lookAtTarget)
	{
		GameObject go = Instantiate (prefabTemplate) as GameObject;
		
		if (go != null) {
			go.transform.parent = HudInterface.Instance.radialMenuAnchor;
			go.transform.localScale = Vector3.one;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localPosition = Vector3.zero;
			
			// The prefab must carry an ActionIcon component, or the next line throws.
			ActionIcon icon = go.GetComponent<ActionIcon>();			
			icon.lookAt = lookAtTarget;
			icon.owner = owner;
		}
		
		return go;
	}
}
