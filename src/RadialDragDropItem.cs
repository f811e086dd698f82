using UnityEngine;

public class RadialDragDropItem : MonoBehaviour
{
	public RadialMenu upgradeMenu;
	public float angularPosition;	// in degrees

	
	void OnEnable() {
		upgradeMenu.radialMenuDirty += UpdatePosition;
	}
	
	void OnDisable() {
		upgradeMenu.radialMenuDirty -= UpdatePosition;
	}
	
	void Start() {
		UpdatePosition();
	}
	
	void UpdatePosition() {
		float angle = angularPosition * 3.14159f /180.0f;
		transform.localPosition = new Vector3(upgradeMenu.radius * Mathf.Cos(angle), upgradeMenu.radius * Mathf.Sin(angle), 0.0f);
	}
	
	void Update() {
		if (!mIsDragging && !mDropped) {
			float angle = angularPosition * 3.14159f /180.0f;
			
			transform.localPosition = Vector3.Lerp(transform.localPosition, new Vector3(upgradeMenu.radius * Mathf.Cos(angle), upgradeMenu.radius * Mathf.Sin(angle), 0.0f), 10.0f*Time.deltaTime);
		}
	}
	
	// Move the button back on screen if the user moved it offscreen
	// We do this here since it needs to happen after all drag relationships are done
	void LateUpdate() {
		Vector3 screenPos = upgradeMenu.hudCamera.WorldToViewportPoint (transform.position);
		screenPos.x = Mathf.Clamp(screenPos.x, 0.07f, 0.93f);	
		screenPos.y = Mathf.Clamp(screenPos.y, 0.1f, 0.9f);	

		transform.position = upgradeMenu.hudCamera.ViewportToWorldPoint(screenPos);
	}
	
	void UpdateTable ()
	{
		UITable table = NGUITools.FindInParents<UITable>(gameObject);
		if (table != null) table.repositionNow = true;
	}

	void Drop ()
	{
		// Is there a droppable container?
		Collider realLastHit = UICamera.lastHit.collider;
		RadialMenuDragDropContainer tbl = (realLastHit != null) ? realLastHit.gameObject.GetComponent<RadialMenuDragDropContainer>() : null;

		// If the found container is different, rebuild this item within the new parent
		if (tbl != null)
		{
			mTrans.parent = tbl.transform;

			// Reset the z coordinate back to zero.
			// I don't know why +1750 is added to the z coordinate during the (above) setting to the parent, and the
			// below localPosition reset doesn't reset it.  (This started breaking when Unity 3.3.0 was released and
			// was working with Unity 3.2.0.)  Also, if you get much above 1750, the z component gets culled out by the camera.
			Vector3 myPosition = mTrans.localPosition;
			myPosition.z = 0.0f;
			mTrans.localPosition = myPosition;
			
			mDropped = true;
		}
		
		// Get the table reset to rebuild its contents
		UpdateTable();
		// Send out a notification message to the listeners
		BroadcastMessage("CheckParent", SendMessageOptions.DontRequireReceiver);
	}

	Transform mTrans;
	bool mIsDragging = false;
	bool mDropped = false;
	
	void Awake() { mTrans = transform; }
	
	void OnDrag (Vector2 delta)
	{
		if (UICamera.currentTouchID > -2)
		{
			if (!mIsDragging)
			{
				// First drag is a pickup
				mIsDragging = true;
				
				// Not sure why, but this drag is always a +1750 in the z coordinate.  Remove it now
				// to bring the item back to zero.
				Vector3 myPosition = mTrans.localPosition;
				myPosition.z = 0.0f;
				mTrans.localPosition = myPosition;
				
				// Notify the table of the pickup
				BroadcastMessage("CheckParent", SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				// Translate the object by the amount the mouse moved
				mTrans.localPosition += (Vector3)delta;
				// Restrict to the menu ring
				float angle = angularPosition * 3.14159f /180.0f;
				float clampedMagnitude = Mathf.Min(mTrans.localPosition.magnitude, upgradeMenu.radius);	// max distance button can go
				transform.localPosition = new Vector3( clampedMagnitude * Mathf.Cos(angle), clampedMagnitude * Mathf.Sin(angle), 0.0f);
				
				// handle dropping on self (sort of) here
				if (clampedMagnitude < 20.0f) {
					SendMessage("OnDrop");
					upgradeMenu.AnimatedDestroy();
				}
			}
		}
	}
	
	void OnPress (bool isPressed)
	{
		mIsDragging = false;
		Collider col = collider;
		if (col != null) col.enabled = !isPressed;
		if (!isPressed) Drop();
	}
}
