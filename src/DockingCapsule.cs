/*
 * Flies a capsule straight at receivingDock and picks a phase each frame from the remaining
 * distance. Far out it moves at full Speed; inside SlowdownDistance it slows toward MinSpeed;
 * close in it eases to zero while turning toward the dock's rotation, flipped 180 degrees about
 * the negative x axis when Rotate is set. Engine effects start and stop with the phases, and the
 * object is destroyed within KillDistance. receivingDock must be set, by Create or
 * FloatingCapsule.DockCapsule, before Update runs.
 */
using System;

using UnityEngine;

public class DockingCapsule : MonoBehaviour
{
	public ParticleSystem mainEngines;
	public Transform auxEngines;
	
	public bool Rotate;
	
	public string capsuleName;
	public string capsuleCargo;
	public string capsuleDestination;

	[NonSerialized]
	public Transform receivingDock;
	
	/// <summary>
	/// Current speed for this frame; Speed is the configured top speed.
	/// </summary>
	private float speed;
	
	enum State
	{
		FREE_FLOATING,
		DECELLERATING,
		PAUSING,
		ROTATING
	}
	
	public float Speed = 10.0f;
	public float MinSpeed = 0.7f;
	public float KillDistance = 1.0f;
	public float SlowdownDistance = 30.0f;
	public float RotateDistance = 15.0f;
	public float PauseDistance = 12.0f;

	void Start()
	{
		speed = Speed;
	}

	void Update ()
	{
		
		DockingCapsule.State curState = DockingCapsule.State.FREE_FLOATING;
		Vector3 toDock = receivingDock.position - transform.position;		
		Vector3 heading = toDock.normalized;
		
		if (toDock.magnitude < SlowdownDistance)
		{
			curState = DockingCapsule.State.DECELLERATING;
						
			// ROTATING is tested only inside PauseDistance, so with the defaults (RotateDistance
			// 15 > PauseDistance 12) every distance under 12 ends as ROTATING.
			if (toDock.magnitude < PauseDistance)
			{
				curState = DockingCapsule.State.PAUSING;
				
				if (toDock.magnitude < RotateDistance)
					curState = DockingCapsule.State.ROTATING;
			}
		}
		
		Quaternion _rotation = (Rotate == true && curState == DockingCapsule.State.ROTATING ? receivingDock.rotation * 
				Quaternion.AngleAxis(180.0f, Vector3.left) : receivingDock.rotation);
		
		switch (curState)
		{
		case DockingCapsule.State.FREE_FLOATING:
			speed = Speed;
			break;
			
		case DockingCapsule.State.DECELLERATING:
			// The speed scales with the distance left before PauseDistance; at 21 units with the
			// defaults t = 0.5, giving 0.7 + 0.5 * 9.3 = 5.35.
			speed = Mathf.Lerp(MinSpeed, Speed, (toDock.magnitude - PauseDistance) / (SlowdownDistance - PauseDistance));
			
			if (mainEngines != null && !mainEngines.isPlaying)
				mainEngines.Play();
			break;
		
		case DockingCapsule.State.PAUSING:
			speed = MinSpeed;
			
			if (mainEngines != null && mainEngines.isPlaying)
				mainEngines.Stop();
			break;
		
		case DockingCapsule.State.ROTATING:
			// The speed falls linearly to zero at the dock, e.g. 6 units away gives 0.4 * 0.7 =
			// 0.28.
			speed = Mathf.Lerp(0.0f, MinSpeed, toDock.magnitude / RotateDistance);
			
			if (Rotate == true)
			{
				// Starts aux systems in child order, but stops at the first child with no system
				// or one already playing.
				foreach (Transform aux in auxEngines)
				{
					ParticleSystem pS = aux.GetComponent<ParticleSystem>();
					
					if (pS != null && !pS.isPlaying)
						pS.Play();
					else
						break;
				}
			}
			break;
		}
		
		// Movement is along the straight line to the dock; the turn toward the dock rotation below
		// uses a small 0.1 * deltaTime step, so it lags well behind.
		transform.position += heading * speed * Time.deltaTime;
		
		// Slowly rotate to look at dock
		transform.rotation = Quaternion.Slerp(transform.rotation, _rotation, 0.1f * Time.deltaTime);
		
		if (toDock.magnitude < KillDistance)
			Destroy(gameObject);
	}
	
	public static GameObject Create (string prefabTemplate, string cargoDescription, Transform launchPosition, Transform recievePosition)
	{
		GameObject g = Instantiate(Resources.Load(prefabTemplate), 
			launchPosition.position, launchPosition.rotation) as GameObject;
		
		DockingCapsule d = g.GetComponent<DockingCapsule>();

		if (d != null)
		{
			d.receivingDock = recievePosition;
			d.capsuleCargo = cargoDescription;
		}

		RadarCapsuleItem.Create(g);

		return g;
	}
	
	private void OnClick()
	{
		// A HUD panel opens only while this component is enabled.
		if (enabled == true)
			CapsuleHudItem.Create("DockingCapsuleHudItem", transform, capsuleName, capsuleCargo, capsuleDestination);
	}
}
