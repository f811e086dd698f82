/// <summary>
/// Plain data holders for a voxel mesh and for a voxel contour with its region and area.
/// </summary>
public struct VoxelMesh
{
	public Pathfinding.Int3[] verts;

	public int[] tris;
}

public struct VoxelContour
{
	public int nverts;

	public int[] verts;

	public int[] rverts;

	public int reg;

	public int area;
}
