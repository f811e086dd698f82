/*
 * Lets the player tap the game view to set where a chosen turret aims. Each frame Update rebuilds
 * the touch list through updateTouch, and only a frame with exactly one touch goes on to
 * processTouchEvent. That method raycasts first against the HUD and then against path and
 * build-site geometry. Create builds the overlay from the HUD's template, parents it to the HUD
 * anchor and hands it the turret's object as focus, and the cancel button destroys the overlay.
 */
using UnityEngine;
using System;

public class BoresightLocate : MonoBehaviour
{
	public UIButtonDelegate		cancelButton		= null;
	
	/// <summary>
	/// Not serialized, so it is not stored in the template; Create assigns it right after
	/// instantiation, before Start runs.
	/// </summary>
	[System.NonSerialized]	public GameObject focus;
	
	private enum State {NO_INPUT, SINGLE_INPUT, DUAL_INPUT};
	private State 							currentState;
	
	private HudInterface					hudInterface;
	private Camera							currentCamera;
	private Camera							uiCamera;
	
	private Vector2[]						touchPositions = new Vector2[2];
	
	void OnEnable()
	{
		cancelButton.OnClickEvent += new UIButtonDelegate.OnClickDelegate( OnCancel );
	}
	
	void OnDisable()
	{
		cancelButton.OnClickEvent -= new UIButtonDelegate.OnClickDelegate( OnCancel );
	}
	
	void OnCancel()
	{
		GameObject.Destroy( gameObject );
	}

	void Start()
	{
		GameObject c = GameObject.Find("GameCamera");
		currentCamera = c.camera;
		hudInterface = HudInterface.Instance;
		
		uiCamera = GameObject.Find("HudCamera").camera;	
	}
	
	void Update()
	{		
		// Cleared each frame, so a frame with more than two touches leaves it null and is skipped
		// below.
		touchPositions = null;
		updateTouch();
		
		// Only a single touch aims; zero or two touches do nothing.
		if(touchPositions != null && touchPositions.Length == 1)
		{
			processTouchEvent();
			currentState = State.SINGLE_INPUT;	
		}
	}
	
	void updateTouch() 
	{
		// With more than two touches, touchPositions stays null and Update ignores the frame.
		if(Input.touchCount > 2)
		{
			return;
		}
		
		touchPositions = new Vector2[Input.touchCount];
		for(int i=0; i<Input.touchCount; i++) 
		{
			touchPositions[i] = Input.touches[i].position;
		}
	}	

	void processTouchEvent()
	{
		Vector3 origin = new Vector3( touchPositions[0].x, touchPositions[0].y, 0.0f );
		// Viewport coordinates run from 0 to 1 across the game camera, so the check below drops
		// touches outside its view rect.
		Vector3 dest = currentCamera.ScreenToViewportPoint( origin );
		
		if ( dest.x >= 0.0f && dest.x <= 1.0f && dest.y >= 0.0f && dest.y <= 1.0f )
		{			
			// raycast into the ui first
			Ray uiRay = uiCamera.ScreenPointToRay( origin );
			int uiMask = Layers.MASK_UI;
			float uiDistance = uiCamera.farClipPlane - uiCamera.nearClipPlane;
			RaycastHit uiHit;		
			// A hit on a UI-layer collider means the tap landed on the HUD, so it must not also
			// move the aim.
			if ( Physics.Raycast( uiRay, out uiHit, uiDistance, uiMask ))
			{
				return;			
			}
			
			Ray gameRay = currentCamera.ScreenPointToRay( origin );
			int mask = Layers.MASK_PATH | Layers.MASK_BUILDSITE;
			// The ray length equals the depth of the camera's clip range.
			float maxDistance = currentCamera.farClipPlane - currentCamera.nearClipPlane;
			RaycastHit hit;		
			if ( Physics.Raycast( gameRay, out hit, maxDistance, mask ))
			{
				if ( focus != null )
				{
					BaseTurret	turret = focus.GetComponent<BaseTurret>();
					if ( turret != null )
					{
						// The world point where the ray met path or build-site geometry becomes
						// the aim point.
						turret.setBoresightAim( hit.point );
					}
				}
			}
		}
	}
	
	public static GameObject Create(GameObject focus)
	{
		GameObject overlay = null;

		// Returns null without building anything while another UI is active.
		if (!HudInterface.Instance.IsAnyUIActive) {
			overlay = GameObject.Instantiate( HudInterface.Instance.boresightTemplate ) as GameObject;
			if (overlay != null) {
				overlay.transform.parent = HudInterface.Instance.uiAnchor;
				overlay.transform.localPosition = Vector3.zero;
				// Starts at zero scale so TweenScale grows it to full size over 0.3 seconds.
				overlay.transform.localScale = Vector3.zero;
				
				TweenScale.Begin( overlay, 0.3f, Vector3.one );
				
				overlay.GetComponent<BoresightLocate>().focus = focus;
			}
		}
		
		return overlay;
	}
}
