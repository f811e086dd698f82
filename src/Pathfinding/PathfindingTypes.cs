/*
 * Shared pathfinding contracts: collider shapes, navmesh vertex and tree access, path modifiers
 * with declared input and output data, linecasting and area updates on graphs, plus small option
 * enums.
 */
using System;
using UnityEngine;

namespace Pathfinding
{
	public enum ColliderType
	{
		Sphere,
		Capsule,
		Ray
	}

	public interface INavmesh
	{
		Int3[] vertices { get; set; }

		BBTree bbTree { get; set; }
	}

	public interface IPathModifier
	{
		int Priority { get; set; }

		ModifierData input { get; }

		ModifierData output { get; }

		void ApplyOriginal(Path p);

		void Apply(Path p, ModifierData source);

		void PreProcess(Path p);
	}

	public interface IRaycastableGraph
	{
		bool Linecast(Vector3 start, Vector3 end);

		bool Linecast(Vector3 start, Vector3 end, Node hint);

		bool Linecast(Vector3 start, Vector3 end, Node hint, out GraphHitInfo hit);
	}

	public interface IUpdatableGraph
	{
		void UpdateArea(GraphUpdateObject o);
	}

	[Flags]
	public enum ModifierData
	{
		/// <summary>
		/// Bit flags: Nodes = 1 | 2 and Vector = 4 | 8 each combine the strict and plain forms, and
		/// All sets every bit.
		/// </summary>
		All = -1,
		StrictNodePath = 1,
		NodePath = 2,
		StrictVectorPath = 4,
		VectorPath = 8,
		Original = 16,
		None = 0,
		Nodes = 3,
		Vector = 12
	}

	public enum NearestNodePriority
	{
		/// <summary>
		/// Lower numbers mean higher priority, from ReallyHigh at 0 to ReallyLow at 20.
		/// </summary>
		ReallyLow = 20,
		Low = 8,
		Normal = 5,
		High = 1,
		ReallyHigh = 0
	}

	public enum NumNeighbours
	{
		Four,
		Eight
	}

	public enum RayDirection
	{
		Up,
		Down,
		Both
	}
}
