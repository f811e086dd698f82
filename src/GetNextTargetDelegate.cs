/*
 * Callback type that returns the next target points from a path and the current position.
 */
using Pathfinding;
using UnityEngine;

public delegate Vector3[] GetNextTargetDelegate(Path p, Vector3 currentPosition);
