/*
 * Slides the object every frame by scrollDirection times scrollSpeed per second, scaled by
 * Time.deltaTime; scrollSpeed starts at 1.
 */
using UnityEngine;

public class UIBackgroundScroll : MonoBehaviour {
	public Vector2 scrollDirection;
	public float scrollSpeed = 1.0f;

	void Update()
	{
		Vector3 newPosition = transform.localPosition;
		newPosition.x += scrollDirection.x * scrollSpeed * Time.deltaTime;
		newPosition.y += scrollDirection.y * scrollSpeed * Time.deltaTime;
		
		transform.localPosition = newPosition;
	}
}
