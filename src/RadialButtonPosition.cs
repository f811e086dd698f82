/*
 * Keeps an object on the menu's circle at a fixed angle and recomputes its position whenever the
 * menu reports a change; at 90 degrees and radius 80 it sits near (0, 80, 0).
 */
using UnityEngine;

// Use uniform scale
[ExecuteInEditMode]
public class RadialButtonPosition : MonoBehaviour
{
	public RadialMenuBase upgradeMenu;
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
}
