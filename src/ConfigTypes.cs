/*
 * Enums for connection kind and the pathfinding distance heuristic.
 */
using Pathfinding;

public enum ConnectionType
{
	Connection,
	ModifyNode
}

public enum Heuristic
{
	Manhattan,
	DiagonalManhattan,
	Euclidean,
	None
}
