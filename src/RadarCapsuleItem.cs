/*
 * Radar marker that points from the orbiter toward one capsule. Create attaches it under
 * attach_capsule_indicator, and Update rotates and scales it each frame until the capsule or the
 * orbiter is gone, then destroys it.
 */
using UnityEngine;

public class RadarCapsuleItem : MonoBehaviour {
    public Transform followMe;
    [System.NonSerialized]
    public Transform OrbiterOrientation;

    void Awake() {
        OrbiterOrientation = ((Orbiter)FindObjectOfType(typeof(Orbiter))).transform;
    }
	
	void Update () {
		if (this.followMe == null || OrbiterOrientation == null) {
			Destroy (this.gameObject);
		}
		else {
			Vector3 localTarget = OrbiterOrientation.InverseTransformPoint (this.followMe.position);
			// Angle in the orbiter's local XZ plane, and distance over 10 clamped to 0.1–1: a
			// target at local (-10, 0, 0) gives 90 degrees and scale 1, and one at (0, 0, 5) gives
			// 0 degrees and scale 0.5.
			float angleToTarget = Mathf.Rad2Deg * Mathf.Atan2(-localTarget.x, localTarget.z);
			float distanceToTarget = localTarget.magnitude / 10;
			distanceToTarget = Mathf.Clamp(distanceToTarget, 0.1f, 1);
			this.transform.localScale = Vector3.one * distanceToTarget;
			Vector3 eulerAngles = new Vector3(0, 0, angleToTarget);
			this.transform.localEulerAngles = eulerAngles;
		}
	}
	
	public static void Create (GameObject capsuleObject) {
		// Does nothing when the capsule is null or when the indicator anchor or the prefab is
		// missing.
		if (capsuleObject) {
	        GameObject capsuleRadarObject = GameObject.Find("attach_capsule_indicator");
	        if (capsuleRadarObject != null) {
	            GameObject go = Instantiate(Resources.Load("CapsuleRadarItem")) as GameObject;
	            if (go != null) {
	                go.transform.parent = capsuleRadarObject.transform;
	                go.transform.localPosition = Vector3.zero;
	                go.transform.localScale = Vector3.one;
	                RadarCapsuleItem radarItem = go.GetComponent<RadarCapsuleItem>();
	                if (radarItem != null) {
	                    radarItem.followMe = capsuleObject.transform;
	                }
	            }
	        }
        }
    }
}
