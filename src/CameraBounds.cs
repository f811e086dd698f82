/*
 * Defines a box offset from the object's position by the local center values, drawn as a
 * translucent gray gizmo. The extents are passed as the box's full size, not as half-sizes. Start
 * resets the object's scale to one.
 */
using UnityEngine;


public class CameraBounds : MonoBehaviour {

    public float localXCenter = 0;
    public float localYCenter = 0;
    public float localZCenter = 0;

    public float localXExtents = 100;
    public float localYExtents = 100;
    public float localZExtents = 100;

	void Start () {
        transform.localScale = Vector3.one; //weird things will happen if I don't unity scale these damn things.
	}
    void OnDrawGizmos()
    {
        Gizmos.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        Vector3 pos = transform.position;
        pos = pos + new Vector3(localXCenter, localYCenter, localZCenter);
        Vector3 size = new Vector3(localXExtents, localYExtents, localZExtents);
        Gizmos.DrawCube(pos, size);
    }
}
