/*
 * Animates a square water mesh by swapping in precomputed vertex and normal sets, with the look
 * chosen from the object-detail option. Start either destroys the object, builds one flat frame,
 * or builds sixty wave frames from a half-degree sine table. Update then picks one frame from
 * accumulated time and writes it into this object's mesh. All frames share the static uv, tangent
 * and triangle arrays that the first constructed WaterFrame fills in.
 */
using System;
using UnityEngine;

public class WaterDisplacement : MonoBehaviour
{
	/// <summary>
	/// One snapshot of a 49 by 49 vertex grid, 48 cells of 42 units per side, centred so that x and
	/// z run from -1008 to 1008.
	/// </summary>
	public class WaterFrame
	{
		private const int patchCells = 48;

		private const float cellSize = 42f;

		[NonSerialized]
		public Vector3[] vertices;

		[NonSerialized]
		public Vector3[] normals;

		[NonSerialized]
		public static Vector2[] uvs = null;
		
		[NonSerialized]
		public static int[] triangles = null;

		public static Vector4[] tangents = null;

		public WaterFrame(float normalizedTime, SinCosTable sinCosTable)
		{
			vertices = new Vector3[2401];
			normals = new Vector3[2401];
			for (int i = 0; i <= patchCells; i++)
			{
				for (int j = 0; j <= patchCells; j++)
				{
					int index = i * 49 + j;
					float gridOrigin = -1008f;
					// Height is the sine of 100 degrees per column plus the frame's phase, so
					// ripples run along x only; frame i of 60 is shifted by i * 6 degrees, and
					// with no table the grid stays flat.
					vertices[index] = new Vector3(gridOrigin + j * cellSize, (sinCosTable != null) ? sinCosTable.Sin(100f * j + normalizedTime * 360f) : 0f, gridOrigin + i * cellSize);
					normals[index] = new Vector3((sinCosTable != null) ? (0.02f * sinCosTable.Cos(100f * j + normalizedTime * 360f)) : 0f, 1f, 0f);
				}
			}
			if (uvs == null)
			{
				uvs = new Vector2[2401];
				for (int k = 0; k <= patchCells; k++)
				{
					for (int l = 0; l <= patchCells; l++)
					{
						int index = k * 49 + l;
						uvs[index] = new Vector2((float)l / patchCells, (float)k / patchCells);
					}
				}
			}
			if (tangents == null)
			{
				tangents = new Vector4[2401];
				for (int m = 0; m <= patchCells; m++)
				{
					for (int n = 0; n <= patchCells; n++)
					{
						int index = m * 49 + n;
						tangents[index] = new Vector4(1f, 0f, 0f, 1f);
					}
				}
			}
			if (triangles == null)
			{
				int next = 0;
				triangles = new int[13824];
				for (int row = 0; row < patchCells; row++)
				{
					for (int column = 0; column < patchCells; column++)
					{
						// The cell's corner, its right neighbour, the corner one row on (49
						// vertices per row) and that one's right neighbour; the cell's two
						// triangles fill 6 of the 13824 indices.
						int corner = row * 49 + column;
						int right = corner + 1;
						int above = corner + patchCells + 1;
						int aboveRight = above + 1;
						triangles[next] = above;
						triangles[next + 1] = right;
						triangles[next + 2] = corner;
						triangles[next + 3] = aboveRight;
						triangles[next + 4] = right;
						triangles[next + 5] = above;
						next += 6;
					}
				}
			}
		}
	}

	public class SinCosTable
	{
		public float[] sinTable;

		public SinCosTable()
		{
			sinTable = new float[720];
			for (int i = 0; i < 720; i++)
			{
				sinTable[i] = Mathf.Sin(i / 360f * Mathf.PI);
			}
		}

		public float Sin(float degrees)
		{
			if (degrees < 0f)
			{
				return -Sin(-degrees);
			}
			// Entry i holds the sine of i/2 degrees, so the angle is truncated to half degrees and
			// wrapped: 450 gives 900 % 720 = 180, the 90-degree entry.
			int index = (int)(degrees * 2f);
			index %= sinTable.Length;
			return sinTable[index];
		}

		public float Cos(float degrees)
		{
			return Sin(degrees + 90f);
		}
	}

	public Material highSettingsMaterial;

	public Material fallbackMaterial;

	public static float[] sinTable;

	public static float[] cosTable;

	private WaterFrame[] frames;

	private float elapsed;

	protected int frame_count = 1;

	private void Start()
	{
		PlayerOptions.GraphicsObjectDetailValue objectDetail = PlayerOptions.Options.ObjectDetail;
		if (objectDetail == PlayerOptions.GraphicsObjectDetailValue.NAKED)
		{
			Destroy(gameObject);
			return;
		}
		if (objectDetail == PlayerOptions.GraphicsObjectDetailValue.HIGH)
		{
			GetComponent<MeshRenderer>().sharedMaterial = highSettingsMaterial;
		}
		else
		{
			GetComponent<MeshRenderer>().sharedMaterial = fallbackMaterial;
		}
		// LOW writes one flat frame once; with frame_count at 1, Update leaves the mesh alone.
		if (objectDetail == PlayerOptions.GraphicsObjectDetailValue.LOW)
		{
			frame_count = 1;
			frames = new WaterFrame[frame_count];
			frames[0] = new WaterFrame(0f, null);
			Mesh mesh = GetComponent<MeshFilter>().mesh;
			mesh.vertices = frames[0].vertices;
			mesh.normals = frames[0].normals;
			mesh.triangles = WaterFrame.triangles;
			mesh.uv = WaterFrame.uvs;
			mesh.tangents = WaterFrame.tangents;
		}
		else
		{
			SinCosTable sinCosTable = new SinCosTable();
			frame_count = 60;
			frames = new WaterFrame[frame_count];
			for (int i = 0; i < frame_count; i++)
			{
				frames[i] = new WaterFrame((float)i / (float)frame_count, sinCosTable);
			}
			sinCosTable = null;
		}
	}

	private void Update()
	{
		if (frame_count > 1)
		{
			elapsed += Config.ToTimestep(Time.deltaTime);
			// Twenty frames per unit of elapsed, wrapped at 60, so 3.5 gives 70 % 60 = 10; this 60
			// must match the frame_count set in Start.
			int frame = (int)(elapsed * 20f);
			frame %= 60;
			Mesh mesh = GetComponent<MeshFilter>().mesh;
			mesh.vertices = frames[frame].vertices;
			mesh.normals = frames[frame].normals;
			mesh.triangles = WaterFrame.triangles;
			mesh.uv = WaterFrame.uvs;
			mesh.tangents = WaterFrame.tangents;
		}
	}
}
