/*
 * Drives a turret's aim, choice of target and upgrade state. Every thoughtInterval, think() picks
 * a target through the acquireTarget delegate and stores the transform to aim at. LateUpdate then
 * eases the yaw and pitch joints toward that point, runs an idle sweep when there is no target, or
 * holds a manually set aim in boresight mode. Attaching all three pod types turns the turret into
 * a command tower. A command tower calls OnGoalReached on nearby units every frame and enables
 * boresighting on turrets within its FIRE_RANGE. Store, Load and PostLoad save this state and
 * rebuild it after a load.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BaseTurret : MonoBehaviour, IPersistent 
{
	/// <summary>
	/// Units in these layers within notifyRange of the pod attach point get OnGoalReached each
	/// frame, but only while this is a command tower.
	/// </summary>
	[NonSerialized] public LayerMask notifyMask = Layers.MASK_HUMAN | Layers.MASK_HUMANAIR;
	public float notifyRange = 7.0f;

	/// <summary>
	/// The second, wider notification sphere, used by the command tower for raider and bug layers.
	/// </summary>
	[NonSerialized] public LayerMask notifyMask2 = Layers.MASK_RAIDER | Layers.MASK_BUG | Layers.MASK_RAIDERAIR;
	public float notifyRange2 = 25.0f;

	/// <summary>
	/// Divisors that turn stat values into 0..1 slider fractions; FillOutStatusPanel uses the range
	/// one.
	/// </summary>
	public const float RANGE_INDICATOR_MAX = 100f;
	public const float DAMAGE_INDICATOR_MAX = 100f;
	public const float RATE_INDICATOR_MAX = 5f;

	/// <summary>
	/// Layer bits added to or removed from targetLayerMask by the raider and bug targetting
	/// toggles.
	/// </summary>
	public LayerMask toggleRaidersMask;
	public LayerMask toggleBugsMask;

	/// <summary>
	/// If left unassigned, Start looks these up as Root/Yaw and Root/Yaw/Pitch under this object.
	/// </summary>
	public Transform yawNode;
	public Transform pitchNode;

	public string rangeUpgradeKey;
	public Material buildSiteMaterial;

	//attach points for any upgrade pods on this unit
	public Transform attach_pod;
		public Transform attach_radar;
		public Transform attach_missileLeft;
		public Transform attach_missileRight;
		public Transform attach_laserLeft;
		public Transform attach_laserRight;
	//template object each pod type to instantiate at the base spot after unit construction
	public GameObject laserPodTemplate;
	public GameObject missilePodTemplate;
	public GameObject radarPodTemplate;

	public float turretIdleSpeed = 20f;
	public float targettingRotationGain = 1f;
	public float FIRE_RANGE = 64.0f;
	public float TARGETTING_RANGE = 128.0f;
	public float minPitch = -4f;
	public float maxPitch = 20f;
	public float maxYawSpeed = 120f;
	public float maxPitchSpeed = 10f;
	/// <summary>
	/// Interval between think() calls, in the units returned by Config.ToTimestep.
	/// </summary>
	public float thoughtInterval = 1f;
	/// <summary>
	/// Angular tolerance, in degrees, used by the lock-on and tracking checks and by the boresight
	/// cone test.
	/// </summary>
	public float maxTargetAngularError = 15f;

	//commander attach goals; should only have something on the first command tower
	public Transform attach_commandGoals;

	//colors for the mining depot that lead up to "command tower" status
	public Character.materialToggle[] commandTowerMaterials;

	//"boresighting":
	//	a turret with full pod complement becomes a "command tower"
	//	boresighting turrets can be told to face a specific direction and hold there until issued a new command
	//	they can only get boresighting enabled when a command tower is within its fire range
	public bool isBoresightable;
	public GameObject boresightBeaconTemplate;
	public Transform attach_beacon;


	//step and timer of the idle sweep
	protected int idleStep = 0;
	/// <summary>
	/// Countdown for the current idle step; idle() moves to the next step when it drops below zero.
	/// </summary>
	protected float idleTimer = 0.0f;

	/// <summary>
	/// Layers that the target finders search; changed at runtime by the toggle handlers.
	/// </summary>
	public LayerMask targetLayerMask;
	/// <summary>
	/// Target finders take a search radius and a layer mask and return the chosen object, or null
	/// when none qualifies.
	/// </summary>
	public delegate GameObject AcquireTargetDelegate(float range, int targetLayerMask);
	protected AcquireTargetDelegate acquireTarget;

	/// <summary>
	/// Current joint angles in degrees; yaw is kept in [-180, 180) by rotateYawJoint, and pitch is
	/// clamped to [minPitch, maxPitch].
	/// </summary>
	[NonSerialized] public float yaw;
	[NonSerialized] public float pitch;

	[NonSerialized] public float yawTarget;
	[NonSerialized] public float pitchTarget;

	/// <summary>
	/// Time left until the next think(); it is persisted so a loaded turret keeps its thinking
	/// phase.
	/// </summary>
	[NonSerialized] public float nextThought;

	protected GameObject rangeIndicator;

	/// <summary>
	/// targetLock is the object that was acquired; targetPosition is the point being aimed at,
	/// which is the raider's aim point when it has one.
	/// </summary>
	protected GameObject targetLock;
	[NonSerialized] public Transform targetPosition;

	protected float deltaT;

	public float idleTurnTime = 3f;
	public float idlePauseTime = 4f;

	/// <summary>
	/// True only for a freshly placed turret. Start uses it to snap onto a target and look for a
	/// command tower, then clears it.
	/// </summary>
	[NonSerialized] public bool wasJustCreated = true;

	/// <summary>
	/// Not saved; PostLoad rebuilds it through notifyPodAttached from the pods that are present.
	/// </summary>
	protected bool isCommandTower = false;
	[NonSerialized] public bool manualMode = false;
	[NonSerialized] public bool boresightEnabled = false;

	/// <summary>
	/// True when the aim point is inside FIRE_RANGE of the base and within maxTargetAngularError of
	/// the barrel direction. Distance is measured from the base, and the angle from the pitch node.
	/// </summary>
	public bool IsLockedOn
	{
		get
		{
			if( targetPosition != null )
			{
				Vector3 vectorToTarget = targetPosition.position - transform.position;
				float range = vectorToTarget.magnitude;
				if( range < this.FIRE_RANGE )
				{
					float yawError = Quaternion.Angle(
						Quaternion.LookRotation(this.pitchNode.forward),
						Quaternion.LookRotation(targetPosition.position - this.pitchNode.position) );

					return yawError < maxTargetAngularError;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Same test as IsLockedOn, but against the wider TARGETTING_RANGE.
	/// </summary>
	public bool IsTracking
	{
		get
		{
			if( targetPosition != null )
			{
				Vector3 vectorToTarget = targetPosition.position - transform.position;
				float range = vectorToTarget.magnitude;
				if( range < this.TARGETTING_RANGE )
				{
					float yawError = Quaternion.Angle(
						Quaternion.LookRotation(this.pitchNode.forward),
						Quaternion.LookRotation(targetPosition.position - this.pitchNode.position) );

					return yawError < maxTargetAngularError;
				}
			}
			return false;
		}
	}


	public GameObject TargetLock
	{
		get { return this.targetLock; }
	}

	/// <summary>
	/// Writes booleans as 1/0 integers. The key names must match those read in Load.
	/// </summary>
	public virtual bool Store(NVStore.NGroup toGroup)
	{
		toGroup.AddValue("idleStep", this.idleStep);
		toGroup.AddValue("idleTimer", this.idleTimer);

		toGroup.AddValue("yaw", this.yaw);
		toGroup.AddValue("pitch", this.pitch);

		toGroup.AddValue("yawTarget", this.yawTarget);
		toGroup.AddValue("pitchTarget", this.pitchTarget);

		toGroup.AddValue("nextThought", this.nextThought);

		toGroup.AddValue("wasJustCreated", this.wasJustCreated == true ? 1 : 0);

		toGroup.AddValue("FIRE_RANGE", this.FIRE_RANGE);
		toGroup.AddValue("TARGETTING_RANGE", this.TARGETTING_RANGE);

		toGroup.AddValue("manualMode", this.manualMode == true ? 1 : 0);
		toGroup.AddValue("boresightEnabled", this.boresightEnabled == true ? 1 : 0);

		return true;
	}

	/// <summary>
	/// A missing key gives zero or false, except the two ranges, which keep their current values. A
	/// save without "wasJustCreated" therefore loads as not freshly created, so Start skips the
	/// snap-aim.
	/// </summary>
	public virtual bool Load(NVStore.NGroup fromGroup)
	{
		this.idleStep = fromGroup.GetValueInt("idleStep", 0);
		this.idleTimer = fromGroup.GetValueFloat("idleTimer", 0.0f);
		this.yaw = fromGroup.GetValueFloat("yaw", 0.0f);
		this.pitch = fromGroup.GetValueFloat("pitch", 0.0f);
		this.yawTarget = fromGroup.GetValueFloat("yawTarget", 0.0f);
		this.pitchTarget = fromGroup.GetValueFloat("pitchTarget", 0.0f);
		this.nextThought = fromGroup.GetValueFloat("nextThought", 0.0f);
		this.wasJustCreated = fromGroup.GetValueInt("wasJustCreated", 0) > 0 ? true : false;
		this.FIRE_RANGE = fromGroup.GetValueFloat("FIRE_RANGE", this.FIRE_RANGE);
		this.TARGETTING_RANGE = fromGroup.GetValueFloat("TARGETTING_RANGE", this.TARGETTING_RANGE);
		this.manualMode = fromGroup.GetValueInt("manualMode", 0) > 0 ? true : false;
		this.boresightEnabled = fromGroup.GetValueInt("boresightEnabled", 0) > 0 ? true : false;
		return true;
	}

	/// <summary>
	/// Re-registers the loaded turret with its BuildSite, which may be its parent or its
	/// grandparent. It then rebuilds the boresight and command-tower state that Load only restored
	/// as flags.
	/// </summary>
	public virtual void PostLoad()
	{
		Transform parentTransform = transform.parent;
		BuildSite parentBuildSite = null;

		// A turret with no parent skips the BuildSite registration.
		if( parentTransform != null )
		{
			parentBuildSite = parentTransform.GetComponent<BuildSite>();
			if( parentBuildSite == null )
			{
				Transform sevenOClock = parentTransform.parent;
				parentBuildSite = sevenOClock.GetComponent<BuildSite>();
			}
		}

		if( parentBuildSite != null )
		{
			parentBuildSite.postLoadOccupy( this.gameObject );
		}

		// Clears the flag first because enableBoresighting returns early when it is already set.
		// Clearing it lets the beacon be recreated, subject to the same isBoresightable and
		// GameState checks as live play.
		if( boresightEnabled )
		{
			boresightEnabled = false;
			enableBoresighting(null);
		}

		// Restores manual mode only if boresighting really came back on above, which also restarts
		// the beacon animation.
		if( boresightEnabled && manualMode )
		{
			setBoresightMode(true);
		}

		// Brings back command-tower status, with its notification and boresight spread, when all
		// three pods were reloaded as children.
		notifyPodAttached();
	}

	/// <summary>
	/// Sets the default target finder to nearest-highest-priority.
	/// </summary>
	public virtual void Start()
	{
		this.acquireTarget = getMinDistanceTarget;

		if( this.yawNode == null )
		{
			this.yawNode = transform.FindChild("Root").FindChild("Yaw");
		}

		if( this.pitchNode == null )
		{
			this.pitchNode = this.yawNode.FindChild("Pitch");
		}

		// A fresh turret thinks once and sets its joints straight onto any target, so it does not
		// sweep around from its default pose.
		if( wasJustCreated == true )
		{
			//start turrets out pointing at whatever might be attacking the base
			//	that way they don't sweep all the way back around from their default orientation
			think();

			if( this.targetLock != null && this.targetPosition != null )
			{
				// Yaw is atan2(y, z) in the yaw node's parent space; a target at local (x, 1, 1)
				// gives 45 degrees. It is set directly, not eased toward.
				Vector3 yawTargetLocal = yawNode.parent.InverseTransformPoint(this.targetPosition.position);
				float yawTargetLocalRad = Mathf.Atan2(yawTargetLocal.y, yawTargetLocal.z);
				this.yaw = yawTargetLocalRad / Mathf.PI * 180f;
				this.poseYawJoint();
		
				// Pitch is atan2(-x, length of the y-z part); local (-1, 1, 0) gives 45 degrees.
				// It is then clamped to the pitch limits.
				Vector3 pitchTargetLocal = pitchNode.parent.InverseTransformPoint(this.targetPosition.position);
				float yzLengthMag = Mathf.Sqrt(pitchTargetLocal.z*pitchTargetLocal.z + pitchTargetLocal.y*pitchTargetLocal.y);
				float pitchTargetLocalRad = Mathf.Atan2(-pitchTargetLocal.x, yzLengthMag);
				this.pitch = pitchTargetLocalRad / Mathf.PI * 180f;
				this.applyPitchJointConstraints();
				this.posePitchJoint();
			}

			// Covers turrets built after a command tower already exists. MakeCommandTower covers
			// those built before it.
			CheckForBoresight();
		}

		// Cleared here, so a later Store saves it as 0.
		wasJustCreated = false;
	}

	public virtual void Update()
	{
		// deltaT is the timestep every rotation and timer in this class uses.
		deltaT = Config.ToTimestep(Time.deltaTime);

		this.nextThought -= deltaT;
		if (this.nextThought < 0f)
		{
			// Adding the interval, rather than resetting to it, carries over any overshoot. If a
			// frame is longer than the interval, think() runs only once and the countdown stays
			// negative, so think() runs again on the next frames until the countdown catches up.
			this.nextThought += this.thoughtInterval;
			this.think();
		}

		//only command towers should notify baby units
		if( isCommandTower && attach_pod != null )
		{
			//human goal notification
			Collider[] cols = Physics.OverlapSphere(attach_pod.position,notifyRange,notifyMask);
			if( cols.Length > 0 )
			{
				for (int i=0; i<cols.Length; i++) {
					// Runs every frame for every collider found; objects without an OnGoalReached
					// handler are ignored.
					cols[i].gameObject.SendMessage ("OnGoalReached", attach_pod.gameObject, SendMessageOptions.DontRequireReceiver);
				}
			}

			//raider goal notification
			cols = Physics.OverlapSphere(attach_pod.position,notifyRange2,notifyMask2);
			if( cols.Length > 0 )
			{
				for (int i=0; i<cols.Length; i++) {
					cols[i].gameObject.SendMessage ("OnGoalReached", attach_pod.gameObject, SendMessageOptions.DontRequireReceiver);
				}
			}
		}

	}

	// run at the end of every frame. See http://unity3d.com/support/documentation/Components/ExecutionOrder.html
	public virtual void LateUpdate()
	{
		// Three modes: manual holds the aim set by setBoresightAim, idle sweeps, and tracking
		// follows targetPosition. Manual mode returns early; the other two fall through to the
		// shared pitch update.
		if( manualMode )
		{
			//manual boresight mode
			//	set from buildsite
			this.rotateYawJoint();
			this.poseYawJoint();
			this.rotatePitchJoint();
			this.applyPitchJointConstraints();
			this.posePitchJoint();
			return;
		}
		else if( targetLock == null && manualMode == false )
		{
			//not locked and not boresighting
			this.idle();
			// Only yaw is eased here; the pitch step below moves pitch toward the fixed value of 5
			// that idle() sets.
			this.rotateYawJoint();
			this.poseYawJoint();
		}
		else if( this.targetPosition != null )
		{
			// Recomputed every frame so the turret follows a moving target between think() calls.
			// A lock with no targetPosition only moves pitch.
			Vector3 yawTargetLocal = yawNode.parent.InverseTransformPoint(this.targetPosition.position);
			float yawTargetLocalRad = Mathf.Atan2(yawTargetLocal.y, yawTargetLocal.z);
			this.yawTarget = yawTargetLocalRad / Mathf.PI * 180f;
			this.rotateYawJoint();
			this.poseYawJoint();
			
			Vector3 pitchTargetLocal = pitchNode.parent.InverseTransformPoint(this.targetPosition.position);
			float yzLengthMag = Mathf.Sqrt(pitchTargetLocal.z*pitchTargetLocal.z + pitchTargetLocal.y*pitchTargetLocal.y);
			float pitchTargetLocalRad = Mathf.Atan2(-pitchTargetLocal.x, yzLengthMag);
			this.pitchTarget = pitchTargetLocalRad / Mathf.PI * 180f;
		}
		// Pitch is always eased before clamping, so a target outside the pitch range leaves the
		// barrel held at the limit.
		this.rotatePitchJoint();
		this.applyPitchJointConstraints();
		this.posePitchJoint();
	}

	/// <summary>
	/// Searches FIRE_RANGE first, so a target that can be shot wins over a better-ranked one that
	/// is only in TARGETTING_RANGE. The wider search runs only if the first finds nothing.
	/// </summary>
	public void think()
	{
		this.targetLock = (this.acquireTarget != null)
			? this.acquireTarget(this.FIRE_RANGE,(int)targetLayerMask)
				: getMinDistanceTarget(this.FIRE_RANGE,(int)targetLayerMask);
		if (this.targetLock == null)
		{
			this.targetLock = (this.acquireTarget != null) 
				? this.acquireTarget(this.TARGETTING_RANGE,(int)targetLayerMask)
					: getMinDistanceTarget(this.TARGETTING_RANGE,(int)targetLayerMask);
		}

		if (this.targetLock != null)
		{
			this.targetPosition = this.targetLock.transform;

			//target the turret in the direction of a "targetting sprite" on the raider,
			//	if it has one. This will usually be near the raider's height
			AIRaider targetRaider = targetLock.GetComponent<AIRaider>();
			// Raiders with an aim point are aimed at that point rather than at their root
			// transform.
			if(targetRaider != null && targetRaider.attach_aimPoint != null)
			{
				targetPosition = targetRaider.attach_aimPoint;
			}
		}
		else
		{
			this.targetPosition = null;
		}
	}

	/// <summary>
	/// A proportional step: the wrapped error is multiplied by gain times deltaT, capped at 1, and
	/// then limited to maxYawSpeed times deltaT. For example, with yaw -170, target 170, gain 1 and
	/// deltaT 0.25, the error 340 wraps to -20, the step is -5, and the new yaw is -175, taking the
	/// short way across the seam.
	/// </summary>
	protected void rotateYawJoint()
	{
		float turnStep = this.targettingRotationGain * deltaT;
		turnStep = Mathf.Clamp(turnStep,0.0f,1.0f);
		// yawTarget itself is never wrapped, so a single 360-degree correction only brings the
		// error into range when the raw difference lies within 540 degrees. The checks below log
		// any error still outside that range.
		float yawError = this.yawTarget - this.yaw;
		if( yawError < -180.0f ) 
		{
			yawError += 360.0f;
		}
		else if( yawError >= 180.0f )
		{
			yawError -= 360.0f;
		}

		if( yawError < -180.0f )
		{
			Debug.LogError("yawError < -180.0f");
		}
		else if( yawError > 180.0f )
		{
			Debug.LogError("yawError > 180.0f");
		}
		
		float correction = yawError * turnStep;
		correction = Mathf.Clamp(correction,-maxYawSpeed*deltaT,maxYawSpeed*deltaT);
		this.yaw += correction;
		
		// Keeps yaw in [-180, 180), which matches the range of the atan2 values assigned to
		// yawTarget.
		if( this.yaw < -180.0f )
		{
			this.yaw += 360.0f;
		}
		else if( this.yaw >= 180.0f )
		{
			this.yaw -= 360.0f;
		}
	}

	/// <summary>
	/// Same proportional step as yaw, but with no wrapping. Callers clamp the result with
	/// applyPitchJointConstraints.
	/// </summary>
	protected void rotatePitchJoint()
	{
		float turnStep = this.targettingRotationGain * deltaT;
		turnStep = Mathf.Clamp(turnStep,0.0f,1.0f);
		float pitchError = this.pitchTarget - this.pitch;
		float correction = pitchError * turnStep;
		correction = Mathf.Clamp(correction,-maxPitchSpeed*deltaT,maxPitchSpeed*deltaT);
		this.pitch += correction;
	}

	protected void applyPitchJointConstraints()
	{
		this.pitch = Mathf.Clamp(this.pitch,this.minPitch,this.maxPitch);
	}

	protected void poseYawJoint()
	{
		// Yaw turns about the local -X axis, and pitch, below, about local Y with its sign
		// flipped. These axes match the atan2 terms used to compute the angles.
		Quaternion yawRotation = Quaternion.AngleAxis(this.yaw,Vector3.left);
		this.yawNode.localRotation = yawRotation;
	}

	protected void posePitchJoint()
	{
		Quaternion pitchRotation = Quaternion.AngleAxis(-this.pitch,Vector3.up);
		this.pitchNode.localRotation = pitchRotation;
	}

	/// <summary>
	/// A four-step cycle: step 1 sweeps yawTarget one way for idleTurnTime, step 2 pauses for
	/// idlePauseTime, step 3 sweeps back, and step 0 pauses. With the defaults that is a 60-degree
	/// arc each way. Actual yaw lags behind because it eases toward the moving target.
	/// </summary>
	protected void idle()
	{
		idleTimer -= deltaT;
		// The timer starts at zero, so the first idle frame enters step 1 at once.
		if(idleTimer < 0)
		{
			if( idleStep == 0 )
			{
				idleStep ++;
				idleTimer = idleTurnTime;
			}
			else if( idleStep == 1 )
			{
				idleStep ++;
				idleTimer = idlePauseTime;
			}
			else if( idleStep == 2 )
			{
				idleStep ++;
				idleTimer = idleTurnTime;
			}
			else if( idleStep == 3 )
			{
				idleStep = 0;
				idleTimer = idlePauseTime;
			}
		}

		if( idleStep == 1 )
		{
			this.pitchTarget = 5;
			this.yawTarget += turretIdleSpeed*deltaT;
		}
		else if( idleStep == 3 )
		{
			this.pitchTarget = 5;
			this.yawTarget -= turretIdleSpeed*deltaT;
		}
	}

	public virtual void FillOutStatusPanel(UnitUpgradePanel upgradePanel)
	{
		// The default FIRE_RANGE of 64 fills 0.64 of the bar; any range of 100 or more shows full.
		upgradePanel.rangeBar.sliderValue = Mathf.Clamp01( FIRE_RANGE / RANGE_INDICATOR_MAX);

		Character turretCharacter = this.GetComponent<Character>();
		upgradePanel.titleLabel.text = turretCharacter.unitDisplayName;
		upgradePanel.descLabel.text = turretCharacter.unitDisplayDesc;
	}

	/// <summary>
	/// Returns the nearest visible target among those with the highest targeting priority. A higher
	/// priority always replaces the current choice, whatever its distance. At equal priority, the
	/// closer one wins.
	/// </summary>
	protected GameObject getMinDistanceTarget(float range, int targetLayerMask)
	{
		Collider[] colliders = Physics.OverlapSphere (transform.position, range, targetLayerMask);
		float minDist = 0f;
		Collider minTarget = null;
		// OverlapSphere also returns colliders whose bounds reach into the sphere; comparing
		// squared distances to their centers drops those whose center lies outside the range.
		float sqrRange = range*range;
		// Starting at 1 means a collider with priority 0, including one with no Destructable, is
		// never chosen.
		int maxTargetingPriority = 1;

		//find the least ignorable thing in the area
		foreach (Collider col in colliders)
		{
			float sqrDistToCol = (col.transform.position - transform.position).sqrMagnitude;
			if (sqrDistToCol > sqrRange)
			{
				continue;
			}

			int targetingPriority = 0;
			Destructable destructable = col.GetComponent<Destructable>();
			if( destructable != null )
			{
				targetingPriority = destructable.TotalTargetingPriority;
			}
			
			if( targetingPriority < maxTargetingPriority )
			{
				continue;
			}

			// The line-of-sight linecasts run only for a collider that would become the new
			// choice, which keeps the number of casts down. A blocked one is skipped, and the next
			// candidate is checked instead.
			if( minTarget == null || targetingPriority > maxTargetingPriority || sqrDistToCol < minDist ) 
			{
				if( LOSIsBlocked(col.gameObject) == true )
				{
					continue;
				}

				minTarget = col;
				minDist = sqrDistToCol;
				maxTargetingPriority = targetingPriority;
			}
		}
		
		return (minTarget != null) ? minTarget.gameObject : null;
	}

	/// <summary>
	/// Lists every visible raider with an aim point that lies within maxTargetAngularError of the
	/// barrel direction. Targeting priority is not used here, and the list is empty when nothing
	/// qualifies.
	/// </summary>
	protected List<GameObject> getTargetsInBoresight(float range, int targetLayerMask)
	{
		Collider[] colliders = Physics.OverlapSphere (transform.position, range, targetLayerMask);
		List<GameObject> targetsList = new List<GameObject>();
		
		float sqrRange = range*range;
		
		//add each thing within cone of boresight to the list of stuff in boresight
		foreach (Collider col in colliders)
		{
			float sqrDistToCol = (col.transform.position - transform.position).sqrMagnitude;
			if (sqrDistToCol > sqrRange)
			{
				continue;
			}

			if( LOSIsBlocked(col.gameObject) == true )
			{
				continue;
			}

			AIRaider raider = col.GetComponent<AIRaider>();
			if( raider != null && raider.attach_aimPoint != null )
			{
				//use pitchnode rather than base for calcs as it's elevated to offer a clear shot over shorter obstacles
				float yawError = Quaternion.Angle(
					Quaternion.LookRotation(this.pitchNode.forward),
					Quaternion.LookRotation(raider.attach_aimPoint.position - this.pitchNode.position) );
				
				// The cone test uses the angle from the barrel's current facing, so the list
				// depends on where the turret is pointing at that moment.
				if( yawError <= maxTargetAngularError )
				{
					targetsList.Add(col.gameObject);
				}
			}
		}
		
		return targetsList;
	}
	
	/// <summary>
	/// Same priority rules as getMinDistanceTarget, but the farthest candidate wins at equal
	/// priority. maxDist holds a squared distance.
	/// </summary>
	protected GameObject getMaxDistanceTarget(float range, int targetLayerMask)
	{
		Collider[] colliders = Physics.OverlapSphere (transform.position, range, targetLayerMask);
		float maxDist = 0f;
		Collider maxTarget = null;
		float sqrRange = range*range;
		int maxTargetingPriority = 1;
		foreach (Collider col in colliders)
		{
			float sqrDistToCol = (col.transform.position - transform.position).sqrMagnitude;
			if (sqrDistToCol > sqrRange)
			{
				continue;
			}
			int targetingPriority = 0;
			Destructable destructable = col.GetComponent<Destructable>();
			if( destructable != null )
			{
				targetingPriority = destructable.TotalTargetingPriority;
			}
			
			if( targetingPriority < maxTargetingPriority )
			{
				continue;
			}

			if( maxTarget == null || targetingPriority > maxTargetingPriority || sqrDistToCol > maxDist ) 
			{
				if( LOSIsBlocked(col.gameObject) == true )
				{
					continue;
				}

				maxTarget = col;
				maxDist = sqrDistToCol;
				maxTargetingPriority = targetingPriority;
			}
		}
		return (maxTarget != null) ? maxTarget.gameObject : null;
	}
	
	/// <summary>
	/// At equal priority, the candidate with the most Shields wins; maxDist holds a shield value
	/// here.
	/// </summary>
	protected GameObject getMaxShieldTarget(float range, int targetLayerMask)
	{
		Collider[] colliders = Physics.OverlapSphere (transform.position, range, targetLayerMask);
		float maxDist = 0f;
		Collider maxTarget = null;
		float sqrRange = range*range;
		int maxTargetingPriority = 1;
		foreach (Collider col in colliders)
		{
			float sqrDistToCol = (col.transform.position - transform.position).sqrMagnitude;
			if (sqrDistToCol > sqrRange)
			{
				continue;
			}
			int targetingPriority = 0;
			Destructable destructable = col.GetComponent<Destructable>();
			if( destructable != null )
			{
				targetingPriority = destructable.TotalTargetingPriority;
			}
			
			if( targetingPriority < maxTargetingPriority )
			{
				continue;
			}

			// Only a collider with a Destructable can get past the priority filter, so this lookup
			// has a component to read.
			float targetShieldValue = col.GetComponent<Destructable>().Shields;
			if( maxTarget == null || targetingPriority > maxTargetingPriority || targetShieldValue > maxDist ) 
			{
				if( LOSIsBlocked(col.gameObject) == true )
				{
					continue;
				}

				maxTarget = col;
				maxDist = targetShieldValue;
				maxTargetingPriority = targetingPriority;
			}
		}
		return (maxTarget != null) ? maxTarget.gameObject : null;
	}
	

	/// <summary>
	/// At equal priority, the candidate with the fewest Shields wins. The minTarget == null guard
	/// covers the starting value of 0.
	/// </summary>
	protected GameObject getMinShieldTarget(float range, int targetLayerMask)
	{
		Collider[] colliders = Physics.OverlapSphere (transform.position, range, targetLayerMask);
		float minDist = 0f;
		Collider minTarget = null;
		float sqrRange = range*range;
		int maxTargetingPriority = 1;
		foreach (Collider col in colliders)
		{
			float sqrDistToCol = (col.transform.position - transform.position).sqrMagnitude;
			if (sqrDistToCol > sqrRange)
			{
				continue;
			}
			int targetingPriority = 0;
			Destructable destructable = col.GetComponent<Destructable>();
			if( destructable != null )
			{
				targetingPriority = destructable.TotalTargetingPriority;
			}
			
			if( targetingPriority < maxTargetingPriority )
			{
				continue;
			}

			float targetShieldValue = col.GetComponent<Destructable>().Shields;
			if( minTarget == null || targetingPriority > maxTargetingPriority || targetShieldValue < minDist ) 
			{
				if( LOSIsBlocked(col.gameObject) == true )
				{
					continue;
				}

				minTarget = col;
				minDist = targetShieldValue;
				maxTargetingPriority = targetingPriority;
			}
		}
		return (minTarget != null) ? minTarget.gameObject : null;
	}
	
	/// <summary>
	/// At equal priority, the fastest candidate wins. Speed is read from a PathFollower if there is
	/// one, otherwise from a PathFlier.
	/// </summary>
	protected GameObject getMaxSpeedTarget(float range, int targetLayerMask)
	{
		Collider[] colliders = Physics.OverlapSphere (transform.position, range, targetLayerMask);
		float maxDist = 0f;
		Collider maxTarget = null;
		float sqrRange = range*range;
		int maxTargetingPriority = 1;
		foreach (Collider col in colliders)
		{
			float sqrDistToCol = (col.transform.position - transform.position).sqrMagnitude;
			if (sqrDistToCol > sqrRange)
			{
				continue;
			}
			int targetingPriority = 0;
			Destructable destructable = col.GetComponent<Destructable>();
			if( destructable != null )
			{
				targetingPriority = destructable.TotalTargetingPriority;
			}
			
			if( targetingPriority < maxTargetingPriority )
			{
				continue;
			}

			float targetSpeed = 0f;
			if( col.GetComponent<PathFollower>() != null )
			{
				targetSpeed = col.GetComponent<PathFollower>().Speed;
			}
			else
			{
				targetSpeed = col.GetComponent<PathFlier>().Speed;
			}
			
			if( maxTarget == null || targetingPriority > maxTargetingPriority || targetSpeed > maxDist ) 
			{
				if( LOSIsBlocked(col.gameObject) == true )
				{
					continue;
				}

				maxTarget = col;
				maxDist = targetSpeed;
				maxTargetingPriority = targetingPriority;
			}
		}
		return (maxTarget != null) ? maxTarget.gameObject : null;
	}

	private void OnRaiderTargettingActivate(bool isActive)
	{
		if( isActive )
		{
			// Adding the toggle bits with OR, and removing them with AND NOT, leaves every other
			// layer bit of the mask as it was.
			this.targetLayerMask = (int)this.targetLayerMask | (int)this.toggleRaidersMask;
		}
		else
		{
			this.targetLayerMask = (int)this.targetLayerMask &~ (int)this.toggleRaidersMask;
		}
	}

	
	private void OnBugTargettingActivate(bool isActive)
	{
		if( isActive )
		{
			this.targetLayerMask = (int)this.targetLayerMask | (int)this.toggleBugsMask;
		}
		else
		{
			this.targetLayerMask = (int)this.targetLayerMask &~ (int)this.toggleBugsMask;
		}
	}

	/// <summary>
	/// Creates the range indicator only when none exists, so repeated selection does not stack
	/// indicators.
	/// </summary>
	public void OnSelected()
	{
		if (this.rangeIndicator == null)
		{
			Vector3 center = transform.position;
			center.y += 1.5f;
			this.rangeIndicator = RangeIndicator.Create(this);
		}
	}
	
	public void OnDeselected()
	{
		if (this.rangeIndicator != null)
		{
			UnityEngine.Object.Destroy(this.rangeIndicator);
		}
	}
	
	/// <summary>
	/// Passes the upgrade highlight on to the indicator; it does nothing when the turret is not
	/// selected.
	/// </summary>
	public void OnMenuTarget(bool isTarget)
	{
		if (this.rangeIndicator != null)
		{
			this.rangeIndicator.GetComponent<RangeIndicator>().showUpgrade(isTarget);
		}
	}

	/// <summary>
	/// Replaces FIRE_RANGE with the profile's upgraded value for rangeUpgradeKey.
	/// </summary>
	public virtual void ApplyUpgrades()
	{
		FIRE_RANGE = PlayerProfile.Profile.Upgrades.UpgradeThisValue(rangeUpgradeKey,FIRE_RANGE);
	}

	/// <summary>
	/// Works out the same upgraded range from a prefab without creating it, for example for preview
	/// before building.
	/// </summary>
	static public float GetUpgradedRange(GameObject basePrefab)
	{
		BaseTurret baseTurret = basePrefab.GetComponent<BaseTurret>();
		return PlayerProfile.Profile.Upgrades.UpgradeThisValue(baseTurret.rangeUpgradeKey,baseTurret.FIRE_RANGE);
	}

	/// <summary>
	/// Tests for build sites, paths and terrain between the barrel pivot and the target's aim
	/// point, or the target's root transform if it has no aim point.
	/// </summary>
	protected bool LOSIsBlocked(GameObject raiderObj)
	{
		Transform targettingPoint = raiderObj.transform;
		AIRaider raider = raiderObj.GetComponent<AIRaider>();
		if( raider != null && raider.attach_aimPoint != null )
		{
			targettingPoint = raider.attach_aimPoint;
		}

		RaycastHit hit;
		bool linecastResult = Physics.Linecast(pitchNode.position, targettingPoint.position, out hit, Layers.MASK_BUILDSITE | Layers.MASK_PATH | Layers.MASK_TERRAIN);
		// Casts the reverse direction as well, because a one-way linecast can miss a surface it
		// starts inside or one whose faces point away from the start.
		if(linecastResult == false)
		{
			linecastResult = Physics.Linecast(targettingPoint.position, pitchNode.position, out hit, Layers.MASK_BUILDSITE | Layers.MASK_PATH | Layers.MASK_TERRAIN);
		}
		return linecastResult;
	}



	/// <summary>
	/// Does nothing if a laser pod is already attached. Upgrades are applied before AttachMeTo
	/// hands the pod to this turret.
	/// </summary>
	public void AttachLaserPod()
	{
		if( this.hasLaserPod() == false )
		{
			GameObject newObj = GameObject.Instantiate(this.laserPodTemplate) as GameObject;
			newObj.GetComponent<LaserPod>().ApplyUpgrades();
			newObj.GetComponent<LaserPod>().AttachMeTo(this);
		}
	}

	public void AttachMissilePod()
	{
		if( this.hasMissilePod() == false )
		{
			GameObject newObj = GameObject.Instantiate(this.missilePodTemplate) as GameObject;
			newObj.GetComponent<MissilePod>().ApplyUpgrades();
			newObj.GetComponent<MissilePod>().AttachMeTo(this);
		}
	}

	public void AttachRadarPod()
	{
		if( this.hasRadarPod() == false )
		{
			GameObject newObj = GameObject.Instantiate(this.radarPodTemplate) as GameObject;
			newObj.GetComponent<RadarPod>().ApplyUpgrades();
			newObj.GetComponent<RadarPod>().AttachMeTo(this);
		}
	}

	/// <summary>
	/// Pod presence is worked out from the direct children of attach_pod; a turret with no
	/// attach_pod never has pods.
	/// </summary>
	public bool hasLaserPod()
	{
		if( attach_pod != null )
		{
			foreach( Transform child in attach_pod )
			{
				if( child.GetComponent<LaserPod>() != null)
				{
					return true;
				}
			}
		}
		return false;
	}

	public bool hasMissilePod()
	{
		if( attach_pod != null )
		{
			foreach( Transform child in attach_pod )
			{
				if( child.GetComponent<MissilePod>() != null)
				{
					return true;
				}
			}
		}
		return false;
	}

	public bool hasRadarPod()
	{
		if( attach_pod != null )
		{
			foreach( Transform child in attach_pod )
			{
				if( child.GetComponent<RadarPod>() != null)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Only turrets with a pod attach point can take pods.
	/// </summary>
	public bool acceptsPods()
	{
		return (attach_pod != null);
	}

	//called when a pod is created or loaded
	public void notifyPodAttached()
	{
		// Only all three pod types together make a command tower.
		if( hasLaserPod() && hasMissilePod() && hasRadarPod() )
		{
			MakeCommandTower();
		}
	}

	public void setBoresightMode(bool boresightModeEnabled)
	{
		// Manual mode can only turn on for a boresightable turret that a command tower has
		// enabled. Passing true otherwise leaves it off.
		this.manualMode = (this.isBoresightable
		                   && this.boresightEnabled
		                   && boresightModeEnabled);

		//turn on the beacon light
		if( attach_beacon != null && attach_beacon.childCount > 0 )
		{
			// The beacon is the first child that enableBoresighting created; its animation shows
			// whether manual mode is active.
			Transform beacon = attach_beacon.transform.GetChild(0);
			if( beacon != null )
			{
				Animation beaconAnim = beacon.GetComponent<Animation>();
				if( beaconAnim != null )
				{
					if( this.manualMode )
					{
						beaconAnim.Play();
					}
					else
					{
						beaconAnim.Stop();
					}
				}
			}
		}
	}

	/// <summary>
	/// True when the turret is enabled for boresight but still in automatic mode; the Disabled
	/// property below is its manual-mode counterpart.
	/// </summary>
	public bool boresightCanBeEnabled
	{
		get
		{
			return (this.isBoresightable
				&& this.boresightEnabled == true
						&& this.manualMode == false);
		}
	}

	public bool boresightCanBeDisabled
	{
		get
		{
			return (this.isBoresightable
				&& this.boresightEnabled == true
					&& this.manualMode == true);
		}
	}


	//called when a command tower is within range of this turret
	public void enableBoresighting(GameObject commandOwner)
	{
		// Runs only once per turret, because the flag blocks later calls, and only while boresight
		// is switched on in the global GameState.
		if( this.isBoresightable
		   && this.boresightEnabled == false
		   && GameState.Instance.EnableBoresight == true )
		{
			//instantiate light beacon to show going live
			if( attach_beacon != null && attach_beacon.childCount == 0 )
			{
				// The beacon is created only when attach_beacon has no child, so calling again
				// does not add another.
				GameObject newObj = GameObject.Instantiate(this.boresightBeaconTemplate) as GameObject;
				newObj.transform.parent = attach_beacon;
				newObj.transform.localScale = Vector3.one;
				newObj.transform.localRotation = Quaternion.identity;
				newObj.transform.localPosition = Vector3.zero;
			}

			this.boresightEnabled = true;
		}
	}

	public void setBoresightAim(Vector3 worldPosition)
	{
		if( this.manualMode )
		{
			// Raises the chosen point 5 units before computing angles. It uses the same atan2
			// formulas as tracking, and LateUpdate's manual branch then eases toward it.
			worldPosition += new Vector3(0,5,0);
			Vector3 yawTargetLocal = yawNode.parent.InverseTransformPoint(worldPosition);
			float yawTargetLocalRad = Mathf.Atan2(yawTargetLocal.y, yawTargetLocal.z);
			this.yawTarget = yawTargetLocalRad / Mathf.PI * 180f;
			
			Vector3 pitchTargetLocal = pitchNode.parent.InverseTransformPoint(worldPosition);
			float yzLengthMag = Mathf.Sqrt(pitchTargetLocal.z*pitchTargetLocal.z + pitchTargetLocal.y*pitchTargetLocal.y);
			float pitchTargetLocalRad = Mathf.Atan2(-pitchTargetLocal.x, yzLengthMag);
			this.pitchTarget = pitchTargetLocalRad / Mathf.PI * 180f;
		}
	}

	//turn this turret into a command tower and let nearby turrets know
	private void MakeCommandTower()
	{
		// The notification, the command-goal tags and the material swap need a parent. The
		// boresight spread below runs either way.
		if( transform.parent != null )
		{
			GameObject notificationPrefab = HudInterface.Instance.notification3DTemplate;

			ResourceNotification.Create(notificationPrefab,
			                            "+Command",
			                            this.GetComponent<Character>().lookAtPoint.position );
		
			// Command goals are tagged only when the grandparent is tagged buildsite or
			// commandsite, ignoring case.
			if( ( transform.parent.parent.tag.ToLower().CompareTo("buildsite") == 0
			   || transform.parent.parent.tag.ToLower().CompareTo("commandsite") == 0 )
			   && attach_commandGoals != null )
			{
				foreach( Transform commandGoal in attach_commandGoals )
				{
					commandGoal.gameObject.tag = "CommandGoal";
				}
			}
		
			// Turns on the per-frame OnGoalReached notifications in Update.
			this.isCommandTower = true;

			if (this.commandTowerMaterials != null)
			{
				this.GetComponent<Character>().toggles = this.commandTowerMaterials;
			}
		}

		{
			// Every turret within this tower's FIRE_RANGE is enabled, including this one, since
			// its own distance is zero.
			BaseTurret[] turrets = FindObjectsOfType(typeof(BaseTurret)) as BaseTurret[];
			foreach( BaseTurret turret in turrets )
			{
				if( Vector3.Distance(turret.transform.position,this.transform.position) <= this.FIRE_RANGE )
				{
					turret.enableBoresighting(this.gameObject);
				}
			}
		}
	}


	//public so turrets can inform each other
	public void CheckForBoresight(BaseTurret me)
	{
		// Uses this tower's FIRE_RANGE, not the asking turret's, so the tower's reach sets which
		// turrets qualify.
		if( isCommandTower )
		{
			if( Vector3.Distance(me.transform.position,this.transform.position) <= this.FIRE_RANGE )
			{
				me.enableBoresighting(this.gameObject);
			}
		}
	}

	/// <summary>
	/// Asks every turret to check whether it is a command tower in range of this one.
	/// </summary>
	private void CheckForBoresight()
	{
		if( isBoresightable && ! boresightEnabled ) 
		{
			BaseTurret[] turrets = FindObjectsOfType(typeof(BaseTurret)) as BaseTurret[];
			foreach( BaseTurret turret in turrets )
			{
				turret.CheckForBoresight(this);
				
				// Stops at the first tower that enables boresighting, since further checks would
				// change nothing.
				if( boresightEnabled )
				{
					break;
				}
			}
		}
	}
}
