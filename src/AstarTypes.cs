/// <summary>
/// Shared enums for path logging and graph debug display, plus callback signatures for graph, path
/// and scan events.
/// </summary>
public enum PathLog
{
	None,
	Normal,
	Heavy,
	InGame,
	OnlyErrors
}

public enum GraphDebugMode
{
	Areas,
	G,
	H,
	F,
	Penalty,
	Connections
}

public delegate void OnGraphDelegate(Pathfinding.NavGraph graph);

public delegate void OnPathDelegate(Pathfinding.Path p);

public delegate void OnScanDelegate(AstarPath script);
