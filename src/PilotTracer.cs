/*
 * Puts a tracer instance from the AircraftTracer resource at the first waypoint and gives its
 * PathFlier the exact waypoint positions. When the route completes, the tracer adds a SelfDestruct
 * with TimeUntilDestruction 10. In tutorial mode it is destroyed at start.
 */
using UnityEngine;

public class PilotTracer : MonoBehaviour {

	// Use this for initialization
	void Start () {
        if (GameType.Instance.Mode == GameType.MODE.TUTORIAL) {
            Destroy(gameObject);
        }
        PathFlier pf = GetComponent<PathFlier>();
        pf.SetCompletionCallback(OnPathComplete);
	}
	
    private void OnPathComplete() {
        SelfDestruct sd = gameObject.AddComponent<SelfDestruct>();
        sd.TimeUntilDestruction = 10;
    }

    /// <summary>
    /// Requires at least one waypoint, because the tracer is placed at waypoints[0].
    /// </summary>
    public static void Create(Transform[] waypoints) {
        GameObject go = Instantiate(Resources.Load("AircraftTracer")) as GameObject;
        go.transform.position = waypoints[0].position;
        PathFlier pf = go.GetComponent<PathFlier>();
        if (pf != null) {
            Vector3[] waypointPositions = new Vector3[waypoints.Length];
            for (int i = 0; i < waypoints.Length; ++i) {
                waypointPositions[i] = waypoints[i].position;
            }
            pf.SetWaypoints(waypointPositions);
        }
    }
}
