/*
 * Runs one civilian unit as a state machine that picks a path target, an animation and a
 * path-completion handler for the attached PathFollower. Setting State calls onStateChange, which
 * sets up movement and registers one of the On…PathComplete handlers. When the follower finishes,
 * that handler picks the next state, so control cycles between Update polling, state entry and
 * path completion. Update also scans nearby colliders to grab resources or bugs, and on a radar
 * timer it checks for threats and starts fleeing. HUD, game-state and game-won events send orders
 * in, and Store, Load and then PostLoad save and rebuild the state, the handler choice and the
 * captor link.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

[RequireComponent(typeof(ObjectSerializer))]
[RequireComponent(typeof(Character))]
[RequireComponent(typeof(PathFollower))]
public class AICivilian : MonoBehaviour, IPersistent
{
    /// <summary>
    /// Radius of the OverlapSphere scans in Update that grab resources and bugs within reach. It is
    /// static and not readonly, so changing it affects every civilian.
    /// </summary>
    static float PICKUP_RADIUS = 4;
    
    /// <summary>
    /// Per-clip settings read by playAnimType and by the fidget and celebration code, which pick
    /// clips by their AnimationClipName.
    /// </summary>
    [System.Serializable]
    public class AnimMetaData
    {
        public string AnimationClipName;
        public bool IsLoopedAnimation;
        public bool ApplySpeedScale;
        public float ClipMovementDistance; //This is needed when ApplySpeedScale == true so we can scale the speed of the animation correctly.
    }
	
	/// <summary>
	/// Written into follower.speedScale on state entry. Update compares follower.speedScale against
	/// walkSpeedScale to choose RUN_TO_GOAL or GOTO_GOAL after a pickup.
	/// </summary>
	public float walkSpeedScale = 1.0F;
	public float runSpeedScale = 2.0F;
	
	/// <summary>
	/// Clips are picked with Random.Range(0, Length), so each array that a reachable state uses
	/// must hold at least one entry.
	/// </summary>
	public AnimMetaData[] idleAnimations;
    public AnimMetaData[] walkAnimations;
	public AnimMetaData[] runAnimations;
	public AnimMetaData[] capturedAnimations;
	public AnimMetaData[] carryAnimations;
	public AnimMetaData[] idleCarryAnimations;
	public AnimMetaData[] runCarryAnimations;
	public AnimMetaData[] fightAnimations;
	/// <summary>
	/// Update reads index 2 directly, and CelebrateGameOver picks from index 1 upward, so this
	/// array needs at least three entries.
	/// </summary>
	public AnimMetaData[] celebrationAnimations;
	public AnimMetaData[] fidgetAnimations;
	
	public Transform resourceAttachPoint;
	public Transform attachNameTag;
    /// <summary>
    /// Radius of the threat scan against fleeFromMask. The scan runs only on radar ticks and only
    /// outside DEFEND_ITEM mode.
    /// </summary>
    public float RADAR_RADIUS = 25.0f;
    public LayerMask fleeFromMask;
    /// <summary>
    /// Set by Hire or rebuilt by Load. Its firstName fills every HUD message and display name, and
    /// its factors scale speed, resistance and carry payouts.
    /// </summary>
    [NonSerialized]
    public HumanIdentity identity;
	public GameObject badgeTemplate;
	
	public GameObject goalActionIconTemplate;
	public GameObject exitActionIconTemplate;
	public GameObject resourceActionIconTemplate;
	public Transform attachActionIcon;
	
	/// <summary>
	/// Each entry's message is passed to String.Format with identity.firstName as the {0} argument.
	/// </summary>
	public HudMessage[] orderAcknowlegements = null;
	public HudMessage[] capturedMessages = null;
	public HudMessage[] caughtABugMessages = null;
	public HudMessage[] killedARaiderMessages = null;
	public HudMessage[] talliedABugMessages = null;
    
    /// <summary>
    /// False while captured or while waiting for the game to start. Every other state counts as
    /// able to take orders.
    /// </summary>
    public bool IsAvailable
    {
        get { return state != AI_STATE.CAPTURED && state != AI_STATE.WAIT_FOR_GAME_START; }
    }

    PathFollower follower;
    public enum AI_STATE
    {
        WAIT_FOR_GAME_START,
        IDLE,
        HIDING,
        GOTO_GOAL,
        RUN_TO_GOAL,
        FLEE_TO_GOAL,
        FIND_RESOURCE,
        GOTO_RESOURCE,
        GOTO_LOCATION,
        FLEEING,
        FIGHTING,
        CAPTURED,
        GOTO_EXIT
    }
    AI_STATE state;
    /// <summary>
    /// Writes the field without running onStateChange, so the path, animation and completion
    /// handler stay as they were.
    /// </summary>
    public AI_STATE StateNoStateChange
    {
        set { state = value; }
    }
    /// <summary>
    /// The setter runs the entry logic even when the new value equals the old one.
    /// OnGoalPathComplete relies on this to re-path, and the FIND_RESOURCE tick relies on it to
    /// poll the coordinator again.
    /// </summary>
    public AI_STATE State
    {
        get { return state; }
        set
        {
            AI_STATE lastState = state;
            state = value;
            onStateChange(lastState);
        }
    }
    
    /// <summary>
    /// Anything parented under resourceAttachPoint counts, including a carried bug or the jar.
    /// </summary>
    public bool IsCarrying
    {
        get { return resourceAttachPoint.childCount > 0; }
    }
    
    /// <summary>
    /// Name of the captor's GameObject. It is saved so PostLoad can find the captor by name and
    /// reattach this civilian.
    /// </summary>
    string ownerName;
    /// <summary>
    /// Countdown in Config.ToTimestep units. While it is above zero, Update stops after the pickup
    /// scan. Handlers set it to 0 to force a full check on the next Update.
    /// </summary>
    float radarPingTimer;
    /// <summary>
    /// Names which handler the follower calls on arrival. Because it is an enum, it can be stored
    /// as a string and bound to a delegate again after loading.
    /// </summary>
    protected enum PathCompletionCallback
    {
        NONE,
        ResourcePathComplete,
        GoalPathComplete,
        FleePathComplete,
        GotoPositionPathComplete,
        ExitPathComplete,
    }
    protected PathCompletionCallback pathCompletionCallback;
    /// <summary>
    /// Setting this replaces the follower's callback to match the enum. It may run before Start has
    /// cached follower, for example from PostLoad, so the component is fetched here if needed.
    /// </summary>
    protected PathCompletionCallback CompletionCallback
    {
        get { return pathCompletionCallback; }
        set
        {
            pathCompletionCallback = value;
           	if(follower == null)
           	{
				follower = GetComponent<PathFollower>();
            }
            switch (pathCompletionCallback)
            {
                case PathCompletionCallback.NONE: follower.SetCompletionCallback(null); break;
                case PathCompletionCallback.ResourcePathComplete: follower.SetCompletionCallback(new PathFollower.PathCompletionCallback(OnResourcePathComplete)); break;
                case PathCompletionCallback.GoalPathComplete: follower.SetCompletionCallback(new PathFollower.PathCompletionCallback(OnGoalPathComplete)); break;
                case PathCompletionCallback.FleePathComplete: follower.SetCompletionCallback(new PathFollower.PathCompletionCallback(OnFleePathComplete)); break;
                case PathCompletionCallback.GotoPositionPathComplete: follower.SetCompletionCallback(new PathFollower.PathCompletionCallback(OnGotoPositionPathComplete)); break;
                case PathCompletionCallback.ExitPathComplete: follower.SetCompletionCallback(new PathFollower.PathCompletionCallback(OnExitPathComplete)); break;
            }
        }
    }
    /// <summary>
    /// Name of the resource this civilian has claimed from the coordinator, or null if none.
    /// Update's pickup scan compares names case-insensitively. A null value lets the scan take any
    /// resource in range.
    /// </summary>
    string resourceTarget;
    /// <summary>
    /// Name of the first threat seen. It is looked up with GameObject.Find when FLEEING is entered,
    /// so a renamed or destroyed threat sends the civilian to a goal instead.
    /// </summary>
    string fleeFrom;
    /// <summary>
    /// Destination for GOTO_LOCATION. OnGoalReached also accepts a goal when it lies within 16
    /// units of this point.
    /// </summary>
    Vector3 gotoLocationPoint;
    /// <summary>
    /// True only while heading for an exit. SetFree uses it to resume exiting rather than fleeing
    /// to a goal after release.
    /// </summary>
    bool isExiting;
	
	/// <summary>
	/// Last clip type started by playAnimType. It prevents a looped clip of the same type from
	/// restarting.
	/// </summary>
	AnimType lastAnim;

    /// <summary>
    /// Subscribes to wave, HUD selection and game-won events. OnDisable removes the same handlers,
    /// so a disabled civilian stops reacting to them.
    /// </summary>
    void OnEnable()
    {
        GameState gameState = GameState.Instance;
        if (gameState != null)
        {
            gameState.WaveEnded += OnWaveChange;
        }

        HudInterface hud = HudInterface.Instance;
        if (hud != null)
        {
            hud.GoalSelectedEvent += OnGoalSelected;
            hud.ExitSelectedEvent += OnExitSelected;
            hud.ResourceSelectedEvent += OnResourceSelected;
        }
		
		GameType.Instance.GameIsWon += CelebrateGameOver;
    }

    void OnDisable()
    {
        GameState gameState = GameState.Instance;
        if (gameState != null)
        {
            gameState.WaveEnded -= OnWaveChange;
        }

        HudInterface hud = HudInterface.InstanceOrNull;
        if (hud != null)
        {
            hud.GoalSelectedEvent -= OnGoalSelected;
            hud.ExitSelectedEvent -= OnExitSelected;
            hud.ResourceSelectedEvent -= OnResourceSelected;
        }

        GameType gt = GameType.InstanceOrNull;
        if (gt != null)
        {
            gt.GameIsWon -= CelebrateGameOver;
        }
    }

    /// <summary>
    /// The state and the handler choice are written as enum names that Load matches by string. The
    /// owner is written only while captured, and isExiting only when true, because Load reads a
    /// missing value as 0.
    /// </summary>
    public bool Store(NVStore.NGroup toGroup)
    {
        toGroup.AddValue("state", state.ToString());
        if (ownerName != null)
        {
            toGroup.AddValue("owner", ownerName);
        }
        toGroup.AddValue("radarPingTimer", radarPingTimer);
        toGroup.AddValue("pathCompletionCallback", pathCompletionCallback.ToString());
        toGroup.AddValue("resourceTarget", resourceTarget);
        if (isExiting)
        {
            toGroup.AddValue("isExiting", isExiting ? 1 : 0);
        }
        toGroup.AddValue("fleeFrom", fleeFrom);
        NVStore.NGroup group = toGroup.AddGroup("gotoLocationPoint");
        group.AddValue("x", gotoLocationPoint.x);
        group.AddValue("y", gotoLocationPoint.y);
        group.AddValue("z", gotoLocationPoint.z);

        if(identity != null)
        {
            NVStore.NGroup identityGroup = toGroup.AddGroup("identity");
            identity.Store(identityGroup);
        }
        return true;
    }

    public bool Load(NVStore.NGroup fromGroup)
    {
        // Matches the stored name against each state by string. A null or unknown value leaves
        // state as it was.
        string val = fromGroup.GetValue("state");
        if (val == null)
        {            
        }
        else if (val.CompareTo("GOTO_GOAL") == 0)
        {
            state = AI_STATE.GOTO_GOAL;
        }
        else if (val.CompareTo("RUN_TO_GOAL") == 0)
        {
            state = AI_STATE.RUN_TO_GOAL;
        }
        else if (val.CompareTo("FIND_RESOURCE") == 0)
        {
            state = AI_STATE.FIND_RESOURCE;
        }
        else if (val.CompareTo("GOTO_RESOURCE") == 0)
        {
            state = AI_STATE.GOTO_RESOURCE;
        }
        else if (val.CompareTo("FLEE_TO_GOAL") == 0)
        {
            state = AI_STATE.FLEE_TO_GOAL;
        }
        else if (val.CompareTo("IDLE") == 0)
        {
            state = AI_STATE.IDLE;
        }
        else if (val.CompareTo("HIDING") == 0)
        {
            state = AI_STATE.HIDING;
        }
        else if (val.CompareTo("CAPTURED") == 0)
        {
            state = AI_STATE.CAPTURED;
        }
        else if (val.CompareTo("GOTO_EXIT") == 0)
        {
            state = AI_STATE.GOTO_EXIT;
        }
        else if (val.CompareTo("FLEEING") == 0)
        {
            state = AI_STATE.FLEEING;
        }
        else if (val.CompareTo("FIGHTING") == 0)
        {
            state = AI_STATE.FIGHTING;
        }
        else if (val.CompareTo("GOTO_LOCATION") == 0)
        {
            state = AI_STATE.GOTO_LOCATION;
        }
        else if (val.CompareTo("WAIT_FOR_GAME_START") == 0)
        {
            state = AI_STATE.WAIT_FOR_GAME_START;
        }
        else
        {
        }
        // Only the field is set here. The follower's delegate is bound later, when PostLoad
        // assigns CompletionCallback.
        string val2 = fromGroup.GetValue("pathCompletionCallback");
        if (val2.CompareTo("NONE") == 0)
        {
            pathCompletionCallback = PathCompletionCallback.NONE;
        }
        else if (val2.CompareTo("ResourcePathComplete") == 0)
        {
            pathCompletionCallback = PathCompletionCallback.ResourcePathComplete;
        }
        else if (val2.CompareTo("GoalPathComplete") == 0)
        {
            pathCompletionCallback = PathCompletionCallback.GoalPathComplete;
        }
        else if (val2.CompareTo("FleePathComplete") == 0)
        {
            pathCompletionCallback = PathCompletionCallback.FleePathComplete;
        }
        else if (val2.CompareTo("GotoPositionPathComplete") == 0)
        {
            pathCompletionCallback = PathCompletionCallback.GotoPositionPathComplete;
        }
        else if (val2.CompareTo("ExitPathComplete") == 0)
        {
            pathCompletionCallback = PathCompletionCallback.ExitPathComplete;
        }
        else
        {
        }
        ownerName = fromGroup.GetValue("owner");
        radarPingTimer = fromGroup.GetValueFloat("radarPingTimer", 0.0F);
        resourceTarget = fromGroup.GetValue("resourceTarget");
        // A missing key gives 0, which matches Store leaving the key out when the flag is false.
        isExiting = fromGroup.GetValueInt("isExiting", 0) > 0 ? true : false;
        fleeFrom = fromGroup.GetValue("fleeFrom");
        // A missing group keeps the current point.
        NVStore.NGroup group = fromGroup.GetGroup("gotoLocationPoint");
        if (group != null)
        {
            gotoLocationPoint = new Vector3(group.GetValueFloat("x", 0.0F), group.GetValueFloat("y", 0.0F), group.GetValueFloat("z", 0.0F));
        }
        // A fresh identity is built only when the save has one, so an identity from Hire survives
        // a load that lacks it.
        NVStore.NGroup identityGroup = fromGroup.GetGroup("identity");
        if(identityGroup != null)
        {
            identity = new HumanIdentity();
            identity.Load(identityGroup);
        }
        return true;
    }

    /// <summary>
    /// Must run after Load. It binds the saved handler to the follower, lets a saved captor claim
    /// this civilian again through AIRaider.AcquireCivilian, and sets the display name, which needs
    /// identity to be set.
    /// </summary>
    public void PostLoad()
    {
        CompletionCallback = pathCompletionCallback;
        if (ownerName != null)
        {
            GameObject raiderGo = GameObject.Find(ownerName);
            if (raiderGo != null)
            {
                AIRaider raider = raiderGo.GetComponent<AIRaider>();
                if (raider != null)
                {
                    raider.AcquireCivilian(gameObject);
                }
            }
        }

        Character c = GetComponent<Character>();
        if (c != null)
        {
            c.unitDisplayName = identity.firstName;
        }
    }
	
	// Use this for initialization
	void Start ()
	{
		// Runs entry logic for whatever state is already set. Hire sets WAIT_FOR_GAME_START, which
		// matches no entry branch, so only the defaults apply. The int overload of Random.Range
		// excludes the maximum, so the first fidget comes after 3 to 29 units.
		follower = GetComponent<PathFollower>();
        onStateChange(AI_STATE.IDLE);
        timeTillNextFidget = UnityEngine.Random.Range(3, 30);
	}
	
    void Update()
    {
        // Every timer in this method counts in the unit that Config.ToTimestep returns.
        float unityFrameTime = Config.ToTimestep(Time.deltaTime);
        if (state == AI_STATE.CAPTURED)
        {
			return;
        }
		
		// Idle-like states count down to a fidget. Range(0, 10) != 0 holds 9 times in 10, which
		// plays a random fidget; otherwise celebration clip 2 plays.
		if(state == AI_STATE.IDLE || state == AI_STATE.FIND_RESOURCE || state == AI_STATE.WAIT_FOR_GAME_START)
		{
			timeTillNextFidget -= unityFrameTime;
			if(timeTillNextFidget < 0)
			{
				if(UnityEngine.Random.Range(0, 10) != 0)
				{
					animNode.CrossFade(fidgetAnimations[UnityEngine.Random.Range(0, fidgetAnimations.Length)].AnimationClipName, 0.2F);
				}
				else
				{
					animNode.CrossFade(celebrationAnimations[2].AnimationClipName, 0.2F);
				}
				
				// QueueMode.CompleteOthers queues an idle clip to start once the fidget finishes,
				// so the civilian returns to idling. The next fidget is set 12 to 59 units away.
				animNode.CrossFadeQueued(idleAnimations[UnityEngine.Random.Range(0, idleAnimations.Length)].AnimationClipName, 0.2F, QueueMode.CompleteOthers);
				timeTillNextFidget = UnityEngine.Random.Range(12, 60);
			}
		}
		
        // A waiting civilian only fidgets and does nothing else until the game starts.
        if (state == AI_STATE.WAIT_FOR_GAME_START)
        {
            return;
        }

        // Fleeing ends when the follower has nowhere left to move, and the civilian then hides.
        if (state == AI_STATE.FLEEING && !follower.willMove())
        {
            State = AI_STATE.HIDING;
            return;
        }
        // Pickup scan. The mask includes bugs, and this runs every Update in these states, not
        // only on radar ticks.
        if (state == AI_STATE.GOTO_RESOURCE ||
            state == AI_STATE.FLEE_TO_GOAL ||
            state == AI_STATE.IDLE ||
            state == AI_STATE.FIGHTING ||
            state == AI_STATE.FIND_RESOURCE)
        {
            Collider[] resources = Physics.OverlapSphere(transform.position, PICKUP_RADIUS, Layers.MASK_RESOURCE | Layers.MASK_BUG);
            for (int n = 0; n < resources.Length; ++n)
            {
                if (resources[n].GetComponent<ResourceCollectable>() != null)
                {
                    //grab the resource we were told to
                    if (resourceTarget == null || resourceTarget.ToLower().CompareTo(resources[n].gameObject.name.ToLower()) == 0)
                    {
                        AcquireCollectableResource(resources[n].gameObject);
						
						// The jar is picked up, but the state stays the same. Any other resource
						// starts a trip to a goal. For example, if GOTO_RESOURCE had set
						// speedScale to walkSpeedScale 1, then 1 > 1 is false and GOTO_GOAL is
						// chosen. If FLEE_TO_GOAL had set it to 2, RUN_TO_GOAL is chosen.
						if(resources[n].GetComponent<ResourceCollectable>().collectableType != ResourceCollectable.COLLECTABLE_TYPE.THE_JAR)
						{
	                        State = follower.speedScale > walkSpeedScale ? AI_STATE.RUN_TO_GOAL : AI_STATE.GOTO_GOAL;
						}
						
                        return;
                    }
                }
                else if (resources[n].GetComponent<AIBug>())
                {
                    AcquireBug(resources[n].gameObject);
                    State = AI_STATE.GOTO_GOAL;
					HudMessage mess = caughtABugMessages[UnityEngine.Random.Range(0, caughtABugMessages.Length)];
					string messString = String.Format(mess.message, identity.firstName);
					HudInterface.Instance.showMessageQueued(messString, HudInterface.MessageDialogColor, 0, 4.0f);
                }
            }
        }
        // Everything below runs only when the radar timer runs out, and the timer then restarts at
        // 0.5.
        radarPingTimer -= unityFrameTime;
        if (radarPingTimer > 0.0f)
        {
            return;
        }
        radarPingTimer = 0.5f;
        // A fighting civilian waits until no fight clip is playing. It then tries to grab a
        // resource (bugs are excluded from this mask) and otherwise falls back to FIND_RESOURCE.
        if (state == AI_STATE.FIGHTING)
        {
            bool animationPlaying = false;
            foreach (AnimMetaData anim in fightAnimations)
            {
                if (animNode.IsPlaying(anim.AnimationClipName))
                {
                    animationPlaying = true;
                    break;
                }
            }
            // If we're still playing an animation - do nothing
            if (!animationPlaying)
            {
                Collider[] resources = Physics.OverlapSphere(transform.position, PICKUP_RADIUS, Layers.MASK_RESOURCE);
                for (int n = 0; n < resources.Length; ++n)
                {
                    if (resources[n].GetComponent<ResourceCollectable>() != null)
                    {
                        //grab the resource we were told to
                        if (resourceTarget == null || resourceTarget.ToLower().CompareTo(resources[n].gameObject.name.ToLower()) == 0)
                        {
                            AcquireCollectableResource(resources[n].gameObject);
							
							if(resources[n].GetComponent<ResourceCollectable>().collectableType != ResourceCollectable.COLLECTABLE_TYPE.THE_JAR)
							{
		                        State = follower.speedScale > walkSpeedScale ? AI_STATE.RUN_TO_GOAL : AI_STATE.GOTO_GOAL;
							}
							
                            return;
                        }
                    }
                }
                //didn't find any
                state = AI_STATE.FIND_RESOURCE;
            }
        }
        // Falling below y = -100 is handled the same way as being carried away.
        if (transform.position.y < -100.0f)
        {
            GameState.Instance.exitCivilianCarriedAway(gameObject);
        }
        // A goal trip with no movement left ends in IDLE.
        if (state == AI_STATE.GOTO_GOAL && !follower.willMove())
        {
            State = AI_STATE.IDLE;
            return;
        }
        // Setting FIND_RESOURCE again on each radar tick re-runs its entry logic, so the
        // coordinator is polled for new resources.
        if (state == AI_STATE.FIND_RESOURCE)
        {
            State = AI_STATE.FIND_RESOURCE;
            return;
        }
        // The threat scan is skipped entirely in DEFEND_ITEM mode.
        if (GameType.Instance.Mode != GameType.MODE.DEFEND_ITEM)
        {
            Collider[] raiders = Physics.OverlapSphere(transform.position, RADAR_RADIUS, fleeFromMask);
            if (raiders.Length > 0)
            {
                // The flee target is chosen only when flight begins, so later scans do not change
                // whom the civilian runs from.
                if (state != AI_STATE.FLEEING)
                {
                    fleeFrom = raiders[0].gameObject.name;
                    State = AI_STATE.FLEEING;
                }
            }
            else
            {
                // With no threats in range, a hiding or fleeing civilian goes back to looking for
                // resources.
                if (state == AI_STATE.HIDING || state == AI_STATE.FLEEING)
                {
                    State = AI_STATE.FIND_RESOURCE;
                }
            }
        }
    }

    void LateUpdate()
    {
        // SUUPAH hax to fix parenting under the Land becomes translated
        if (transform.parent != null)
        {
            transform.localRotation = Quaternion.identity;
            transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Moves this civilian's path along by an external amount of time.
    /// </summary>
    public void advanceTime(float howMuch)
    {
        follower.advanceTime(howMuch);
    }
    /// <summary>
    /// Entry actions for the state already stored in the field. Each state starts selectable with
    /// speedScale 1 and then overrides these as needed.
    /// </summary>
    private void onStateChange(AI_STATE oldState)
    {
        this.GetComponent<Character>().Selectable = true;
       	if(follower == null)
       	{
			follower = GetComponent<PathFollower>();
        }
        follower.speedScale = 1.0f;

        // Returns the claimed resource to the coordinator unless the new state is still heading
        // for it. GOTO_LOCATION is kept because SchedulePickup claims the resource before walking
        // to its position.
        if (resourceTarget != null && state != AI_STATE.GOTO_RESOURCE && state != AI_STATE.GOTO_LOCATION)
        {
            DeconsiderResource();
        }

        // Queues fight, then celebration, then idle clips, and stops moving. Update waits for the
        // fight clips to finish before leaving this state.
        if (state == AI_STATE.FIGHTING)
        {
            animNode.CrossFade(fightAnimations[UnityEngine.Random.Range(0, fightAnimations.Length)].AnimationClipName, 0.2F);
            animNode.CrossFadeQueued(celebrationAnimations[UnityEngine.Random.Range(0, celebrationAnimations.Length)].AnimationClipName, 0.2F);
            animNode.CrossFadeQueued(idleAnimations[UnityEngine.Random.Range(0, idleAnimations.Length)].AnimationClipName, 0.2F);
            follower.Goto((string)null);
			
			HudMessage mess = killedARaiderMessages[UnityEngine.Random.Range(0, killedARaiderMessages.Length)];
			string messString = String.Format(mess.message, identity.firstName);
			HudInterface.Instance.showMessageQueued(messString, HudInterface.MessageDialogColor, 0, 4.0f);
		}
        // This block stands apart from the if/else chain below. If its Goto fails, the nested
        // State = IDLE runs first, and the chain then checks the field again, which now reads
        // IDLE.
        if (state == AI_STATE.GOTO_GOAL)
        {
            // Goto takes the goal tags. A false result is treated as no route, which drops the
            // civilian to IDLE.
            if (follower.Goto(new string[] { "Goal", "CommandGoal" }) == true)
            {
                // A carrying civilian walks to the goal; an empty-handed one runs.
                if (resourceAttachPoint.childCount > 0)
                {
                    follower.speedScale = walkSpeedScale;
                    playAnimType(AnimType.WALK);
                }
                else
                {
                    follower.speedScale = runSpeedScale;
                    playAnimType(AnimType.RUN);
                }
                CompletionCallback = PathCompletionCallback.GoalPathComplete;
            }
            else
            {
                State = AI_STATE.IDLE;
            }
            isExiting = false;
        }
        if (state == AI_STATE.RUN_TO_GOAL)
        {
            if (follower.Goto(new string[] { "Goal", "CommandGoal" }) == true)
            {
                follower.speedScale = runSpeedScale;
                playAnimType(AnimType.RUN);
                CompletionCallback = PathCompletionCallback.GoalPathComplete;
            }
            else
            {
                State = AI_STATE.IDLE;
            }
            isExiting = false;
        }
        else if (state == AI_STATE.FIND_RESOURCE)
        {
			playAnimType(AnimType.IDLE);
			
			// celebrating comes from TallyResource. A value of 3 picks from Range(2, Length), so
			// with 4 clips that gives index 2 or 3. A value of 1 picks from any clip. It is
			// cleared so the celebration plays once.
			if(celebrating > 0)
			{
				animNode.CrossFade(celebrationAnimations[UnityEngine.Random.Range(celebrating - 1, celebrationAnimations.Length)].AnimationClipName, 0.2F);
	            animNode.CrossFadeQueued(idleAnimations[UnityEngine.Random.Range(0, idleAnimations.Length)].AnimationClipName, 0.2F);
	            celebrating = 0;
	        }
			
            follower.Goto((string)null);
            CompletionCallback = PathCompletionCallback.NONE;

            //See if there's a resource for us to consider...
            GameObject gameState = GameState.Instance.gameObject;
            List<string> considerations = null;
            AICivilianCoordinator coor = gameState.GetComponent<AICivilianCoordinator>();
            if (coor != null)
            {
                considerations = coor.GetConsiderations();
            }
            // Takes the first consideration that still exists and is not behind a work divider or
            // kill plane. It removes that name from the coordinator before walking there. If none
            // qualifies, the civilian stays here, and the radar tick polls again.
            if (considerations != null && considerations.Count > 0)
            {
                DeconsiderResource(); //remove consideration of any old resource
                for (int n = 0; n < considerations.Count; ++n)
                {
                    GameObject go = GameObject.Find(considerations[n]);
                    if (go == null || LOSIsBlockedByWorkDivider(go.transform.position))
                    {
                        continue;
                    }
                    resourceTarget = considerations[n];
                    coor.RemoveResourceFromConsideration(resourceTarget);
                    considerations = null;
                    State = AI_STATE.GOTO_RESOURCE;
                    break;
                }
            }

        }
        else if (state == AI_STATE.GOTO_RESOURCE && resourceTarget != null)
        {
            // The resource is looked up by name. If no route is found, the civilian goes to IDLE.
            if (follower.GotoGameObject(resourceTarget))
            {
                follower.speedScale = walkSpeedScale;
                playAnimType(AnimType.WALK);
                CompletionCallback = PathCompletionCallback.ResourcePathComplete;
            }
            else
            {
                State = AI_STATE.IDLE;
            }
        }
        else if (state == AI_STATE.IDLE)
        {
            playAnimType(AnimType.IDLE);
            follower.Goto((string)null);
            CompletionCallback = PathCompletionCallback.NONE;
        }
        else if (state == AI_STATE.HIDING)
        {
            playAnimType(AnimType.IDLE);
            follower.Goto((string)null);
            CompletionCallback = PathCompletionCallback.NONE;
        }
        else if (state == AI_STATE.CAPTURED)
        {
            // A captured civilian cannot be selected.
            GetComponent<Character>().Selectable = false;
            playAnimType(AnimType.CAPTURED);
            follower.Goto((string)null);
            CompletionCallback = PathCompletionCallback.NONE;
        }
        else if (state == AI_STATE.GOTO_EXIT)
        {
            follower.speedScale = runSpeedScale;
            playAnimType(AnimType.RUN);
            follower.Goto("Exit");
            CompletionCallback = PathCompletionCallback.ExitPathComplete;
            // Marks the exit trip so that SetFree resumes it after a capture.
            isExiting = true;
        }
        else if (state == AI_STATE.GOTO_LOCATION)
        {
            follower.speedScale = runSpeedScale;
            playAnimType(AnimType.RUN);
            follower.Goto(gotoLocationPoint);
            CompletionCallback = PathCompletionCallback.GotoPositionPathComplete;
            isExiting = false;
        }
        else if (state == AI_STATE.FLEE_TO_GOAL) //drop the thing
        {
            // Carried items receive SetFree before the run to a goal.
            DropCollectableResources();
            follower.speedScale = runSpeedScale;
            playAnimType(AnimType.RUN);
            follower.Goto(new string[] { "Goal", "CommandGoal" });
            CompletionCallback = PathCompletionCallback.FleePathComplete;
        }
        else if (state == AI_STATE.FLEEING) //drop the thing
        {
            DropCollectableResources();
            follower.speedScale = runSpeedScale;
            playAnimType(AnimType.RUN);
            GameObject fleeFromGo = GameObject.Find(fleeFrom);
            if (fleeFromGo != null)
            {
                follower.Flee(fleeFromGo.transform);
            }
            else //just go to the nearest goal
            {
                follower.Goto(new string[] { "Goal", "CommandGoal" });
            }

            CompletionCallback = PathCompletionCallback.FleePathComplete;
        }

    }

    /// <summary>
    /// A goal counts as reached within 10 units, since the squared distance must be below 100. For
    /// example, 8 units gives 64 and counts. If neither tag has a goal that close, re-entering the
    /// goal state asks the follower for a new path.
    /// </summary>
    void OnGoalPathComplete()
    {
        GameObject[] goal = GameObject.FindGameObjectsWithTag("Goal");
        for (int n = 0; n < goal.Length; ++n)
        {
            if ((transform.position - goal[n].transform.position).sqrMagnitude < 100.0f)//if we're close
            {
                OnGoalReached(goal[n]);
                return;
            }
        }
        goal = GameObject.FindGameObjectsWithTag("CommandGoal");
        for (int n = 0; n < goal.Length; ++n)
        {
            if ((transform.position - goal[n].transform.position).sqrMagnitude < 100.0f)//if we're close
            {
                OnGoalReached(goal[n]);
                return;
            }
        }

        if (state == AI_STATE.GOTO_GOAL)
        {
            State = AI_STATE.GOTO_GOAL;
        }
        if (state == AI_STATE.RUN_TO_GOAL)
        {
            State = AI_STATE.RUN_TO_GOAL;
        }
    }
    /// <summary>
    /// Entering FIND_RESOURCE releases the claim and clears resourceTarget, so Update's scan then
    /// takes any resource within PICKUP_RADIUS.
    /// </summary>
    void OnResourcePathComplete()
    {
        State = AI_STATE.FIND_RESOURCE;
    }
    /// <summary>
    /// The radar timer is cleared so the next Update checks at once whether threats are still near.
    /// </summary>
    void OnFleePathComplete()
    {
        State = AI_STATE.HIDING;
        radarPingTimer = 0.0F;
    }
    void OnGotoPositionPathComplete()
    {
        // The field is set so the call to Update below can run pickup and threat checks for this
        // frame. If that Update starts a goal trip, the state is kept.
        state = AI_STATE.IDLE; //bypassing onStateChange
        radarPingTimer = 0.0F;
        Update(); //force update so we don't belch pathing requests in one frame
        if (state != AI_STATE.RUN_TO_GOAL &&
            state != AI_STATE.GOTO_GOAL)
        {
            // Otherwise the setter finishes entering IDLE, and the radar check is pushed 3 units
            // out.
            state = AI_STATE.GOTO_LOCATION; //keep us from starting over at the goal
            State = AI_STATE.IDLE;
            radarPingTimer = 3.0F;
        }
		
		// Divides out the old speed factor and applies the new one. For example, speed 6 with old
		// factor 1.2 and new factor 1.5 gives 6 / 1.2 * 1.5 = 7.5, which keeps the result
		// consistent with applyHumanIdentity's multiply.
		float oldSpeedFactor = identity.SpeedFactor;
		if(identity.bumpSpeedExperience() == true)
		{
			follower.speed = follower.speed / oldSpeedFactor * identity.SpeedFactor;
		}
    }
    /// <summary>
    /// An exit within 10 units is handled as reached. Otherwise the arrival is handled like
    /// reaching a commanded location.
    /// </summary>
    void OnExitPathComplete()
    {
        GameObject[] exit = GameObject.FindGameObjectsWithTag("Exit");
        for (int n = 0; n < exit.Length; ++n)
        {
            if ((transform.position - exit[n].transform.position).sqrMagnitude < 100.0f)//if we're close
            {
                OnExitReached(exit[n]);
                return;
            }
        }
        OnGotoPositionPathComplete();
    }
	
	public void playAnimType(AnimType type)
	{
		AnimMetaData animData = null;
		// When something is attached, walk, idle and run are swapped for their carrying variants.
		if(type == AnimType.WALK && resourceAttachPoint != null && resourceAttachPoint.childCount > 0)
		{
			type = AnimType.CARRYING;
		}
		else if(type == AnimType.IDLE && resourceAttachPoint != null && resourceAttachPoint.childCount > 0)
		{
			type = AnimType.IDLE_CARRYING;
		}
		else if(type == AnimType.RUN && resourceAttachPoint != null && resourceAttachPoint.childCount > 0)
		{
			type = AnimType.RUN_CARRYING;
		}
		
		switch(type)
		{
			case AnimType.IDLE: animData = idleAnimations[UnityEngine.Random.Range(0, idleAnimations.Length)]; break;
			case AnimType.RUN: animData = runAnimations[UnityEngine.Random.Range(0, runAnimations.Length)]; break;
			case AnimType.WALK: animData = walkAnimations[UnityEngine.Random.Range(0, walkAnimations.Length)]; break;
			case AnimType.CAPTURED: animData = capturedAnimations[UnityEngine.Random.Range(0, capturedAnimations.Length)]; break;
			case AnimType.CARRYING: animData = carryAnimations[UnityEngine.Random.Range(0, carryAnimations.Length)]; break;
			case AnimType.RUN_CARRYING: animData = runCarryAnimations[UnityEngine.Random.Range(0, runCarryAnimations.Length)]; break;
			case AnimType.IDLE_CARRYING: animData = idleCarryAnimations[UnityEngine.Random.Range(0, idleCarryAnimations.Length)]; break;
		}
		
		// A looped clip of the same type keeps playing rather than restarting. A one-shot clip is
		// always played again.
		if(animData == null || (animData.IsLoopedAnimation && lastAnim == type))
		{
			return;
		}
		
		lastAnim = type;
		if(animNode != null)
		{
			animNode.CrossFade(animData.AnimationClipName, 0.5f);
			if(animData.IsLoopedAnimation)
			{
				// A looped clip starts at a random point in its cycle.
				animNode[animData.AnimationClipName].time = UnityEngine.Random.value * animNode[animData.AnimationClipName].length;
				if(animData.ApplySpeedScale)
				{
					// Matches step rate to ground speed. For example, if follower.Speed is 4 and a
					// 1-second clip covers 2 units, the playback speed is 4 * 1 / 2 = 2.
					animNode[animData.AnimationClipName].speed = follower.Speed * animNode[animData.AnimationClipName].length / animData.ClipMovementDistance;
				}
			}
		}
	}
	
	/// <summary>
	/// Re-runs the current state's entry logic so that its path is requested again.
	/// </summary>
	public void OnPathingDirty()
	{
		onStateChange(AI_STATE.IDLE);
	}
	
	/// <summary>
	/// Game start sends the civilian looking for resources and removes every name tag under
	/// attachNameTag.
	/// </summary>
	public void OnGameStart()
	{
		State = AI_STATE.FIND_RESOURCE;

        // Destroy name tags on game start.
        foreach (Transform child in attachNameTag)
        {
            Destroy(child.gameObject);
        }
	}

    /// <summary>
    /// The claim is released even when the hands are full. In that case nothing is attached, but
    /// resourceTarget still becomes null.
    /// </summary>
    public void AcquireCollectableResource(GameObject collectableResource)
    {
        if (resourceAttachPoint == null)
        {
            return;
        }
		
		DeconsiderResource();
		
        if (resourceAttachPoint.childCount == 0)
        {
            ResourceCollectable resourceTarget = collectableResource.GetComponent<ResourceCollectable>();
            if (resourceTarget != null)
            {
                resourceTarget.PickUp(gameObject, resourceAttachPoint);
            }
        }
    }
	
	/// <summary>
	/// Unlike resources, picking up a bug leaves any claim untouched.
	/// </summary>
	public void AcquireBug(GameObject bug)
    {
        if (resourceAttachPoint == null)
        {
            return;
        }
        if (resourceAttachPoint.childCount == 0)
        {
            AIBug runt = bug.GetComponent<AIBug>();
            if (runt != null)
            {
                runt.PickUp(gameObject, resourceAttachPoint);
            }
        }
    }
	
	/// <summary>
	/// Pays out everything attached. The jar is skipped and stays attached. RESOURCES worth 50 or
	/// more, and any other non-jar type, set celebrating to 3. Cheaper RESOURCES set it to 1 half
	/// the time and 0 otherwise.
	/// </summary>
	public void TallyResource(Transform attachPoint)
	{
	    foreach (Transform child in attachPoint)
        {
            ResourceCollectable collectable = child.GetComponent<ResourceCollectable>();
            if(collectable != null)
            {
                if(collectable.collectableType != ResourceCollectable.COLLECTABLE_TYPE.THE_JAR)
                {
                    child.parent = null;
                    GameState.Instance.RedeemCollectable(child.gameObject);
                    collectable.ConsumeMe();
                    if (collectable.collectableType == ResourceCollectable.COLLECTABLE_TYPE.RESOURCES)
                    {
                        if (collectable.VALUE >= 50.0f)
                        {
                            celebrating = 3;
                        }
                        else
                        {
                            celebrating = UnityEngine.Random.Range(0, 2) == 0 ? 1 : 0;
                        }
                    }
                    else
                    {
                        celebrating = 3;
                    }
                }
            }
            else
            {
                AIBug bugSkin = child.GetComponent<AIBug>();
                if (bugSkin != null)
                {
                    child.parent = null;
                    float value = bugSkin.resourceValue;
                    // For example, resourceValue 5 becomes 7, which the notification shows. With
                    // CarryFactor 1.5, the player is credited 10.5.
                    value += 2; //add our runt bonus
                    GameState.Instance.creditPlayerResources(value * identity.CarryFactor);
                    ResourceNotification.Create(bugSkin.resourceNotificationTemplate, String.Format("+ {0}", value), child.position);
                    bugSkin.ConsumeMe();
                    celebrating = 1;
					
					HudMessage mess = talliedABugMessages[UnityEngine.Random.Range(0, talliedABugMessages.Length)];
					string messString = String.Format(mess.message, identity.firstName);
					HudInterface.Instance.showMessageQueued(messString, HudInterface.MessageDialogColor, 0, 4.0f);
                }
            }
			// Carry experience is added once for each attached child, including the jar.
			identity.bumpCarryExperience();
        }
	}

    /// <summary>
    /// Accepts goals in idle, goal and run states. In GOTO_LOCATION, the goal must lie within 16
    /// units of the ordered point. A goal tagged hiddengoal, compared case-insensitively, is
    /// ignored.
    /// </summary>
    public void OnGoalReached(GameObject whichOne)
    {
        if (state == AI_STATE.GOTO_GOAL ||
            (state == AI_STATE.GOTO_LOCATION && (gotoLocationPoint - whichOne.transform.position).magnitude < 16.0f) ||
            state == AI_STATE.IDLE ||
            state == AI_STATE.RUN_TO_GOAL)
        {
            if (whichOne.tag.ToLower().CompareTo("hiddengoal") != 0)
            {
                if (resourceAttachPoint.childCount > 0)
                {
                    TallyResource(resourceAttachPoint);
                }
                if (state != AI_STATE.FIND_RESOURCE)
                {
                    State = AI_STATE.FIND_RESOURCE;
                }
            }
        }
    }

    /// <summary>
    /// A civilian that still has a parent, such as a captured one, cannot exit. Otherwise it exits
    /// only when the game type allows it and the civilian was sent there.
    /// </summary>
    public void OnExitReached(GameObject whichOne)
    {
        if (transform.parent != null)
        {
            return;
        }
        if (GameType.Instance.CiviliansCanExit)
        {
            if (State == AI_STATE.GOTO_EXIT || State == AI_STATE.GOTO_LOCATION)
            {
                GameState.Instance.exitCivilianSafely(gameObject);
            }
        }
    }

    /// <summary>
    /// Each child receives SetFree, so a raider carrying civilians releases them through this same
    /// method.
    /// </summary>
    public void DropCollectableResources()
    {
        if (resourceAttachPoint == null)
        {
            return;
        }
        foreach (Transform child in resourceAttachPoint)
        {
            child.SendMessage("SetFree");
        }
    }

    /// <summary>
    /// Sends the message to each attached child. SchedulePickup and CelebrateGameOver call this to
    /// clear the hands.
    /// </summary>
    public void DropItLikeItsHot()
    {
        if (resourceAttachPoint == null)
        {
            return;
        }
        foreach (Transform child in resourceAttachPoint)
        {
            child.SendMessage("DropItLikeItsHot");
        }
    }

    /// <summary>
    /// Called by the collector. Carried items are dropped first. With ResistFactor 0.5, the
    /// collector takes 20 * 0.5 = 10 damage. If Damage returns true, the civilian fights and turns
    /// on the horizontal plane to face the collector instead of being captured.
    /// </summary>
    public void PickUp(GameObject collector, Transform attachPoint)
    {
        DropCollectableResources();
		
		identity.bumpResistExperience();
		if(identity.ResistFactor > 0.0f)
		{
	        //you have been captured.  Put up a fight first
	        Destructable dest = collector.GetComponent<Destructable>();
	        if(dest != null && dest.Damage(20.0f * identity.ResistFactor, 0, GetComponent<Character>().UnitTeam, this.transform.position))
	        {
	        	State = AI_STATE.FIGHTING;
	        	Vector3 deltaVector = collector.transform.position - transform.position;
	        	deltaVector.y = 0;
	        	transform.forward = deltaVector;
	            return;
	        }
		}

        // Capture sets the parent, tag and layer, clears the HUD selection, enters CAPTURED and
        // notifies other components with OnCaptured.
        ownerName = collector.name;
        transform.parent = attachPoint;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        gameObject.tag = "CapturedHumans";
        gameObject.layer = Layers.DEFAULT;
        HudInterface.Instance.ClearCivilianSelection(this.gameObject);
        State = AI_STATE.CAPTURED;
        gameObject.SendMessage("OnCaptured");
        if (actionIcon != null)
        {
            Destroy(actionIcon);
            actionIcon = null;
        }
		
		HudMessage mess = capturedMessages[UnityEngine.Random.Range(0, capturedMessages.Length)];
		string messString = String.Format(mess.message, identity.firstName);
		HudInterface.Instance.showMessageQueued(messString, HudInterface.MessageDialogColor, 0, 4.0f);
    }

    public void SetFree()
    {
        ownerName = null;
        transform.parent = null;
        // Resumes an exit trip if one was under way; otherwise the civilian runs to a goal.
        State = isExiting ? AI_STATE.GOTO_EXIT : AI_STATE.FLEE_TO_GOAL;
        gameObject.tag = "Humans";
        gameObject.layer = Layers.HUMAN;
        gameObject.SendMessage("OnDeselected");
    }

    /// <summary>
    /// Hands resourceTarget back to the coordinator, even when it is null. The name is cleared only
    /// when both the GameState object and the coordinator are found.
    /// </summary>
    protected void DeconsiderResource()
    {
        GameObject gameState = GameObject.Find("GameState");
        if (gameState != null)
        {
            AICivilianCoordinator coor = gameState.GetComponent<AICivilianCoordinator>();
            if (coor != null)
            {
                coor.Reconsider(resourceTarget);
                resourceTarget = null;
            }
        }
    }

    public void SchedulePickup(GameObject resource)
    {
        // Takes orders in most active states, and in the tutorial it also takes them before the
        // game starts. Captured, fleeing, fighting and exiting civilians ignore them.
        if (state == AI_STATE.FIND_RESOURCE ||
            state == AI_STATE.GOTO_GOAL ||
            state == AI_STATE.RUN_TO_GOAL ||
            state == AI_STATE.GOTO_RESOURCE ||
            state == AI_STATE.IDLE ||
            state == AI_STATE.HIDING ||
            state == AI_STATE.GOTO_LOCATION ||
            state == AI_STATE.FLEE_TO_GOAL ||
            (state == AI_STATE.WAIT_FOR_GAME_START && GameType.Instance.Mode == GameType.MODE.TUTORIAL))
        {
            // Drops whatever is carried even when resource is null.
            DropItLikeItsHot(); //we can override what we were doing at this point
            if (resource == null)
            {
                return;
            }
            if (resourceTarget != null)
            {
                DeconsiderResource();
            }

            // Moves the resource to the resource layer, which the pickup scans in Update search.
            resource.layer = Layers.RESOURCE;

            GameObject gameState = GameState.Instance.gameObject;
            if (gameState != null)
            {
                AICivilianCoordinator coor = gameState.GetComponent<AICivilianCoordinator>();
                if (coor != null)
                {
                    coor.RemoveResourceFromConsideration(resource.name);
                }

                HudMessage mess = orderAcknowlegements[UnityEngine.Random.Range(0, orderAcknowlegements.Length)];
                string messString = String.Format(mess.message, identity.firstName);
                HudInterface.Instance.showMessageQueued(messString, HudInterface.MessageDialogColor, 0, 4.0f);
            }
            resourceTarget = resource.name;
            gotoLocationPoint = resource.transform.position;
            // GOTO_LOCATION keeps resourceTarget through onStateChange, so the claim lasts until
            // the pickup scan takes the resource.
            State = AI_STATE.GOTO_LOCATION;
        }
    }

    /// <summary>
    /// Works in any state except waiting or captured. The claim is released first so the
    /// coordinator can hand it to another civilian.
    /// </summary>
    public void GotoLocation(Vector3 location)
    {
        if (state != AI_STATE.WAIT_FOR_GAME_START && state != AI_STATE.CAPTURED)
        {
            if (resourceTarget != null)
            {
                DeconsiderResource();
            }
            gotoLocationPoint = location;
            State = AI_STATE.GOTO_LOCATION;

            HudMessage mess = orderAcknowlegements[UnityEngine.Random.Range(0, orderAcknowlegements.Length)];
            string messString = String.Format(mess.message, identity.firstName);
            HudInterface.Instance.showMessageQueued(messString, HudInterface.MessageDialogColor, 0, 4.0f);
        }
    }

    public void OnCapturedForever()
    {
        GameState.Instance.exitCivilianCarriedAway(gameObject);
    }
	
	/// <summary>
	/// Copies this civilian's identity stats back to the pool at each wave end and again on
	/// destroy.
	/// </summary>
	public void OnWaveChange(int wave)
	{
		IdentityPool.Instance.updateIdentityStats(identity);
	}
	
	void OnDestroy()
	{
		IdentityPool.Instance.updateIdentityStats(identity);
	}
	
	/// <summary>
	/// Returns null without spawning if recruitNewHire gives no identity. The prefab is chosen by
	/// gender. The state field is set directly, so no entry logic runs until Start.
	/// </summary>
	public static GameObject Hire(string prefabBase, Vector3 position, Quaternion rotation)
	{
		HumanIdentity identity = GameType.Instance.recruitNewHire();
		if(identity == null)
		{
			return null;
		}

        GameObject newGO = CharacterManager.Instance.SpawnCharacter((identity.gender == HumanIdentity.GENDER.FEMALE ? "civilian1_female" : "civilian1_male"), position, rotation, GameState.Instance.playerTeam);

        AICivilian ai = newGO.GetComponent<AICivilian>();
        if (ai != null)
        {
            ai.identity = identity;
            ai.applyHumanIdentity();
            ai.state = AICivilian.AI_STATE.WAIT_FOR_GAME_START;
        }

        Character c = newGO.GetComponent<Character>();
        if (c != null)
        {
            c.unitDisplayName = identity.firstName;
        }
		
		GameState.Instance.IncrementCivilianCount();
		
		return newGO;
	}
	
	/// <summary>
	/// Multiplies the path speed by SpeedFactor once. A second call would apply the factor twice.
	/// </summary>
	protected void applyHumanIdentity()
	{
		PathFollower path = GetComponent<PathFollower>();
		path.speed *= identity.SpeedFactor;
		
        Character c = GetComponent<Character>();
        if (c != null)
        {
            c.unitDisplayName = identity.firstName;
        }
	}
	
	#region ActionIcon
	/// <summary>
	/// A null selection removes this civilian's icon. Otherwise the icon is replaced by one on the
	/// selected exit that points back to this civilian.
	/// </summary>
	public void OnExitSelected(GameObject exit)
	{
		if(exit == null && actionIcon != null)
		{
			Destroy(actionIcon);
			actionIcon = null;
		}
		if(exit != null)
		{
			if(actionIcon != null)
			{
				Destroy(actionIcon);
			}
			actionIcon = ActionIcon.Create(exitActionIconTemplate, exit, attachActionIcon);
			actionIcon.GetComponent<ExitActionIcon>().civilianActionTarget = this.gameObject;
		}
	}
	
	/// <summary>
	/// Same replace-or-clear logic as for exits, using the goal template.
	/// </summary>
	public void OnGoalSelected(GameObject goal)
	{
		if(goal == null && actionIcon != null)
		{
			Destroy(actionIcon);
			actionIcon = null;
		}
		if(goal != null)
		{
			if(actionIcon != null)
			{
				Destroy(actionIcon);
			}
			actionIcon = ActionIcon.Create(goalActionIconTemplate, goal, attachActionIcon);
			actionIcon.GetComponent<GoalActionIcon>().civilianActionTarget = this.gameObject;
		}
	}
	
	/// <summary>
	/// Same replace-or-clear logic, using the resource template.
	/// </summary>
	public void OnResourceSelected(GameObject resource)
	{
		if(resource == null && actionIcon != null)
		{
			Destroy(actionIcon);
			actionIcon = null;
		}
		if(resource != null)
		{
			if(actionIcon != null)
			{
				Destroy(actionIcon);
			}
			actionIcon = ActionIcon.Create(resourceActionIconTemplate, resource, attachActionIcon);
			actionIcon.GetComponent<ResourceActionIcon>().civilianActionTarget = this.gameObject;
		}
	}
	
    /// <summary>
    /// True if the line from this civilian to the position hits a work divider or the kill plane.
    /// </summary>
    public bool LOSIsBlockedByWorkDivider(Vector3 position)
    {
        RaycastHit hit;
        return Physics.Linecast(transform.position, position, out hit, Layers.MASK_WORK_DIVIDER | Layers.MASK_KILLPLANE);
    }
	
	[NonSerialized]
	public GameObject actionIcon;
	#endregion ActionIcon
	
	public void ApplyUpgrades()
	{
	}
	
	/// <summary>
	/// Celebration level set by TallyResource and used once when FIND_RESOURCE is entered. 0 means
	/// none, 1 means any clip, and 3 means clips from index 2 upward.
	/// </summary>
	int celebrating = 0;
	/// <summary>
	/// Counts down in ToTimestep units while idle-like. It is reset to a random 12 to 59 after each
	/// fidget.
	/// </summary>
	float timeTillNextFidget;
	/// <summary>
	/// Drops carried items, goes idle, turns to the game camera's yaw plus 180 degrees to face back
	/// toward it, and then plays a celebration from index 1 onward followed by an idle clip.
	/// </summary>
	public void CelebrateGameOver()
	{
		DropItLikeItsHot();
		State = AI_STATE.IDLE;
    	transform.eulerAngles = new Vector3(0.0f, GameObject.Find("GameCamera").transform.eulerAngles.y + 180.0f, 0.0f);
        animNode.CrossFade(celebrationAnimations[UnityEngine.Random.Range(1, celebrationAnimations.Length)].AnimationClipName, 0.2F);
        animNode.CrossFadeQueued(idleAnimations[UnityEngine.Random.Range(0, idleAnimations.Length)].AnimationClipName, 0.2F);
	}
	
	/// <summary>
	/// The component that every clip plays on. playAnimType skips playback when it is null.
	/// </summary>
	public Animation animNode;
    /// <summary>
    /// The carrying variants are chosen by playAnimType whenever something is attached.
    /// </summary>
    public enum AnimType { IDLE, WALK, RUN, CAPTURED, CARRYING, RUN_CARRYING, IDLE_CARRYING}
}
