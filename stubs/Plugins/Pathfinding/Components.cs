// Replacement for the A* pathfinding library's components (a library that can't be had here):
// AstarPath scans a grid graph over the level's ground from its own settings and answers path
// requests on its next update; Seeker starts paths for its unit and hands back only the latest;
// LocalAvoidance keeps its settings. Own code, written from the game's calls.
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
	public static AstarPath active;

	public Vector3 center = Vector3.zero;
	public int width = 50;
	public int depth = 50;
	public float nodeSize = 2f;
	public int groundMask = 0;
	public int obstacleMask = 0;
	public float obstacleRadius = 0.5f;

	public NavGraph graph = new NavGraph();
	readonly Queue<Path> pending = new Queue<Path>();

	void Awake()
	{
		active = this;
		Scan();
	}

	void OnDestroy()
	{
		if (active == this) active = null;
	}

	void Scan() { graph.Scan(center, width, depth, nodeSize, groundMask, obstacleMask, obstacleRadius); }

	public NNInfo GetNearest(Vector3 position) { return new NNInfo(graph.GetNearest(position)); }

	public static void StartPath(Path p)
	{
		if (active == null)
		{
			p.error = true;
			p.errorLog = "No AstarPath object in the scene";
			if (p.callback != null) p.callback(p);
			return;
		}
		active.pending.Enqueue(p);
	}

	void Update()
	{
		int count = pending.Count;
		for (int i = 0; i < count; i++)
		{
			Path p = pending.Dequeue();
			p.Calculate(graph);
			if (p.callback != null) p.callback(p);
		}
	}
}

public class Seeker : MonoBehaviour
{
	Path current;

	public void StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
	{
		Begin(new Path(start, end, null), callback);
	}

	public void StartMultiTargetPath(Vector3 start, Vector3[] endPoints, bool pathsForAll, OnPathDelegate callback)
	{
		Begin(new MultiTargetPath(start, endPoints, null, null), callback);
	}

	/// <summary>Takes an already searched path as this seeker's own, without searching again.</summary>
	public void StartPath(Path p) { current = p; }

	void Begin(Path p, OnPathDelegate callback)
	{
		current = p;
		p.callback = done => { if (done == current && callback != null && this != null) callback(done); };
		AstarPath.StartPath(p);
	}
}

public class LocalAvoidance : MonoBehaviour
{
	public float delta = 1f;
	public float responability = 0.5f;
	public float radius = 1f;
}
