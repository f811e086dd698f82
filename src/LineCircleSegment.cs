using UnityEngine;

// Use uniform scale
[ExecuteInEditMode]
public class LineCircleSegment : MonoBehaviour
{
	public RadialMenuBase upgradeMenu;
	public float centerAngle;	// in degrees
	public float angularSpread;	// in degrees
	
	public float radius = 80.0f;
	
	public int segments = 10;	// This doesn't need to be a uinform number since we want the tick
								// marks to be evenly spaced.
	
	void OnEnable() {
		if (upgradeMenu != null) upgradeMenu.radialMenuDirty += UpdatePosition;
	}
	
	void OnDisable() {
		if (upgradeMenu != null) upgradeMenu.radialMenuDirty -= UpdatePosition;
	}
	
	void Start() {
		UpdatePosition();
	}
	
	void UpdatePosition() {
		if (upgradeMenu != null) {
			radius = upgradeMenu.radius;
		}
		
		float rStart = (centerAngle - 0.5f*angularSpread) * 3.14159f/180.0f;
		float rEnd = (centerAngle + 0.5f*angularSpread) * 3.14159f/180.0f;
		
		LineRenderer lineRenderer = GetComponent<LineRenderer>();
		lineRenderer.SetVertexCount(segments + 1);
		
		int i = 0;
		lineRenderer.SetPosition(i++, new Vector3(radius * Mathf.Cos(rStart), radius * Mathf.Sin(rStart), 0.0f));
		
		for (int j=0; j<segments; ++j) {
			float r = Mathf.LerpAngle(rStart, rEnd, (float)i/(float)segments);
			lineRenderer.SetPosition(i++, new Vector3(radius * Mathf.Cos(r), radius * Mathf.Sin(r), 0.0f));
		}
	}
}
