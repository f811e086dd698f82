/*
 * Acts as a civilian dropship that is always ready to take off, recalls nothing, and drops one
 * hired civilian at the end of its spawn path. GenerateTargetRotation asks A* for a path toward
 * every "Goal"-tagged object, and OnGoalPathComplete turns that path into a yaw angle or aborts
 * the mission.
 */
using UnityEngine;

[RequireComponent(typeof(ObjectSerializer))]
public class AICivDropship : AIBaseDropship, IPersistent
{
	#region Abstract Functions
	protected override bool CheckForTakeoff ()
	{
		return true;
	}

	protected override void RecallSpawns ()
	{

	}

	protected override void SpawnDrop ()
	{
		Vector3 [] positions = new Vector3[spawnPath.Length];

		for (int j = 0; j < spawnPath.Length; j++)
		{
			positions[j] = spawnPath[j].position;
		}
		GameObject finalMannequin = AICivilian.Hire(trooperPrefabs[prefabCounter],
		    spawnPath[spawnPath.Length - 1].position,
            transform.rotation);
        finalMannequin.GetComponent<AICivilian>().StateNoStateChange = AICivilian.AI_STATE.GOTO_GOAL;
	}
	#endregion
	public override void GenerateTargetRotation ()
	{
		GameObject [] goal = GameObject.FindGameObjectsWithTag("Goal");
		// With no goals, no path is requested and targetRotation keeps its old value.
		if (goal != null && goal.Length > 0)
		{
			Vector3[] goals = new Vector3[goal.Length];
			
			for (int k = 0; k < goal.Length; k++)
			{
				goals[k] = goal[k].transform.position;
			}

			Pathfinding.MultiTargetPath p = new Pathfinding.MultiTargetPath(transform.position, goals, null, OnGoalPathComplete);
			AstarPath.StartPath (p);
		}
	}

	public void OnGoalPathComplete (Pathfinding.Path p)
	{
		// At least two path points are needed to form a direction.
		if (!p.error && p.vectorPath.Length > 1)
		{
			Vector3 dir = p.vectorPath[0] - p.vectorPath[1]; // subtract [0] - [1].
			// Zeroing y keeps the rotation to yaw only.
			dir.y = 0;
			Quaternion q = Quaternion.LookRotation (dir);
			Vector3 axis = Vector3.up;
			// Only the angle in degrees is kept; the axis is discarded.
			q.ToAngleAxis (out targetRotation, out axis);
		}
		else
		{
			OnAbortMission ();
		}
	}
}
