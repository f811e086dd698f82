using UnityEngine;

[ExecuteInEditMode]
public class RangeCookie : MonoBehaviour {
	private float elapsedTime;

	public float rotationSpeed = 0.001f;
	
	public Vector3[] newVertices;
	public Vector2[] newUV;
	public int[] newTriangles;
	public Color32[] newColors;

	// Use this for initialization
	void Start () 
	{
		Mesh mesh = new Mesh();
		GetComponent<MeshFilter>().mesh = mesh;
        
		mesh.vertices = newVertices;
		mesh.uv = newUV;
		mesh.triangles = newTriangles;
		mesh.colors32 = newColors;
		mesh.RecalculateNormals();

		elapsedTime = 0.0f;
	}
	
	// Update is called once per frame
	void Update () 
	{
		transform.RotateAround(Vector3.up, rotationSpeed);
		
		float deltaT = Config.ToTimestep(Time.deltaTime);
		elapsedTime += deltaT;
		
		// hack to make it so that this doesn't get hit by layermask raycasts
		gameObject.layer = Layers.DEFAULT;
	}
}
