/*
 * Lets the player tap a spot in the game view to send a strike team. Each frame only a frame with
 * exactly one touch is kept, and that touch must lie inside the game camera's viewport. It is
 * raycast against the path and build-site layers, and a hit calls the drop ship for
 * strikeTeamIndex at that point and closes the HUD dialogs.
 */
using UnityEngine;
using System;

public class StrikeTeamLocate : MonoBehaviour
{
	[System.NonSerialized]	public int strikeTeamIndex;
	
	private enum State {NO_INPUT, SINGLE_INPUT, DUAL_INPUT};
	private State 							currentState;
	
	private HudInterface					hudInterface;
	private Camera							currentCamera;
	
	private Vector2[]						touchPositions = new Vector2[2];

	void Start()
	{
		GameObject c = GameObject.Find("GameCamera");
		currentCamera = c.camera;
		// May be null; processTouchEvent checks it before use.
		hudInterface = FindObjectOfType(typeof(HudInterface)) as HudInterface;	
	}
	
	void Update()
	{		
		// Reset each frame, and left null when more than two fingers are down, which skips
		// processing.
		touchPositions = null;
		updateTouch();
		
		if(touchPositions != null && touchPositions.Length == 1)
		{
			processTouchEvent();
			currentState = State.SINGLE_INPUT;	
		}
	}
	
	void updateTouch() 
	{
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
		Vector3 dest = currentCamera.ScreenToViewportPoint( origin );	
		
		if ( dest.x >= 0.0f && dest.x <= 1.0f && dest.y >= 0.0f && dest.y <= 1.0f )
		{
			Ray ray = currentCamera.ScreenPointToRay( origin );
			int mask = Layers.MASK_PATH | Layers.MASK_BUILDSITE;
			float maxDistance = currentCamera.farClipPlane - currentCamera.nearClipPlane;
			RaycastHit hit;		
			// There is no HUD raycast here, so any single touch in the viewport that reaches path
			// or build-site geometry counts.
			if ( Physics.Raycast( ray, out hit, maxDistance, mask) )
			{
				if ( GameState.Instance != null )
				{
					GameState.Instance.CallDropShip( strikeTeamIndex, hit.point );
				}
				
				if ( hudInterface != null )
				{
					hudInterface.hideAllDialogs();
				}
			}
		}
	}
}
