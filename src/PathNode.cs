/*
 * Marks the object in the editor scene view with translucent red spheres of radius 2 and 10.
 */
using UnityEngine;

public class PathNode : MonoBehaviour {

    void OnDrawGizmos() {
        Gizmos.color = new Color(1, 0, 0, 0.25f);
        Gizmos.DrawSphere(transform.position, 2.0f);

        Gizmos.color = new Color(1, 0, 0, 0.20f);
        Gizmos.DrawSphere(transform.position, 10.0f);
    }
}
