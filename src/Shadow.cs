/*
 * Holds its object tilted 80 degrees about the world X axis every frame, in the editor too,
 * whatever its parent's rotation.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class Shadow : MonoBehaviour
{
	private void Awake()
	{
		down = Quaternion.AngleAxis(80f, Vector3.right);
	}
	
	private void LateUpdate()
	{
		transform.rotation = down;
	}

	private Quaternion down;
}
