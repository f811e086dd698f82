// Replacement for the A* pathfinding library's path searches (a library that can't be had here): a
// real A* search from a start to an end point, a search to the nearest of several targets, and a
// flee search away from a point, each handing its vectorPath to a callback.
// Own code, written from the game's calls.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	public class Path
	{
		public bool error;
		public string errorLog = "";
		public Vector3[] vectorPath = new Vector3[0];
		public List<Node> path = new List<Node>();
		public OnPathDelegate callback;
		internal Vector3 startPoint;
		internal Vector3 endPoint;

		public Path(Vector3 start, Vector3 end, OnPathDelegate callback)
		{
			startPoint = start;
			endPoint = end;
			this.callback = callback;
		}

		protected void Error(string message)
		{
			error = true;
			errorLog = message;
		}

		internal void Calculate(NavGraph graph)
		{
			Node start = graph.GetNearest(startPoint);
			if (start == null) { Error("No walkable node near the start point"); return; }
			Search(graph, start);
		}

		protected virtual void Search(NavGraph graph, Node start)
		{
			Node end = graph.GetNearest(endPoint);
			if (end == null) { Error("No walkable node near the end point"); return; }
			Dictionary<Node, Node> parents = Dijkstra(start, n => n == end, n => Vector3.Distance(n.position, endPoint), float.MaxValue);
			if (!parents.ContainsKey(end)) { Error("No path to the end point"); return; }
			Build(parents, end, startPoint, endPoint);
		}

		// A* over the node connections: step cost is the distance plus the penalty of the node entered.
		internal static Dictionary<Node, Node> Dijkstra(Node start, System.Func<Node, bool> isGoal, System.Func<Node, float> heuristic, float maxCost)
		{
			Dictionary<Node, float> cost = new Dictionary<Node, float> { { start, 0f } };
			Dictionary<Node, Node> parents = new Dictionary<Node, Node> { { start, null } };
			PriorityQueue<Node, float> open = new PriorityQueue<Node, float>();
			HashSet<Node> closed = new HashSet<Node>();
			open.Enqueue(start, heuristic(start));
			while (open.Count > 0)
			{
				Node n = open.Dequeue();
				if (!closed.Add(n)) continue;
				if (isGoal(n)) break;
				foreach (Node next in n.connections)
				{
					if (!next.walkable || closed.Contains(next)) continue;
					float c = cost[n] + Vector3.Distance(n.position, next.position) + next.penalty / (float)Int3.Precision;
					if (c > maxCost) continue;
					float known;
					if (cost.TryGetValue(next, out known) && known <= c) continue;
					cost[next] = c;
					parents[next] = n;
					open.Enqueue(next, c + heuristic(next));
				}
			}
			return parents;
		}

		protected void Build(Dictionary<Node, Node> parents, Node end, Vector3 from, Vector3 to)
		{
			path.Clear();
			for (Node n = end; n != null; n = parents[n]) path.Insert(0, n);
			List<Vector3> points = new List<Vector3>();
			foreach (Node n in path) points.Add(n.position);
			if (points.Count > 0) { points[0] = from; points[points.Count - 1] = to; }
			vectorPath = points.ToArray();
		}
	}

	/// <summary>A path to whichever of the targets is cheapest to reach.</summary>
	public class MultiTargetPath : Path
	{
		Vector3[] targetPoints;

		public MultiTargetPath(Vector3 start, Vector3[] targets, OnPathDelegate[] callbacks, OnPathDelegate callback) : base(start, start, callback)
		{
			targetPoints = targets;
		}

		protected override void Search(NavGraph graph, Node start)
		{
			Dictionary<Node, int> targets = new Dictionary<Node, int>();
			for (int i = 0; i < targetPoints.Length; i++)
			{
				Node n = graph.GetNearest(targetPoints[i]);
				if (n != null && !targets.ContainsKey(n)) targets[n] = i;
			}
			Node reached = null;
			Dictionary<Node, Node> parents = Dijkstra(start, n => { if (targets.ContainsKey(n)) { reached = n; return true; } return false; }, n => 0f, float.MaxValue);
			if (reached == null) { Error("No target can be reached"); return; }
			endPoint = targetPoints[targets[reached]];
			Build(parents, reached, startPoint, endPoint);
		}
	}

	/// <summary>A path of about searchLength units that ends as far from the avoided point as it can.</summary>
	public class FleePath : Path
	{
		Vector3 avoidPoint;
		int searchLength;

		public FleePath(Vector3 start, Vector3 avoid, int length, OnPathDelegate callback) : base(start, start, callback)
		{
			avoidPoint = avoid;
			searchLength = length;
		}

		protected override void Search(NavGraph graph, Node start)
		{
			Dictionary<Node, Node> parents = Dijkstra(start, n => false, n => 0f, searchLength);
			Node best = start;
			foreach (Node n in parents.Keys)
				if (Vector3.Distance(n.position, avoidPoint) > Vector3.Distance(best.position, avoidPoint)) best = n;
			if (best == start) { Error("Nowhere to flee to"); return; }
			endPoint = best.position;
			Build(parents, best, startPoint, endPoint);
		}
	}
}
