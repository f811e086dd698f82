/*
 * Drives a dropship that unloads soldiers along a spawn path, recalls them for extraction and
 * takes off once no "HumanSoldier" objects remain. GenerateTargetRotation asks the A* pathfinder
 * for a multi-target path toward humans, and the completion callback converts the path's first leg
 * into targetRotation or aborts the mission.
 */
using UnityEngine;
using Pathfinding;

[RequireComponent(typeof(ObjectSerializer))]
public class AIDropship : AIBaseDropship, IPersistent
{
    /// <summary>
    /// Takeoff is allowed only when no object in the scene is tagged "HumanSoldier".
    /// </summary>
    protected override bool CheckForTakeoff()
    {
        GameObject[] soldiers = GameObject.FindGameObjectsWithTag("HumanSoldier");
        
        if ((soldiers == null) || (soldiers.Length == 0))
        {
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Soldiers with an AISoldier component switch to EXTRACTING; the extract sound plays once per
    /// tagged soldier, including ones without that component.
    /// </summary>
    protected override void RecallSpawns()
    {
        GameObject[] soldiers = GameObject.FindGameObjectsWithTag("HumanSoldier");
        
        foreach( GameObject obj in soldiers)
        {
            AISoldier aiSoldier = obj.GetComponent<AISoldier>();
            if (aiSoldier != null)
            {
                aiSoldier.State = AISoldier.AI_STATE.EXTRACTING;
            }
            
            playExtractSound();
        }
    }
    
    /// <summary>
    /// Copies the spawn path transforms into positions and drops the current prefab at the path's
    /// first point, facing the ship's rotation.
    /// </summary>
    protected override void SpawnDrop()
    {
        Vector3[] waypoints = new Vector3[spawnPath.Length];
        
        for(int i = 0; i < spawnPath.Length; i++)
        {
            waypoints[i] = spawnPath[i].position;
        }
        
        AISoldier.Drop(trooperPrefabs[prefabCounter], 
                       (spawnPath[0].position), 
                       transform.rotation, waypoints);
    }

    /// <summary>
    /// Spawns the dropship on the player's team, starts its descent if it has an AIBaseDropship,
    /// and places a navigation arrow at the same position.
    /// </summary>
    public static void CallDropShip(string prefabBase, Vector3 position)
    {
        GameObject dropShip = CharacterManager.Instance.SpawnCharacter(prefabBase,position, Quaternion.identity,GameState.Instance.playerTeam); 
        AIBaseDropship dropShipScript = dropShip.GetComponent<AIBaseDropship>();
        if (dropShipScript != null) { dropShipScript.BeginDescent(); }
        Instantiate(Resources.Load("NavigationArrow"), position, Quaternion.identity);
    }
    
    /// <summary>
    /// Targets fall back in order: captured humans, then raiders, then humans; the first tag that
    /// yields any objects supplies the whole target set. If none are found, no path is requested
    /// and targetRotation is unchanged.
    /// </summary>
    public override void GenerateTargetRotation()
    {
        GameObject [] captured = GameObject.FindGameObjectsWithTag("CapturedHumans");
        
        if ((captured == null) || (captured.Length == 0))
        {
            captured = GameObject.FindGameObjectsWithTag("Raiders");
        }

        if ((captured == null) || (captured.Length == 0))
        {
            captured = GameObject.FindGameObjectsWithTag("Humans");
        }
        
        if ((captured != null) && (captured.Length > 0))
        {
            Vector3 [] actualTargets = new Vector3[captured.Length];

            for ( int i = 0; i < captured.Length; ++i )
            {
                actualTargets[i] = captured[i].transform.position;
            }

            Pathfinding.MultiTargetPath path = new Pathfinding.MultiTargetPath( transform.position, actualTargets, null, OnShockTrooperPathComplete );
            AstarPath.StartPath( path );
        }
    }
    
    /// <summary>
    /// The delta runs from the second path point back to the first and is flattened to the
    /// horizontal plane; only the angle from ToAngleAxis is stored in targetRotation, and the axis
    /// is discarded. A failed path or one with fewer than two points aborts the mission.
    /// </summary>
    public void OnShockTrooperPathComplete(Pathfinding.Path p)
    {
        if (p.error == false && p.vectorPath.Length > 1)
        {
            Vector3 delta = (p.vectorPath[0]-p.vectorPath[1]);
            delta.y = 0.0f;
            Quaternion lookRot = Quaternion.LookRotation(delta);

            Vector3 axis = Vector3.up;
            lookRot.ToAngleAxis( out targetRotation, out axis );
        }
        else
        {
            OnAbortMission();
        }
    }
}
