/*
 * Moves a ground unit along a list of waypoints, covering speed times speedScale per unit of time,
 * with the points coming either from A* path requests or from SetWaypoints. The Goto overloads
 * keep only targets within 32 units of a graph node and pass them to Route, which asks the Seeker
 * for a path. The path arrives later in MyCompleteFunction, which stores it and picks a starting
 * waypoint near the unit. advanceTime then spends each step's travel distance across the waypoints
 * and fires the completion callback once per path. Store and Load save and restore speed, progress
 * and the points so a reloaded unit resumes mid-route.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Seeker))]
public class PathFollower : MonoBehaviour, IPersistent {
    /// <summary>
    /// Index into wayPoints of the point being approached; once a path is being followed,
    /// advanceTime keeps it within 0 to Length-1.
    /// </summary>
    private int currentWaypoint;
    /// <summary>
    /// Makes the completion callback fire at most once per path; MyCompleteFunction and
    /// SetWaypoints reset it, and it is saved as 1 or 0.
    /// </summary>
    private bool pathCallbackFired;
    private Vector3[] wayPoints;
    public bool orientToIncline = false;

    public delegate void PathCompletionCallback();

    private Seeker seeker;
    private LocalAvoidance localAvoidance;
    private CharacterController characterController;

    public float speed = 10.0f;
    public float speedScale = 1.0f;
    /// <summary>
    /// Within this distance of a waypoint that is not the last, advanceTime moves on to the next
    /// one; on the last, it is the range at which the completion callback fires.
    /// </summary>
    public float nextWaypointDistance = 8.0f;
    public PathCompletionCallback pathCompletionCallback = null;

    public float Speed { get { return speed * speedScale; } }

    /// <summary>
    /// Points are written as subgroups named "0", "1", … in path order; with no path, no waypoints
    /// group is written, so a later Load keeps whatever wayPoints already holds.
    /// </summary>
    public bool Store(NVStore.NGroup toGroup) {
        toGroup.AddValue("speed", speed);
        toGroup.AddValue("speedScale", speedScale);
        toGroup.AddValue("currentWaypoint", currentWaypoint);
        toGroup.AddValue("pathCallbackFired", pathCallbackFired ? 1 : 0);
        if (wayPoints != null) {
            NVStore.NGroup pointsGroup = toGroup.AddGroup("waypoints");
            for (int i = 0; i < wayPoints.Length; ++i) {
                NVStore.NGroup pointGroup = pointsGroup.AddGroup(i.ToString());
                pointGroup.AddValue("x", wayPoints[i].x);
                pointGroup.AddValue("y", wayPoints[i].y);
                pointGroup.AddValue("z", wayPoints[i].z);
            }
        }
        return true;
    }

    public bool Load(NVStore.NGroup fromGroup) {
        speed = fromGroup.GetValueFloat("speed", 10f);
        speedScale = fromGroup.GetValueFloat("speedScale", 1f);
        currentWaypoint = fromGroup.GetValueInt("currentWaypoint", 0);
        pathCallbackFired = fromGroup.GetValueInt("pathCallbackFired", 0) > 0 ? true : false;
        // The array size comes from the number of child groups, and points are then fetched by
        // index name, so keys must run from 0 to n-1: children "0", "1" and "3" give three points
        // with [2] left at Vector3.zero.
        NVStore.NGroup pointsGroup = fromGroup.GetGroup("waypoints");
        if (pointsGroup != null) {
            HashSet<string> pointsKeySet = pointsGroup.GetChildKeySet();
            wayPoints = new Vector3[pointsKeySet.Count];
            for (int i = 0; i < pointsKeySet.Count; ++i) {
                NVStore.NGroup pointGroup = pointsGroup.GetGroup(i.ToString());
                if (pointGroup != null) {
                    wayPoints[i] = new Vector3(pointGroup.GetValueFloat("x", 0f), pointGroup.GetValueFloat("y", 0f), pointGroup.GetValueFloat("z", 0f));
                }
            }
        }
        return true;
    }

    public void PostLoad() {
    }

    // Use this for initialization
    public void Start () {
        // Route may already have fetched the Seeker if it ran before Start.
        if (seeker == null) {
            seeker = GetComponent<Seeker>();
        }
        localAvoidance = GetComponent<LocalAvoidance>();
        characterController = GetComponent<CharacterController>();
    }

    public void Route(Vector3[] targets)
    {
        // Fetched here as well because Route can be called before Start.
        if (seeker == null) {
            seeker = GetComponent<Seeker>();
        }

        // An empty array requests nothing and leaves the current path in place; several targets go
        // into one multi-target request, where the false flag asks the library for a single path
        // rather than one per target.
        if (targets.Length == 1) {
            seeker.StartPath(transform.position, targets[0], MyCompleteFunction);

        } else if (targets.Length > 1) {
            seeker.StartMultiTargetPath(transform.position, targets, false, MyCompleteFunction);
        }
    }

    /// <summary>
    /// Runs when the Seeker finishes; an errored path leaves the previous route and progress
    /// untouched.
    /// </summary>
    public void MyCompleteFunction(Pathfinding.Path p){
        if (!p.error) {
            currentWaypoint = 0;
            pathCallbackFired = false;
            wayPoints = p.vectorPath;

            if (wayPoints.Length > 0) {
                // Search for the waypoint to start from, so a unit that is already partway along
                // does not walk back to the path's start.
                int bestWaypoint = -1;
                float bestDistanceSquared = 0f;
                bool forward = true;

                // Look for the waypoint nearest to us that we can easily navigate to (as opposed to storming the Bastille)
                for (int i = 0; i < wayPoints.Length; ++i) {
                    float distanceFromWaypointSquared = (transform.position - wayPoints[i]).sqrMagnitude;
                    // For i == 0 the gap is measured from the unit itself, so a first waypoint
                    // more than 66 units away also drops the path; squared lengths are compared
                    // against 66 squared to avoid square roots.
                    float distanceBetweenWaypointsSquared = i == 0 ? distanceFromWaypointSquared : (wayPoints[i-1] - wayPoints[i]).sqrMagnitude;
                    if (distanceBetweenWaypointsSquared > (66f * 66f)) {
                        // Waypoints too far apart. We'd be running into geometry; abandon the path.
                        wayPoints = null;
                        return;
                    }
                    // The search only runs while distances keep shrinking; the first increase
                    // freezes it, though the loop still checks the remaining gaps. Distances 30,
                    // 20, 25, 10 pick index 1, and the later 10 is ignored.
                    if (forward) {
                        if (bestWaypoint < 0 || distanceFromWaypointSquared < bestDistanceSquared) {
                            bestWaypoint = i;
                            bestDistanceSquared = distanceFromWaypointSquared;
                        } else {
                            forward = false;
                        }
                    }
                }

                // Don't double-back if we're already navigating away from the waypoint
                if (wayPoints.Length > bestWaypoint + 1) {
                    // A negative dot product means the unit is already past the chosen point along
                    // its segment. Unit at (5,0,0), best at (0,0,0), next at (10,0,0): wp0 =
                    // (-5,0,0), wp1 = (10,0,0), dot = -50, so the start moves to the next point.
                    Vector3 wp0 = wayPoints[bestWaypoint] - transform.position;
                    Vector3 wp1 = wayPoints[bestWaypoint + 1] - wayPoints[bestWaypoint];
                    if (Vector3.Dot(wp0, wp1) < 0) {
                        ++bestWaypoint;
                    }
                }

                // bestWaypoint is at least 0 here because the path is non-empty, so this only
                // guards the index.
                currentWaypoint = bestWaypoint > 0 ? bestWaypoint : 0;
            }
        }
    }

    /// <summary>
    /// Installs a ready-made route directly, skipping the Seeker and the 66-unit gap check; the
    /// array is kept by reference.
    /// </summary>
    public void SetWaypoints(Vector3[] path) {
        pathCallbackFired = false;
        currentWaypoint = 0;
        wayPoints = path;
    }

    // Update is called once per frame
    void Update () {
        float timestep = Config.ToTimestep(Time.deltaTime);
        advanceTime(timestep);
    }

    /// <summary>
    /// Can pass several waypoints in one call; the position is worked out in a local and written to
    /// the transform once at the end.
    /// </summary>
    public void advanceTime(float deltaT) {
        if (wayPoints == null || wayPoints.Length == 0) {
            return;
        }

        // For example, speed 10, speedScale 1.5 and deltaT 0.2 give 3 units to cover in this call.
        float distanceToTravel = speed * speedScale * deltaT;
        Vector3 currentPosition = transform.position;
        while (distanceToTravel > 0 && currentWaypoint < wayPoints.Length) {
            Vector3 ourDirection = wayPoints[currentWaypoint] - currentPosition;
            float distanceFromWp = ourDirection.magnitude;

            // Near a waypoint that is not the last, the index moves on without spending distance,
            // which rounds corners. On the last one, the callback fires once and the unit keeps
            // closing in on the exact point.
            if (distanceFromWp < nextWaypointDistance) {
                if (currentWaypoint + 1 < wayPoints.Length) {
                    ++currentWaypoint;
                    continue;
                } else if (!pathCallbackFired && pathCompletionCallback != null) {
                    pathCallbackFired = true;
                    pathCompletionCallback();
                    // if the callback changed the path, cancel out
                    if (wayPoints == null || wayPoints.Length == 0 || currentWaypoint >= wayPoints.Length) {
                        break;
                    }
                }
            }

            // If the remaining distance reaches past the waypoint, the unit snaps onto it and
            // carries the rest forward: with 3 units left and the waypoint 2 away, 1 unit remains
            // for the next segment.
            if (distanceFromWp < distanceToTravel) {
                currentPosition = wayPoints[currentWaypoint];
                if (++currentWaypoint >= wayPoints.Length) {
                    // Running off the end clamps the index to the last point, so later calls keep
                    // aiming at the destination instead of indexing past the array.
                    currentWaypoint = wayPoints.Length - 1;
                    if (!pathCallbackFired && pathCompletionCallback != null) {
                        pathCallbackFired = true;
                        pathCompletionCallback();
                        // if the callback changed the path, cancel out
                        distanceToTravel = 0;
                        if (wayPoints == null || wayPoints.Length == 0 || currentWaypoint >= wayPoints.Length) {
                            break;
                        }
                    }
                }
                // When the unit already sits on the clamped last point, distanceFromWp is 0;
                // taking away all of the remaining distance then ends the loop, which would
                // otherwise spin forever subtracting zero.
                distanceToTravel -= distanceFromWp > 0 ? distanceFromWp : distanceToTravel;
            } else {
                // The waypoint is farther than this step reaches, so the unit moves partway toward
                // it and the step is used up.
                currentPosition += ourDirection.normalized * distanceToTravel;
                distanceToTravel = 0;
            }
        }

        Vector3 travelDifference = currentPosition - transform.position;
        // Facing follows this step's horizontal motion; the vertical part is used only when
        // orientToIncline is set.
        Vector3 flatTravelDifference = new Vector3(travelDifference.x, 0, travelDifference.z);
        float travelSquareDistance = flatTravelDifference.sqrMagnitude;

        Quaternion desiredOrientation = Quaternion.identity;
        // Below 0.001 squared (about 0.03 units) the facing is left unchanged, because
        // LookRotation of a near-zero vector gives no usable direction.
        if (travelSquareDistance > 0.001f) {
            desiredOrientation = Quaternion.LookRotation(orientToIncline ? travelDifference : flatTravelDifference);
        }

        if (travelSquareDistance > 0.001f) {
            // Turns a fraction deltaT × 6 of the remaining angle: deltaT 0.1 turns 60%, and any
            // deltaT of 1/6 or more snaps straight to the new facing.
            transform.rotation = Quaternion.Slerp(transform.rotation, desiredOrientation, deltaT * 6.0f);
        }
        transform.position = currentPosition;
    }

    /// <summary>
    /// Returns true only when a path was requested; the route itself arrives later in
    /// MyCompleteFunction. An empty tag stops the unit by clearing its path, and with no active A*
    /// graph no target qualifies, so the call returns false.
    /// </summary>
    public bool Goto(string targetTag) {
        if (!string.IsNullOrEmpty(targetTag)) {
            GameObject[] targetObjects = GameObject.FindGameObjectsWithTag(targetTag);
            List<Vector3> targetGoals = new List<Vector3>();

            for (int i = 0; i < targetObjects.Length; ++i) {
                if (AstarPath.active != null) {
                    if ((AstarPath.active.GetNearest(targetObjects[i].transform.position).node.position - targetObjects[i].transform.position).magnitude < 32f) {
                        targetGoals.Add(targetObjects[i].transform.position);
                    }
                }
            }

            if (targetGoals.Count > 0) {
                Route(targetGoals.ToArray());
                return true;
            }
        } else {
            wayPoints = null;
            currentWaypoint = 0;
        }
        return false;
    }

    /// <summary>
    /// Positions from every tag are pooled into a single Route call; a null or empty tag array
    /// clears the path.
    /// </summary>
    public bool Goto(string[] targetTags) {
        if (targetTags != null && targetTags.Length > 0) {
            List<Vector3> targetGoals = new List<Vector3>();
            foreach (string targetTag in targetTags) {
                GameObject[] targetObjects = GameObject.FindGameObjectsWithTag(targetTag);
                for (int i = 0; i < targetObjects.Length; ++i) {
                    if (AstarPath.active != null) {
                        if ((AstarPath.active.GetNearest(targetObjects[i].transform.position).node.position - targetObjects[i].transform.position).magnitude < 32f) {
                            targetGoals.Add(targetObjects[i].transform.position);
                        }
                    }
                }
            }

            if (targetGoals.Count > 0) {
                Route(targetGoals.ToArray());
                return true;
            }
        } else {
            wayPoints = null;
            currentWaypoint = 0;
        }
        return false;
    }

    /// <summary>
    /// Null entries are skipped, and unlike the tag versions a failure leaves the current path as
    /// it is.
    /// </summary>
    public bool Goto(Transform[] _targets) {

        if (AstarPath.active == null) {
            return false;
        }

        List<Vector3> targetGoals = new List<Vector3>();

        for (int i = 0; i < _targets.Length; i++) {
            if (_targets[i] == null) {
                continue;
            }
            if ((AstarPath.active.GetNearest(_targets[i].position).node.position - _targets[i].position).magnitude < 32f) {
                targetGoals.Add(_targets[i].position);
            }
        }
        if (targetGoals.Count > 0) {
            Route(targetGoals.ToArray());
            return true;
        }
        return false;
    }

    /// <summary>
    /// Expects AstarPath.active to be set; positions farther than 32 units from their nearest node
    /// are dropped.
    /// </summary>
    public bool Goto(Vector3[] targets) {
        List<Vector3> targetGoals = new List<Vector3>();

        for (int i = 0; i < targets.Length; i++) {

            if ((AstarPath.active.GetNearest(targets[i]).node.position - targets[i]).magnitude < 32f) {
                targetGoals.Add(targets[i]);
            }
        }
        if (targetGoals.Count > 0) {
            Route(targetGoals.ToArray());
            return true;
        }
        return false;
    }

    public void Flee(Transform _target) {
        Pathfinding.FleePath p = new Pathfinding.FleePath(transform.position, _target.position, 50, MyFleeCompleteFunction);
        AstarPath.StartPath(p);
    }

    public void MyFleeCompleteFunction(Pathfinding.Path p) {
        if (!p.error) {
            seeker.StartPath(p);
            currentWaypoint = 0;
            wayPoints = p.vectorPath;
        } else {
            Debug.LogError(p.errorLog);
        }
    }

    /// <summary>
    /// Single-target form of the same 32-unit check as the array overloads.
    /// </summary>
    public bool Goto(Vector3 position) {
        Pathfinding.NNInfo nn = AstarPath.active.GetNearest(position);
        if ((nn.node.position - position).magnitude < 32f) {
            Vector3[] target = new Vector3[] { position };
            Route(target);
            return true;
        }
        return false;
    }

    public bool Goto(Transform _target) {
        Pathfinding.NNInfo nn = AstarPath.active.GetNearest(_target.position);
        if ((nn.node.position - _target.position).magnitude < 32f) {
            Vector3[] target = new Vector3[] { _target.position };
            Route(target);
            return true;

        }
        return false;
    }

    /// <summary>
    /// Returns false if no object has this name or if it lies more than 32 units from the graph.
    /// </summary>
    public bool GotoGameObject(string gameObjectName) {
        GameObject target = GameObject.Find(gameObjectName);
        if (target != null) {
            Pathfinding.NNInfo nn = AstarPath.active.GetNearest(target.transform.position);
            if ((nn.node.position - target.transform.position).magnitude < 32f) {
                Vector3[] dest = new Vector3[] { target.transform.position };
                Route(dest);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// At the last waypoint the unit counts as moving until it is within 0.25 units, a much tighter
    /// range than nextWaypointDistance.
    /// </summary>
    public bool willMove() {
        if (wayPoints == null || currentWaypoint < 0 || currentWaypoint >= wayPoints.Length || transform == null) {
            return false;
        }
        if (currentWaypoint == wayPoints.Length - 1) {
            // We're at our last waypoint; we'll only move if we're not there yet...
            float distanceFromWp = (transform.position - wayPoints[currentWaypoint]).magnitude;
            return (distanceFromWp > 0.25f);
        }
        return true;
    }

    /// <summary>
    /// Estimates the position after elapsedTime in 20 equal straight steps without moving the unit:
    /// speed 10 and elapsedTime 2 give twenty steps of 1 unit. It returns early once it has passed
    /// the last waypoint.
    /// </summary>
    public Vector3 PredictPosition(float elapsedTime) {
        if (wayPoints == null) {
            return transform.position;
        }

        Vector3 virtualPosition = transform.position;
        int currentWp = currentWaypoint;
        for (int i = 0; i < 20; ++i) {
            if (currentWp >= wayPoints.Length)
                return virtualPosition;
            Vector3 directionalStep = (wayPoints[currentWp] - virtualPosition).normalized;
            directionalStep *= speed * speedScale * elapsedTime / 20.0f;
            virtualPosition += directionalStep;
            if (Vector3.Distance(virtualPosition, wayPoints[currentWp]) < nextWaypointDistance) {
                ++currentWp;
            }
        }
        return virtualPosition;
    }

    /// <summary>
    /// Scales the base speed rather than speedScale, so repeated calls compound, and Store saves
    /// the result.
    /// </summary>
    public void normalizeSpeed(float factor) {
        speed *= factor;
    }

    /// <summary>
    /// Replaces any callback set before; only one is held at a time.
    /// </summary>
    public void SetCompletionCallback(PathCompletionCallback _pathCompletionCallback) {
        pathCompletionCallback = _pathCompletionCallback;
    }
}
