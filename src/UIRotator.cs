using UnityEngine;

public class UIRotator : MonoBehaviour {
	
	float theta;
	public float rotationSpeed = 0.001f;
	
	// Update is called once per frame
	void Update () {
		theta += Time.deltaTime * rotationSpeed;
		transform.localRotation = Quaternion.AngleAxis(theta, Vector3.back);
		if (theta >= 360f) { theta -= 360f; }
	}
}
