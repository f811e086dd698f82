/*
 * Drives a ground raider unit through an enum state machine: it seeks a list of goal transforms,
 * chases nearby opponents, carries off civilians or collectable resources to an exit, and can be
 * stunned, resurrected or killed. Writing the State property runs onStateChange, which issues
 * PathFollower.Goto requests, picks animations and binds a path-completion callback through the
 * CompletionCallback property. Update counts down timers and calls radarPing twice per second;
 * radarPing scans with physics overlap spheres and changes State. Store, Load and PostLoad save
 * and restore the state, timers and seek list by name, and PostLoad must run after Load to re-bind
 * the completion delegate. AIRaiderAnimEvents forwards resurrection animation events to the owning
 * AIRaider.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Destructable))]
[RequireComponent(typeof(Character))]
[RequireComponent(typeof(PathFollower))]
[RequireComponent(typeof(ObjectSerializer))]
public class AIRaider : MonoBehaviour, IPersistent
{
	public enum AI_STATE
	{
		CHASING,
		SEEKING,
		SEEK_TO_EXIT,
		SEEK_RUNNER,
		SEEK_JAR,
		GOTO_EXIT,
		CAPTURED,
		STUNNED,
		RESURRECTING,
		DEAD,
		IDLE
	}
	
	public enum AnimType
	{
		WALK,
		DEATH,
		RESURRECTING,
		HURT_LEFT,
		HURT_RIGHT
	}
	
	[System.Serializable]
	public class AnimMetaData
	{
		public string AnimationClipName;
		public bool IsLoopedAnimation;
		public bool ApplySpeedScale;
        public float ClipMovementDistance;
	}

	
	/// <summary>
	/// Added to chaseCooldown on each chase request issued by radarPing; CHASE_COOLDOWN_THRESHOLD
	/// is the level above which a non-chasing raider won't start a new chase.
	/// </summary>
	protected const float CHASE_COOLDOWN_TIME = 15f;
	protected const float CHASE_COOLDOWN_THRESHOLD = 20f;
	/// <summary>
	/// Radius of the opponent scan in radarPing; PICKUP_RADIUS is the distance under which a target
	/// is grabbed rather than chased.
	/// </summary>
	public const float RADAR_RADIUS = 45f;
	public const float PICKUP_RADIUS = 8f;
	
	protected PathFollower follower;
	protected Destructable destructable;
	
	public Animation animNode;
	public AnimMetaData[] walkAnimations;
	public AnimMetaData[] hurtLeftAnimations;
	public AnimMetaData[] hurtRightAnimations;
	public AnimMetaData[] deathAnimations;
	public AnimMetaData[] resurrectionAnimations;
	
	/// <summary>
	/// Each attach point holds at most one carried object; an attach point with any child counts as
	/// occupied in pickup and carry checks.
	/// </summary>
	public Transform[] civilianAttachPoints;
	public AudioSource[] deathVocalizations;
	
	[System.NonSerialized]
	public List<Transform> seekLocations = new List<Transform>();
	[System.NonSerialized]
	public float resourceValue;
	public ResourceCollectableDefinition resourceDefinition;
	
	public Transform attach_aimPoint; // 'gore' / shoot point for pilot
	
	public bool isResurrector;
	
	/// <summary>
	/// Counts down in Update; when it goes negative radarPing runs and it resets to 0.5, and
	/// OnChasePathComplete zeroes it to force an early ping.
	/// </summary>
	protected float radarPingTimer;
	protected float chaseCooldown;
	protected AI_STATE state = AI_STATE.SEEKING;
	
	protected enum PathCompletionCallback
	{
		NONE,
		ExitPathComplete,
		ChasePathComplete,
		SeekPathComplete
	}
	protected PathCompletionCallback pathCompletionCallback;
	protected AnimMetaData lastAnimation;

	protected float hurtTime;
	protected bool actHurtEnabled;
	
	protected static float ARRIVED_TOLERANCE = 16f;
	/// <summary>
	/// Storing the enum instead of the delegate lets the callback be saved as a string and re-bound
	/// after load; the follower is fetched lazily because PostLoad can set this before Start has
	/// run.
	/// </summary>
	protected PathCompletionCallback CompletionCallback
	{
		get
		{
			return pathCompletionCallback;
		}
		set
		{
			pathCompletionCallback = value;
			if( follower == null )
				follower = GetComponent<PathFollower>();
			switch(pathCompletionCallback)
			{
			case PathCompletionCallback.NONE:
				follower.SetCompletionCallback(null);
				break;
			case PathCompletionCallback.ExitPathComplete:
				follower.SetCompletionCallback(new PathFollower.PathCompletionCallback(OnExitPathComplete));
				break;
			case PathCompletionCallback.ChasePathComplete:
				follower.SetCompletionCallback(new PathFollower.PathCompletionCallback(OnChasePathComplete));
				break;
			case PathCompletionCallback.SeekPathComplete:
				follower.SetCompletionCallback(new PathFollower.PathCompletionCallback(OnSeekPathComplete));
				break;
			}
		}
	}
	
	/// <summary>
	/// True as soon as any attach point has a child, whether that child is a civilian or a
	/// collectable resource.
	/// </summary>
	public bool IsCarryingHumans
	{
		get
		{
			bool result = false;
			for( int i = 0; i < civilianAttachPoints.Length; i++ )
			{
				if( civilianAttachPoints[i].childCount > 0 )
				{
					result = true;
					break;
				}
			}
			return result;
		}
	}
	
#region -- Save / Load ----------------------------------------------------------------
	
	/// <summary>
	/// Positions are not saved; each seek location is written under its list index as the key, with
	/// its GameObject name as the value, so Load can find it again by name.
	/// </summary>
	public bool Store(NVStore.NGroup toGroup)
	{
		// store our state along with timers we might need to remember
		// positions/states are going to be recalculated later
		toGroup.AddValue("state", state.ToString());
		toGroup.AddValue("radarPingTimer", radarPingTimer);
		NVStore.NGroup seekList = toGroup.AddGroup("seekLocations");
		for ( int i = 0; i < seekLocations.Count; i++ )
		{
			seekList.AddValue(i.ToString(), seekLocations[i].gameObject.name );
		}
		
		toGroup.AddValue("pathCompletionCallback", pathCompletionCallback.ToString() );
		toGroup.AddValue("resourceValue", resourceValue );
		toGroup.AddValue("chaseCooldown", chaseCooldown );
		
		return true;
	}
		
	public bool Load(NVStore.NGroup fromGroup)
	{
		// Each saved name is matched against the enum names; a missing value or an unlisted name
		// such as IDLE leaves state at its current value.
		string loadedState = fromGroup.GetValue("state");
		if( loadedState == null )
		{
			// ignore no value stored
		}
		else if( loadedState.CompareTo("SEEKING") == 0 )
		{
			state = AI_STATE.SEEKING;
		}
		else if( loadedState.CompareTo("CHASING") == 0 )
		{
			state = AI_STATE.CHASING;
		}
		else if( loadedState.CompareTo("GOTO_EXIT") == 0 )
		{
			state = AI_STATE.GOTO_EXIT;
		}
		else if( loadedState.CompareTo("SEEK_TO_EXIT") == 0 )
		{
			state = AI_STATE.SEEK_TO_EXIT;
		}
		else if( loadedState.CompareTo("SEEK_RUNNER") == 0 )
		{
			state = AI_STATE.SEEK_RUNNER;
		}
		else if( loadedState.CompareTo("SEEK_JAR") == 0 )
		{
			state = AI_STATE.SEEK_JAR;
		}
		else if( loadedState.CompareTo("CAPTURED") == 0 )
		{
			state = AI_STATE.CAPTURED;
		}
		else if( loadedState.CompareTo("STUNNED") == 0 )
		{
			state = AI_STATE.STUNNED;
		}
		else if( loadedState.CompareTo("RESURRECTING") == 0 )
		{
			state = AI_STATE.RESURRECTING;
		}
		else if( loadedState.CompareTo("DEAD") == 0 )
		{
			state = AI_STATE.DEAD;
		}
		
		// The completion callback is only written to the field here; PostLoad assigns it through
		// the property to attach the matching delegate to the follower.
		string loadedCompletionState = fromGroup.GetValue("pathCompletionCallback");
		if( loadedCompletionState.CompareTo("NONE") == 0 )
		{
			pathCompletionCallback = PathCompletionCallback.NONE;
		}
		else if( loadedCompletionState.CompareTo("ExitPathComplete") == 0 )
		{
			pathCompletionCallback = PathCompletionCallback.ExitPathComplete;
		}
		else if( loadedCompletionState.CompareTo("ChasePathComplete") == 0 )
		{
			pathCompletionCallback = PathCompletionCallback.ChasePathComplete;
		}
		else if( loadedCompletionState.CompareTo("SeekPathComplete") == 0 )
		{
			pathCompletionCallback = PathCompletionCallback.SeekPathComplete;
		}
		
		// parse seek locations - trust that we are able to reacquire here
		NVStore.NGroup seekList = fromGroup.GetGroup("seekLocations");
		if( seekList != null )
		{
			seekLocations.Clear();
			// The key set is only used for its count; items are read back by index strings 0 to
			// count-1, matching how Store wrote them, and any name GameObject.Find cannot resolve
			// is dropped, which shortens the list.
			HashSet<string> listKeys = seekList.GetValueKeySet();
			for( int i = 0; i < listKeys.Count; i++ )
			{
				string objectInList = seekList.GetValue(i.ToString());
				if( objectInList != null )
				{
					GameObject listItem = GameObject.Find( objectInList );
					if( listItem != null )
						seekLocations.Add( listItem.transform );
				}
			}
		}
		
		radarPingTimer = fromGroup.GetValueFloat("radarPingTimer", 0f);
		resourceValue = fromGroup.GetValueFloat("resourceValue", 0f);
		chaseCooldown = fromGroup.GetValueFloat("chaseCooldown", 0f);
		
		return true;
	}
	
	/// <summary>
	/// Must follow Load: it re-binds the follower's completion delegate from the loaded enum value,
	/// and hands a raider loaded as DEAD back to GameState's kill handling.
	/// </summary>
	public void PostLoad()
	{		
		// reset path completion callbacks
		// dependency - path follower may need to be initialized
		CompletionCallback = pathCompletionCallback;
		
		if( state == AI_STATE.DEAD )
			GameState.Instance.postKillUnit(gameObject);
	}
	
#endregion

#region -- MoNobehaviour --------------------------------------------------------------
	
	private void Start()
	{
		follower = GetComponent<PathFollower>();
		destructable = GetComponent<Destructable>();
		
		// Passing DEAD as the old state makes the oldState-guarded branches of onStateChange run
		// for every starting state except DEAD, so the first animation and path request are issued
		// at spawn.
		onStateChange(state,AI_STATE.DEAD);
		
		PlayerOptions.GraphicsObjectDetailValue objectDetail = GraphicsSettingsApplicator.ObjectDetailValue();
		// Hurt reactions are turned on only at LOW or MEDIUM object detail; actHurt checks this
		// flag.
		actHurtEnabled = objectDetail == PlayerOptions.GraphicsObjectDetailValue.LOW ||
			objectDetail == PlayerOptions.GraphicsObjectDetailValue.MEDIUM;
	}
	
	private void Update()
	{
		// All timers here are in the units returned by Config.ToTimestep, not raw seconds.
		float timestepDelta = Config.ToTimestep( Time.deltaTime );
		
		// cooldown used in case AIRaiders are chasing something but can't reach it
		// the cooldown is used to wait a bit before re-issuing the same chase request, 
		// in case the overwhelming number of units on the field can throw off the timing
		// issuing the same chase request each frame was causing significant amounts of
		// non-deterministic behavior (AIRaider goes straight for player, goes around player,
		// can't reach player, chases civilian instead, etc. etc.)
		if( chaseCooldown > 0f )
		{
			chaseCooldown -= timestepDelta;
			if( chaseCooldown < 0f )
				chaseCooldown = 0f;
		}
		
		// When a hurt reaction runs out, walking resumes; playAnimType ignores WALK while stunned,
		// dead or resurrecting, so this cannot make a downed raider walk.
		if( hurtTime > 0f )
		{
			hurtTime -= timestepDelta;
			if( hurtTime <= 0f )
			{
				hurtTime = 0f;
				playAnimType(AnimType.WALK);
			}
		}
		
		radarPingTimer -= timestepDelta;
		if( radarPingTimer < 0f )
		{
			radarPing();
			radarPingTimer = 0.5f;
			
			// Falling below y = -100 removes the unit through GameState; this is only tested on
			// ping frames.
			if( transform.position.y < -100f )
				GameState.Instance.exitUnit(gameObject);
		}
	}
	
	/// <summary>
	/// Runs every 0.5 timestep units from Update, and again early after a chase path completes.
	/// Runner and jar states handle their own targets by tag; the general states scan for opponents
	/// within RADAR_RADIUS and may start a chase; RESURRECTING polls its clips for completion.
	/// </summary>
	protected virtual void radarPing()
	{
		if( state == AI_STATE.SEEK_RUNNER )
		{
			// just chase runners, 1 after another
			GameObject[] runners = GameObject.FindGameObjectsWithTag("Runner");
			if( runners != null && runners.Length > 0 )
			{
				// Runners are checked in array order: the first one held under an AIPilot
				// grandparent sends this raider back to SEEKING, and the first within
				// PICKUP_RADIUS is picked up; either way the ping ends there.
				foreach( GameObject runner in runners )
				{
					// if this runner has a parent, the runner already belongs to a team - stop chasing
					if( runner.transform.parent != null && runner.transform.parent.parent != null && runner.transform.parent.parent.GetComponent<AIPilot>() != null )
					{
						State = AI_STATE.SEEKING;
						return;
					}
					else if( Vector3.Distance(transform.position, runner.transform.position) < PICKUP_RADIUS )
					{
						AcquireCivilian( runner );
						return;
					}
				}
				// if we didn't house out, chase the runners
				follower.Goto("Runner");
			}
			else
			{
				State = AI_STATE.SEEKING;
			}
		}
		if( state == AI_STATE.SEEK_JAR )
		{
			GameObject[] runners = GameObject.FindGameObjectsWithTag("Jar");
			if( runners != null && runners.Length > 0 )
			{
				foreach( GameObject runner in runners )
				{
					// if this runner has a parent, the runner already belongs to a team - stop chasing
					if( runner.transform.parent != null && runner.transform.parent.parent != null && runner.transform.parent.parent.GetComponent<AIPilot>() != null )
					{
						State = AI_STATE.SEEKING;
						return;
					}
					else if( Vector3.Distance(transform.position, runner.transform.position) < PICKUP_RADIUS )
					{
						AcquireCollectableResource( runner );
						return;
					}
				}
				// if we didn't house out, chase the runners
				follower.Goto("Jar");
			}
			else
			{
				State = AI_STATE.SEEKING;
			}
		}
		else if( state == AI_STATE.SEEKING 
			|| state == AI_STATE.CHASING 
			|| state == AI_STATE.SEEK_TO_EXIT 
			|| state == AI_STATE.SEEK_JAR 
			|| state == AI_STATE.SEEK_RUNNER )
		{
			// search the radar every twice per second
			// doing this every frame is too much overhead and causes wild AI switching
			LayerMask mask = GetComponent<Character>().UnitTeam.teamDefinition.layerMaskOpponentGroundUnits;
			Collider[] cols = Physics.OverlapSphere(transform.position,RADAR_RADIUS,mask.value);
			
			if( cols.Length > 0 )
			{
				// because of allocation issues quietly skirt around passing this around
				Transform[] chaseTransforms = new Transform[cols.Length];
				for( int i = 0; i < cols.Length; i++ )
				{
					// A collider within PICKUP_RADIUS is handed to AcquireCivilian at once; that
					// call only picks it up when it has an AICivilian component and a free attach
					// point.
					if( Vector3.Distance(transform.position, cols[i].transform.position ) < PICKUP_RADIUS )
					{
						AcquireCivilian( cols[i].gameObject );
						return;
					}
					chaseTransforms[i] = cols[i].transform;
					// A target already carried under an AIPilot grandparent ends the ping with no
					// chase, and the resurrector check below is skipped for that ping.
					if( cols[i].transform.parent != null && cols[i].transform.parent.parent != null && cols[i].transform.parent.parent.GetComponent<AIPilot>() != null )
					{
						// abort chases onto civilians
						return;
					}					
				}
				
				// A raider already CHASING always re-issues the chase with the current target set;
				// otherwise it may start only while chaseCooldown is under 20. From 0 the first
				// chase raises it to 15; if it drops back to SEEKING at 14 it can chase again,
				// which makes it 29, and the next fresh chase must wait until it decays below 20.
				if( State == AI_STATE.CHASING || chaseCooldown < CHASE_COOLDOWN_THRESHOLD )
				{
					chaseCooldown += CHASE_COOLDOWN_TIME;
					follower.Goto(chaseTransforms);
					CompletionCallback = PathCompletionCallback.ChasePathComplete;
					if( state != AI_STATE.CHASING )
						State = AI_STATE.CHASING;
				}
			}
			else if( state == AI_STATE.CHASING )
			{
				State = AI_STATE.SEEKING;
			}
			
			// Only check Resurrection range when resurrector, and only check it on the
			// radar ping time to save memory allocations
			if( isResurrector )
			{
				// Any collider on the stunned layer within 22.5 of this raider switches it to
				// RESURRECTING; ResurrectTheStunned later uses the same radius and mask.
				LayerMask resMask = (LayerMask)Layers.MASK_STUNNED;
				cols = Physics.OverlapSphere( transform.position, 22.5f, resMask.value);
				if( cols.Length > 0 )
				{
					State = AI_STATE.RESURRECTING;
					return;
				}
			}
			
		}
		else if( state == AI_STATE.RESURRECTING )
		{
			// Resurrection ends when none of the resurrection clips is still playing;
			// DoneResurrecting checks the state, so a second call from the ResurrectEnd animation
			// event does nothing.
			bool allOver = true;
			for( int i = 0; i < resurrectionAnimations.Length; i++ )
			{
				if( animNode.IsPlaying( resurrectionAnimations[i].AnimationClipName ) )
				{
					allOver = false;
				}
			}
			if( allOver )
			{
				DoneResurrecting();
			}
		}
	}
	
#endregion -- MonoBehaviour
		
	/// <summary>
	/// Forwards a time skip to the path follower; the follower is fetched lazily because this may
	/// be called before Start.
	/// </summary>
	public void advanceTime(float howMuch)
	{
		if( follower == null )
			follower = GetComponent<PathFollower>();
		
		follower.advanceTime(howMuch);
	}
	
	public void normalizeHitpoints(float factor)
	{
		if( destructable == null )
			destructable = GetComponent<Destructable>();
		
		destructable.normalizeHitpoints(factor);
	}
	
	public void overrideResourceValue(ResourceCollectableDefinition definition)
	{
		resourceDefinition = definition;
		resourceValue = definition.VALUE;
	}
	
	public void normalizeSpeed(float factor)
	{
		follower.normalizeSpeed(factor);
	}
	
	/// <summary>
	/// Picks a random clip variant for the requested type and cross-fades to it over 0.5 seconds.
	/// An early return leaves lastAnimation unchanged; WALK and RESURRECTING index their arrays
	/// without an empty check, so those arrays need at least one entry.
	/// </summary>
	public void playAnimType(AnimType type)
	{
		if( animNode == null )
			return;
		
		switch( type )
		{
		case AnimType.DEATH:
			if( deathAnimations == null || deathAnimations.Length == 0 )
				return;
			
			lastAnimation = deathAnimations[ Random.Range(0,deathAnimations.Length) ];
			// onResurrected plays a death clip backward at speed -2, so the chosen clip's time and
			// speed are reset before it is reused forward.
			animNode[lastAnimation.AnimationClipName].normalizedTime = 0f;	// determinism fix
			animNode[lastAnimation.AnimationClipName].speed = 1f;
			break;
		case AnimType.WALK:
			// Stops hurt expiry, state setup or resurrection completion paths from standing a
			// downed raider back up.
			if( state == AI_STATE.STUNNED || state == AI_STATE.DEAD || state == AI_STATE.RESURRECTING )
				return;
			
			lastAnimation = walkAnimations[ Random.Range(0,walkAnimations.Length) ];
			break;
		case AnimType.HURT_LEFT:
			if( hurtLeftAnimations == null || hurtLeftAnimations.Length == 0 )
				return;
			
			lastAnimation = hurtLeftAnimations[ Random.Range(0,hurtLeftAnimations.Length) ];
			break;
		case AnimType.HURT_RIGHT:
			if( hurtRightAnimations == null || hurtRightAnimations.Length == 0 )
				return;
			
			lastAnimation = hurtRightAnimations[ Random.Range(0,hurtRightAnimations.Length) ];
			break;
		case AnimType.RESURRECTING:
			lastAnimation = resurrectionAnimations[ Random.Range(0,resurrectionAnimations.Length) ];
			break;
		}
		
		if( lastAnimation != null && animNode != null )
		{
			animNode.CrossFade( lastAnimation.AnimationClipName, 0.5f );
			// Looped clips get a speed matched to movement and a random start phase, so raiders
			// spawned together do not step in sync.
			if( lastAnimation.IsLoopedAnimation )
			{
				setAnimSpeedFactor();
				animNode[lastAnimation.AnimationClipName].normalizedTime = UnityEngine.Random.value;
			}
		}
	}
	
	/// <summary>
	/// Scales playback so the clip covers ground at the follower's speed: with Speed 4, a clip
	/// length of 1 and ClipMovementDistance 2, the clip plays at speed 2. Non-looped clips and
	/// clips with ApplySpeedScale off keep their current speed.
	/// </summary>
	public void setAnimSpeedFactor()
	{
        if (lastAnimation != null && lastAnimation.IsLoopedAnimation && lastAnimation.ApplySpeedScale)
        {
            animNode[lastAnimation.AnimationClipName].speed = follower.Speed * animNode[lastAnimation.AnimationClipName].length / lastAnimation.ClipMovementDistance;
        }
	}
	
	protected void seek()
	{
		// handle different cases we might get here
		// - null/empty - we didn't initialize this guy correctly, or we've exhausted his target list - GOTO_EXIT
		// - non-empty - send the path operation
		if( seekLocations.Count == 0 )
		{
			State = AI_STATE.SEEK_TO_EXIT;
			return;
		}
		
		// Paths toward all remaining seek locations at once; arrival is handled by
		// OnSeekPathComplete through the bound callback.
		follower.Goto(seekLocations.ToArray());
		CompletionCallback = PathCompletionCallback.SeekPathComplete;
	}
	
	/// <summary>
	/// Reads the state field rather than newState; the two are equal when called from the State
	/// setter. Branches guarded by oldState != newState skip setup when re-entered with the same
	/// state, so OnPathingDirty re-paths SEEKING, SEEK_TO_EXIT, CAPTURED and GOTO_EXIT but leaves
	/// the others alone.
	/// </summary>
	protected void onStateChange(AI_STATE newState, AI_STATE oldState)
	{
		if( follower == null )
			follower = GetComponent<PathFollower>();
		
		if( state == AI_STATE.SEEKING )
		{
			playAnimType(AnimType.WALK);
			
			seek();
		}
		else if( state == AI_STATE.SEEK_TO_EXIT )
		{
			playAnimType(AnimType.WALK);
			
			follower.Goto("Exit");
			CompletionCallback = PathCompletionCallback.ExitPathComplete;
		}
		else if( state == AI_STATE.CHASING )
		{
			// no-op
		}
		else if( state == AI_STATE.CAPTURED )
		{
			playAnimType(AnimType.WALK);
			
			// A null target is passed here, and in the stunned, resurrecting and dead branches,
			// and the completion callback is cleared so no stale handler fires.
			follower.Goto((string)null);
			CompletionCallback = PathCompletionCallback.NONE;
		}
		else if( state == AI_STATE.GOTO_EXIT )
		{
			follower.Goto("Exit");
			CompletionCallback = PathCompletionCallback.ExitPathComplete;
		}
		else if( state == AI_STATE.SEEK_RUNNER )
		{
			// this is transitioned out of once a runner is acquired, so we don't send it every time
			if( oldState != newState )
			{
				playAnimType(AnimType.WALK);
				follower.Goto("Goal");
			}
		}
		else if( state == AI_STATE.SEEK_JAR )
		{
			if( oldState != newState )
			{
				playAnimType(AnimType.WALK);
				follower.Goto("Goal");
			}
		}
		else if( state == AI_STATE.STUNNED )
		{
			if( oldState != newState )
			{
				playAnimType(AnimType.DEATH);
				
				follower.Goto((string)null);
				CompletionCallback = PathCompletionCallback.NONE;
			}
		}
		else if( state == AI_STATE.RESURRECTING )
		{
			if( oldState != newState )
			{
				playAnimType(AnimType.RESURRECTING);
				
				follower.Goto((string)null);
				CompletionCallback = PathCompletionCallback.NONE;
			}
		}
		else if( state == AI_STATE.DEAD )
		{
			if( oldState != newState )
			{
				playAnimType(AnimType.DEATH);
				if( animNode == null )
				{
					// Without an Animation component there is no death clip to show, so an
					// explosion marks the death instead.
					Explosion.create(transform.position, Quaternion.identity);
				}
				
				follower.Goto((string)null);
				CompletionCallback = PathCompletionCallback.NONE;
			}
		}
	}
	
	// Need to have methods that carefully manage the state machine as it could get messy
	// very quickly. Since the AI uses a state machine, this is very important.
	public AI_STATE State
	{
		get
		{
			return state;
		}
		// Every state change goes through onStateChange, which may immediately issue a new path
		// and change the bound callback.
		set
		{
			AI_STATE oldState = state;
			state = value;
			onStateChange(state,oldState);
		}
	}
	
	// sets the state without running setup code.  Used when loading game state.
	public AI_STATE StateNoStateChange
	{
		set
		{
			state = value;
		}
	}
	
	protected void OnChasePathComplete()
	{
		// cut the radar ping timer short so that we can pursue
		radarPingTimer = 0f;
	}
	
	/// <summary>
	/// Arrival counts only within 10 units of a Goal-tagged object (squared distance under 100);
	/// the first match is handed to OnGoalReached.
	/// </summary>
	protected void OnSeekPathComplete()
	{
		GameObject[] goals = GameObject.FindGameObjectsWithTag("Goal");
		foreach (GameObject goal in goals)
		{
			if ( (transform.position - goal.transform.position).sqrMagnitude < 100f )
			{
				OnGoalReached(goal);
				return;
			}
		}
	}
	
	protected void OnExitPathComplete()
	{
		GameObject[] exits = GameObject.FindGameObjectsWithTag("Exit");
		foreach (GameObject exit in exits)
		{
			if ( (transform.position - exit.transform.position).sqrMagnitude < 100f )
			{
				OnExitReached(exit);
				return;
			}
		}
	}
	
	/// <summary>
	/// Re-runs setup for the current state with old and new equal, which re-issues path requests
	/// for the unguarded states after the path data changes.
	/// </summary>
	public void OnPathingDirty()
	{
		onStateChange(state,state);
	}
	
	/// <summary>
	/// Acts only while SEEKING and only for goals still in the list, so a goal reached during
	/// another state or a second time is ignored.
	/// </summary>
	public void OnGoalReached(GameObject whichOne)
	{
		// remove from the seek list, update the seek to point at the next goal
		if( state == AI_STATE.SEEKING && seekLocations.Contains(whichOne.transform) )
		{
			seekLocations.Remove( whichOne.transform );
			seek ();
		}
	}
	
	public void OnExitReached(GameObject whichOne)
	{
		if( state == AI_STATE.GOTO_EXIT || state == AI_STATE.SEEK_TO_EXIT )
		{
			GameState.Instance.exitUnit(gameObject);
		}
	}
	
	/// <summary>
	/// Carried civilians are marked captured for good, and carried resources leave through
	/// GameState along with the raider.
	/// </summary>
	public void onExit()
	{
		if( civilianAttachPoints != null )
		{
			for( int i = 0; i < civilianAttachPoints.Length; i++ )
			{
				foreach( Transform child in civilianAttachPoints[i] )
				{
					AICivilian cc = child.GetComponent<AICivilian>();
					
					if( cc != null )
						cc.OnCapturedForever();
					
					ResourceCollectable collectable = child.GetComponent<ResourceCollectable>();
					if( collectable != null )
					{
						GameState.Instance.exitResource( collectable );
					}
				}			
			}
		}
	}
	
	// called when resurrect animation has completed
	public void DoneResurrecting()
	{
		if( State == AI_STATE.RESURRECTING )
		{
			State = AI_STATE.SEEKING;
			lastAnimation = walkAnimations[ Random.Range(0,walkAnimations.Length) ];
			string anim = lastAnimation.AnimationClipName;
			animNode.CrossFade( anim, 0.5f );
			setAnimSpeedFactor();
		}
	}
	
	// called when resurrect begins - this way the model will be back up before the effect envelops it
	public void ResurrectTheStunned()
	{
		// Resurrects every Destructable on the stunned layer within the same 22.5 radius that
		// radarPing uses to enter RESURRECTING.
		LayerMask resMask = (LayerMask)Layers.MASK_STUNNED;
		Collider[] cols = Physics.OverlapSphere( transform.position, 22.5f, resMask.value);
		if( cols.Length > 0 )
		{
			for( int i = 0; i < cols.Length; i++ )
			{
				Destructable dest = cols[i].GetComponent<Destructable>();
				if( dest != null )
					dest.Resurrect();
			}
		}
	}

	/// <summary>
	/// Freezes movement through speedScale and removes local avoidance; onResurrected restores
	/// both.
	/// </summary>
	public void onStunned()
	{
		State = AI_STATE.STUNNED;
		
		PathFollower follower = GetComponent<PathFollower>();
		follower.speedScale = 0f;
		
		LocalAvoidance avoid = GetComponent<LocalAvoidance>();
		if( avoid != null )
		{
			Destroy( avoid );
		}
		
		DropCivilians();

		if (deathVocalizations != null && deathVocalizations.Length > 0)
			deathVocalizations[UnityEngine.Random.Range(0, deathVocalizations.Length)].Play();
	}
	
	/// <summary>
	/// Returns to SEEKING at half speed scale and re-adds avoidance and the character controller.
	/// The death clip plays backward from its end at double speed while walking cross-fades in over
	/// half its length: a 2-second clip reverses in 1 second, matching the 1-second fade.
	/// </summary>
	public void onResurrected()
	{
		State = AI_STATE.SEEKING;
		PathFollower follower = GetComponent<PathFollower>();
		follower.speedScale = 0.5f;
		LocalAvoidance avoid = GetComponent<LocalAvoidance>();
		if( avoid == null )
		{
			avoid = gameObject.AddComponent<LocalAvoidance>();
			avoid.delta = 1f;
			avoid.responability = 0.5f;
			avoid.radius = 2f;
		}
		CharacterController cc = GetComponent<CharacterController>();
		cc.enabled = true;
		
		if( deathAnimations != null && deathAnimations.Length > 0 )
		{
			string anim = deathAnimations[ Random.Range(0,deathAnimations.Length) ].AnimationClipName;
			animNode.Play( anim, PlayMode.StopAll );
			animNode[ anim ].normalizedTime = 1f;
			animNode[ anim ].speed = -2f;
			lastAnimation = walkAnimations[ Random.Range(0,walkAnimations.Length) ];
			string anim2 = lastAnimation.AnimationClipName;
			animNode.CrossFade( anim2, animNode[anim].length * 0.5f );
			setAnimSpeedFactor();
		}
	}

	/// <summary>
	/// Unlike stunning, this zeroes the follower's base speed and destroys the avoidance,
	/// controller and aim point, so the unit cannot be brought back through onResurrected.
	/// </summary>
	public void onKilled()
	{
		State = AI_STATE.DEAD;

		PathFollower follower = GetComponent<PathFollower>();
		follower.speed = 0f;
		
		LocalAvoidance avoid = GetComponent<LocalAvoidance>();
		if( avoid != null )
		{
			Destroy( avoid );
		}
		CharacterController cc = GetComponent<CharacterController>();
		if( cc != null )
		{
			Destroy( cc );
		}
		
		if( attach_aimPoint != null )
		{
			Destroy(attach_aimPoint.gameObject);
			attach_aimPoint = null;
		}
		
		DropCivilians();

		if (deathVocalizations != null && deathVocalizations.Length > 0)
			deathVocalizations[UnityEngine.Random.Range(0, deathVocalizations.Length)].Play();
	}
	
	/// <summary>
	/// Spawns the carried resource value as a pickup where the raider fell, but only when a
	/// definition is set and the value is positive.
	/// </summary>
	public void onKilledFinish()
	{
		if( resourceDefinition != null && resourceValue > 0f )
		{
			GameState.Instance.ReportResourceSpawnRequest( resourceValue, resourceDefinition, transform.position, transform.rotation );
		}
	}
	
	/// <summary>
	/// Uses the first free attach point; if the object has no AICivilian component nothing is
	/// picked up. A pickup switches to GOTO_EXIT, bumps priority and shows the civilian's display
	/// name on this raider.
	/// </summary>
	public void AcquireCivilian( GameObject civilianDude )
	{
		if( civilianAttachPoints == null )
			return;
		
		for( int i = 0; i < civilianAttachPoints.Length; i++ )
		{
			if( civilianAttachPoints[i].childCount == 0 )
			{
				AICivilian aiCiv = civilianDude.GetComponent<AICivilian>();
				if( aiCiv != null )
				{
					aiCiv.PickUp( gameObject, civilianAttachPoints[i] );
					State = AI_STATE.GOTO_EXIT;
					
					GetComponent<Destructable>().AddPriorityBump();
					GetComponent<Character>().unitDisplayName = civilianDude.GetComponent<Character>().unitDisplayName;
					
					return;
				}
			}
		}
	}
	
	/// <summary>
	/// Every carried child receives SetFree; the priority bump and borrowed display name are then
	/// cleared even if nothing was carried.
	/// </summary>
	public void DropCivilians()
	{
		if( civilianAttachPoints == null )
			return;
		
		for( int i = 0; i < civilianAttachPoints.Length; i++ )
		{
			foreach( Transform child in civilianAttachPoints[i] )
			{
				child.SendMessage("SetFree");
			}
		}
		
		GetComponent<Destructable>().RemovePriorityBump();
		GetComponent<Character>().unitDisplayName = null;
	}
	
	/// <summary>
	/// A negative dot product with the raider's right vector puts the attacker on its left. A new
	/// hurt clip starts only when no hurt reaction is running, but every hit resets hurtTime, so
	/// repeated hits extend the current reaction.
	/// </summary>
	public void actHurt( Vector3 hurter, float seconds )
	{
		if( actHurtEnabled ) // only do this if object detail is appropriate
		{
			Vector3 dir = hurter - transform.position;
			
			bool left = Vector3.Dot(transform.right,dir) < 0f;
			
			if( hurtTime <= 0f )
			{
				if( left && hurtLeftAnimations != null && hurtLeftAnimations.Length > 0 )
				{
					playAnimType(AnimType.HURT_LEFT);
				}
				else if (!left && hurtRightAnimations != null && hurtRightAnimations.Length > 0 )
				{
					playAnimType(AnimType.HURT_RIGHT);
				}
			}
			
			hurtTime = seconds;
		}
	}

	/// <summary>
	/// Refuses an object whose grandparent is already an AIRaider or AIPilot, so a carried resource
	/// is never taken twice; otherwise it behaves like AcquireCivilian for ResourceCollectable
	/// objects and queues one random HUD line.
	/// </summary>
	public void AcquireCollectableResource( GameObject collectableResource )
	{
		if( civilianAttachPoints == null )
			return;
		
		// block this from happening for VERY NICE BUGS
		if( collectableResource.transform.parent != null && collectableResource.transform.parent.parent != null && (collectableResource.transform.parent.parent.GetComponent<AIRaider>() != null || collectableResource.transform.parent.parent.GetComponent<AIPilot>() != null) )
		{
			return;
		}

        string[] messages = {
                                "Leader Bieber: Hep me! Hep me!  I have no hands to defend myself!",
                                "Leader Bieber: Huh?  What's going on out there??",
                                "Leader Bieber: I'm right here you raider bastards!  Get me if you dare!",
                                "Leader Bieber: Delta!  Call in the deltas!!  Or even the alphas!  No wait, not the alphas.",
                                "Leader Bieber: Sleepy.  I see angels!  Is this heaven?  Are.. we.... zzzzzz",
                                "Leader Bieber: Wheeeeeeee!!!!!  Wheeeeeeeee!!!!",
                                "Leader Bieber: Put me down.  Right now!  You hear me out there??",
                                "Leader Bieber: If I only had a body...",
                                "Leader Bieber: No one lives forever...  Even with a jar...",
                                "Leader Bieber: Put me down you vile beast!"
                            };

		for( int i = 0; i < civilianAttachPoints.Length; i++ )
		{
			if( civilianAttachPoints[i].childCount == 0 )
			{
				ResourceCollectable collectable = collectableResource.GetComponent<ResourceCollectable>();
				if( collectable != null )
				{
					collectable.PickUp( gameObject, civilianAttachPoints[i] );
					State = AI_STATE.GOTO_EXIT;
					
					GetComponent<Destructable>().AddPriorityBump();
                    
                    HudInterface.Instance.showMessageQueued(messages[ Random.Range(0, messages.Length) ], HudInterface.MessageDialogColor, 4, 6.0f);
					
					return;
				}
			}
		}
	}
}

/// <summary>
/// Animation events on the resurrection clips call these methods by name and forward them to the
/// owning raider: ResurrectBegin revives nearby stunned units and ResurrectEnd ends the
/// resurrecting state.
/// </summary>
public class AIRaiderAnimEvents : MonoBehaviour
{
	public AIRaider owner;
	
	public void ResurrectBegin()
	{
		owner.ResurrectTheStunned();
	}
	
	public void ResurrectEnd()
	{
		owner.DoneResurrecting();
	}
}
