/*
 * Spawns aircraft from the inherited Spawnpoint timeline and sends each one along this
 * spawnpoint's waypoint route. On wave 0, when wave assets exist, Start also creates a tracer on
 * the same route. Each spawned character is caught up by how late it spawned, scaled for
 * difficulty and speed, given the transition waypoint, set to seeking and then reported to
 * GameState.
 */
using UnityEngine;

public class PilotSpawnpoint : Spawnpoint {
    public Transform[] waypoints;
    public float waypointRandomnDisplacement;
    public int transitionWaypoint = 10;

    public override void Start() {
        base.Start();
        if(waveAssets != null && wave == 0) {
            PilotTracer.Create(waypoints);
        }
    }

    protected override void Spawn(Spawnpoint.Timeline.TimelineEvent timelineEvent) {
        GameObject go = gameState.GetComponent<CharacterManager>().SpawnCharacter(timelineEvent.spawn, transform, team);
        if (go != null) {
            AIPilot component = go.GetComponent<AIPilot>();
            // Catches up for late handling: an event timed at 5 s that is processed when the wave
            // is at 5.3 s advances the pilot by 0.3.
            component.advanceTime(waveElapsedTime - timelineEvent.time);
            component.normalizeHitpoints(difficultyFactor);
            component.normalizeSpeed(speedFactor);
            component.transitionWaypoint = transitionWaypoint;

            if (timelineEvent.resourceDefinitionOverride != null) {
                component.overrideResourceValue(timelineEvent.resourceDefinitionOverride);
            }

            PathFlier flier = go.GetComponent<PathFlier>();
            if (flier != null) {
                Vector3[] waypointPositions = new Vector3[waypoints.Length];
                for (int i = 0; i < waypoints.Length; ++i) {
                    // Each aircraft gets its own random offset inside a sphere of radius
                    // waypointRandomnDisplacement, so fliers do not stack on identical points; the
                    // tracer uses the unshifted positions.
                    waypointPositions[i] = waypoints[i].position + (waypointRandomnDisplacement * Random.insideUnitSphere);
                }
                flier.SetWaypoints(waypointPositions);
            }
            
            component.State = AIPilot.AI_STATE.SEEKING;

            GameState.Instance.OnRaiderCreated(go);
        }
    }

    void OnDrawGizmos() {
        Gizmos.color = new Color(1, 1, 0.5f, 0.9f);
        Gizmos.DrawCube(transform.position, transform.localScale);

        // The route is drawn only when there are at least two waypoints.
        if (waypoints != null && waypoints.Length > 1) {
            Gizmos.DrawLine(transform.position, waypoints[0].position);
            for (int i = 1; i < waypoints.Length; ++i) {
                Gizmos.DrawLine(waypoints[i - 1].position, waypoints[i].position);
            }
        }
    }
}
