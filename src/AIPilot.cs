/*
 * Controls a flying unit that follows a PathFlier, scans every half second for runners, jars or
 * civilians depending on its state, picks them onto attach points and then climbs straight up to
 * leave the map. Assigning State runs onStateChange, which picks a walk or death animation and
 * binds a path-completion handler, so completing a chase or seek path moves the unit to GOTO_EXIT
 * and completing the exit path hands it to GameState. The handler is saved as an enum name, not a
 * delegate, and PostLoad re-binds it after Load restores the fields. onKilled hides the unit and
 * releases cargo; onKilledFinish may spawn a resource crate.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Character))]
[RequireComponent(typeof(PathFlier))]
[RequireComponent(typeof(ObjectSerializer))]
[RequireComponent(typeof(Destructable))]
public class AIPilot : MonoBehaviour, IPersistent
{
    protected static float ARRIVED_TOLERANCE = 16.0f;

    protected PathFlier follower = null;
    protected Destructable destructable = null;
    /// <summary>
    /// Runners and jars farther than this are ignored, and the ground-unit scan uses it as its
    /// sphere radius; anything within PICKUP_RADIUS is grabbed at once instead of chased.
    /// </summary>
    public float RADAR_RADIUS = 100.0f;
    public float PICKUP_RADIUS = 8.0f;

    /// <summary>
    /// Store and Load persist these as names, so renaming a member changes what Load recognises.
    /// </summary>
    public enum AI_STATE
    {
        CHASING = 0,
        SEEKING,
        SEEK_RUNNER,
        SEEK_JAR,
        GOTO_EXIT,
        DEAD,
    };
    /// <summary>
    /// Start runs the SEEKING setup for this default.
    /// </summary>
    protected AI_STATE state = AI_STATE.SEEKING;
   
    [Serializable]
    public class AnimMetaData
    {
        public string AnimationClipName;
        public bool IsLoopedAnimation;
        public bool ApplySpeedScale;
        public float ClipMovementDistance;        
    }

    public Animation     animNode;
    public AnimMetaData[] walkAnimations;
    public Transform[]   civilianAttachPoints;
    
    public AudioSource[] deathVocalizations;
    
    /// <summary>
    /// Set by overrideResourceValue; onKilledFinish drops a crate only when this is above zero and
    /// a definition is set.
    /// </summary>
    [NonSerialized]
    public float         resourceValue = 0.0f;  // used for completion resource drop on death
    [NonSerialized]
    public ResourceCollectableDefinition resourceDefinition;

    public Transform attach_aimPoint;
    public Transform attach_radar;
    
    public GameObject airSplosionTemplate;
    public TrailRenderer trails;
    protected float radarPingTimer = 0;
    /// <summary>
    /// False until the follower reaches transitionWaypoint; every scan in radarPing is skipped
    /// until then, and the trail renderer turns on at the switch.
    /// </summary>
    protected bool transitioned =  false;

    public enum AnimType
    {
        WALK = 0,
        DEATH = 1,
    };
    
    protected enum PathCompletionCallback
    {
        NONE = 0,
        ExitPathComplete,
        ChasePathComplete,
        SeekPathComplete,
    };
    
    /// <summary>
    /// Kept as an enum so Store can write it by name; the CompletionCallback setter turns it into
    /// the PathFlier delegate.
    /// </summary>
    protected AIPilot.PathCompletionCallback pathCompletionCallback = PathCompletionCallback.NONE;
    /// <summary>
    /// Fetches the follower on demand because the setter can run from PostLoad or onStateChange
    /// before Start has cached it.
    /// </summary>
    protected AIPilot.PathCompletionCallback CompletionCallback
    {
        get {return pathCompletionCallback;}
        set
        {
            pathCompletionCallback = value;
            
            if( follower == null )
            {
                follower = GetComponent<PathFlier>();
            }
            
            switch(pathCompletionCallback)
            {
                case PathCompletionCallback.NONE:
                    follower.SetCompletionCallback(null);
                break;
                
                case PathCompletionCallback.ExitPathComplete:
                    follower.SetCompletionCallback(new PathFlier.PathCompletionCallback(OnExitPathComplete));
                break;
                
                case PathCompletionCallback.ChasePathComplete:
                    follower.SetCompletionCallback(new PathFlier.PathCompletionCallback(OnChasePathComplete));
                break;
                
                case PathCompletionCallback.SeekPathComplete:
                    follower.SetCompletionCallback(new PathFlier.PathCompletionCallback(OnSeekPathComplete));
                break;
            }
        }
    }
    
    protected AnimMetaData lastAnimation;

    /// <summary>
    /// True when any attach point has a child, which includes resources picked up by
    /// AcquireCollectableResource as well as civilians.
    /// </summary>
    public bool IsCarryingHumans
    {
        get
        {
            bool isCarrying = false;
            for ( int i = 0; i < civilianAttachPoints.Length; ++i )
            {
                if (civilianAttachPoints[i].childCount > 0)
                {
                    isCarrying = true;
                    break;
                }
            }
            return isCarrying;
        }
    }

    /// <summary>
    /// Index into the follower's path; radarPing sets transitioned once currentWaypoint reaches it.
    /// </summary>
    [NonSerialized]
    public int transitionWaypoint =  0; // used when the unit switches to battle mode

    /// <summary>
    /// Saves enums as strings and the bool as 1 or 0; the follower's path and the animation are not
    /// written here.
    /// </summary>
    public bool Store(NVStore.NGroup toGroup)
    {
        toGroup.AddValue("state", state.ToString());
        toGroup.AddValue("radarPingTimer", radarPingTimer);
        toGroup.AddValue("pathCompletionCallback", pathCompletionCallback.ToString());
        toGroup.AddValue("resourceValue", resourceValue);
        toGroup.AddValue("transitioned", (transitioned == true)? 1:0);

        return true;
    }

    /// <summary>
    /// A missing or unrecognised state leaves the current state unchanged. Only the enum field is
    /// restored, and PostLoad binds the matching delegate.
    /// </summary>
    public bool Load(NVStore.NGroup fromGroup)
    {
        string tempStr = fromGroup.GetValue("state");
        if (tempStr == null)               {}
        else if ( tempStr.CompareTo("SEEKING") == 0 ) { state = AI_STATE.SEEKING; }
        else if ( tempStr.CompareTo("CHASING") == 0 ) { state = AI_STATE.CHASING; }
        else if ( tempStr.CompareTo("GOTO_EXIT") == 0 ) { state = AI_STATE.GOTO_EXIT; }
        else if ( tempStr.CompareTo("SEEK_RUNNER") == 0 ) { state = AI_STATE.SEEK_RUNNER; }
        else if ( tempStr.CompareTo("SEEK_JAR") == 0 ) { state = AI_STATE.SEEK_JAR; }
        else if ( tempStr.CompareTo("DEAD") == 0 ) { state = AI_STATE.DEAD; }

        tempStr = fromGroup.GetValue("pathCompletionCallback");
        if (tempStr.CompareTo("NONE") == 0) { pathCompletionCallback = PathCompletionCallback.NONE; }
        else if ( tempStr.CompareTo("ExitPathComplete") == 0 ) { pathCompletionCallback = PathCompletionCallback.ExitPathComplete; }
        else if ( tempStr.CompareTo("ChasePathComplete") == 0 ) { pathCompletionCallback = PathCompletionCallback.ChasePathComplete; }
        else if ( tempStr.CompareTo("SeekPathComplete") == 0 ) { pathCompletionCallback = PathCompletionCallback.SeekPathComplete; }
        
        radarPingTimer = fromGroup.GetValueFloat("radarPingTimer", 0.0f);
        resourceValue = fromGroup.GetValueFloat("resourceValue", 0.0f);

        // Any positive stored integer reads back as true.
        transitioned = (fromGroup.GetValueInt("transitioned", 0) > 0)? true:false;
        
        return true;
    }

    /// <summary>
    /// Assigning through the property re-binds the follower's completion delegate, which Load alone
    /// does not do; a unit saved as dead is reported to GameState as killed.
    /// </summary>
    public void PostLoad()
    {
        CompletionCallback = pathCompletionCallback;
        if (state == AI_STATE.DEAD)
        {
            GameState.Instance.postKillUnit( this.gameObject );
        }
    }

    // Use this for initialization
    void Start ()
    {
        follower = GetComponent<PathFlier>();
        destructable = GetComponent<Destructable>();
        // Do this so we get all the animation timing initted 
        onStateChange(state, AI_STATE.DEAD);
    }

    // Update is called once per frame
    void Update ()
    {
        if ((lastAnimation != null) && 
            (lastAnimation.IsLoopedAnimation == true) && 
             lastAnimation.ApplySpeedScale == true)
        {
            foreach (AnimationState state in animNode)
            {
                float normalizedTime = follower.animSpeedScale*((follower.Speed*animNode[lastAnimation.AnimationClipName].length) / lastAnimation.ClipMovementDistance);
                state.speed = normalizedTime;
            }
        }
        
        // The timer starts at zero, so the first Update pings immediately, then every 0.5 units of
        // Config.ToTimestep time.
        float fElapsedTime = Config.ToTimestep(Time.deltaTime);
        radarPingTimer -= fElapsedTime;        
        if (radarPingTimer < 0.0f)
        {
            radarPing();
            radarPingTimer = 0.5f;
        }
    }
    
    /// <summary>
    /// Each ping first checks the transition waypoint, then runs the scan for the current state. In
    /// the runner and jar scans the loop keeps going after a Goto, so when several targets are
    /// visible the last one in array order sets the destination; a pickup ends the scan.
    /// </summary>
    protected virtual void radarPing()
    {
        if (follower.currentWaypoint >= transitionWaypoint && transitioned == false)
        {
            transitioned = true;
            
            if (trails != null)
            {
                trails.enabled = true;
            }
        }
        
        // With no runners left the unit drops to SEEKING, and since the next test is separate, the
        // ground scan below still runs in this same ping.
        if ((state == AI_STATE.SEEK_RUNNER) && (transitioned == true))
        {        
            GameObject [] runners = GameObject.FindGameObjectsWithTag("Runner");

            if (runners != null && runners.Length > 0)
            {
                foreach( GameObject runner in runners)
                {
                    AICivilian civ = runner.GetComponent<AICivilian>();
                    if( civ == null )
                    {
                        continue;
                    }
                    Transform attachPoint = civ.resourceAttachPoint;
                    if( Vector3.Distance( transform.position, attachPoint.position ) < PICKUP_RADIUS )
                    {
                        AcquireCivilian(runner);
                        return;
                    }
                    else if ((transform.position-attachPoint.position).magnitude < RADAR_RADIUS && LOSIsBlocked(attachPoint.position) == false)
                    {
                        follower.Goto(attachPoint.position);
                        CompletionCallback = PathCompletionCallback.ChasePathComplete;
                    }
                }
            }
            else
            {
                // nothing to see here, move along...
                State = AI_STATE.SEEKING;
            }

        }

        // Only this branch and the ground scan are chained with else, so a SEEK_JAR unit never
        // runs the ground scan, while SEEK_RUNNER units get both the runner scan and the ground
        // scan.
        if ((state == AI_STATE.SEEK_JAR) && (transitioned == true))
        {        
            GameObject [] jars = GameObject.FindGameObjectsWithTag("Jar");

            if (jars != null && jars.Length > 0)
            {
                foreach( GameObject jar in jars)
                {
                    if( Vector3.Distance( transform.position, jar.transform.position ) < PICKUP_RADIUS )
                    {
                        AcquireCollectableResource(jar);
                        break;
                    }
                    else if ((transform.position-jar.transform.position).magnitude < RADAR_RADIUS && LOSIsBlocked(jar.transform.position) == false)
                    {
                        follower.Goto(jar.transform.position);
                        CompletionCallback = PathCompletionCallback.ChasePathComplete;
                    }
                }
            }
            else
            {
                // nothing to see here, move along...
                State = AI_STATE.SEEKING;
            }
        }
        else if( (state == AI_STATE.SEEKING) || (state == AI_STATE.CHASING) || (state == AI_STATE.SEEK_JAR) || (state == AI_STATE.SEEK_RUNNER))
        {
            // OverlapSphere already limits hits to RADAR_RADIUS on the team's opponent ground-unit
            // layers, so only the pickup distance and line of sight are tested; colliders without
            // an AICivilian are skipped.
            if (transitioned == true)
            {
                LayerMask lm = GetComponent<Character>().UnitTeam.teamDefinition.layerMaskOpponentGroundUnits;
                Collider[] ringOfCivilians = Physics.OverlapSphere(transform.position, RADAR_RADIUS, lm );
                if (ringOfCivilians.Length > 0)
                {
                    for (int i = 0; i < ringOfCivilians.Length; i++)
                    {
                        AICivilian civilianCharacter = ringOfCivilians[i].GetComponent<AICivilian>();
                        if( civilianCharacter == null )
                        {
                            continue;
                        }
                        Transform attachPoint = civilianCharacter.resourceAttachPoint;
                        if( Vector3.Distance( transform.position, attachPoint.position ) < PICKUP_RADIUS )
                        {
                            AcquireCivilian(ringOfCivilians[i].gameObject);
                            return;
                        }
                        else if (LOSIsBlocked(attachPoint.position) == false)
                        {
                            follower.Goto(attachPoint.position);
                            CompletionCallback = PathCompletionCallback.ChasePathComplete;
                        }
                    }
                }
            }
        }        
    }
    
    /// <summary>
    /// Fetches the follower on demand so time can be advanced before Start runs.
    /// </summary>
    public void advanceTime(float howMuch)
    {
        if (follower == null)
        {
            follower = GetComponent<PathFlier>();
        }
                
        follower.advanceTime( howMuch );
    }
    
    public void normalizeHitpoints( float factor )
    {
        if( destructable == null )
        {
            destructable = GetComponent<Destructable>();
        }
        destructable.normalizeHitpoints( factor );
    }
    
    /// <summary>
    /// The definition must be non-null; its VALUE becomes the crate value dropped on death.
    /// </summary>
    public void overrideResourceValue( ResourceCollectableDefinition definition)
    {
        resourceDefinition = definition;
        resourceValue = definition.VALUE;
    }
    
    /// <summary>
    /// Uses the cached follower, so Start or one of the on-demand fetches must have run first.
    /// </summary>
    public void normalizeSpeed( float factor )
    {
        follower.normalizeSpeed( factor );
    }
    
    /// <summary>
    /// DEATH does not change lastAnimation, so the cross-fade below replays the last walk clip;
    /// WALK picks a random entry from walkAnimations, which must not be empty.
    /// </summary>
    public void playAnimType(AnimType type)
    {
        if (animNode == null)
        {
            return;
        }
            
        switch( type )
        {
            case AnimType.DEATH:
                // first spawn a shredded 
                GameObject snd = GameObject.Instantiate(airSplosionTemplate) as GameObject;
                snd.rigidbody.velocity = follower.speed*follower.speedScale*transform.forward;
                snd.transform.position = transform.position;
                snd.transform.rotation = transform.rotation;
                snd.transform.localScale = transform.localScale;
                if (snd.transform != null && snd.transform.GetChild(0) != null && snd.transform.GetChild(0).animation != null)
                {
                    foreach (AnimationState state in snd.transform.GetChild(0).animation)
                    {
                        state.normalizedSpeed = 0.4f;
                    }
                }
                break;
                
            case AnimType.WALK:
                lastAnimation = walkAnimations[UnityEngine.Random.Range(0, walkAnimations.Length)];
                break;
                
        }
        
        // Looped clips start at a random normalized time, so pilots started together do not
        // animate in step.
        if (lastAnimation != null && animNode != null)
        {
            animNode.CrossFade(lastAnimation.AnimationClipName, 0.5f);
            if ( lastAnimation.IsLoopedAnimation == true )
            {
                setAnimSpeedFactor();
                
                animNode[lastAnimation.AnimationClipName].normalizedTime = UnityEngine.Random.value;
            }
        }
    }
    
    /// <summary>
    /// Same ratio as in Update but without animSpeedScale and applied only to the current clip:
    /// speed 10, clip length 2 s and distance 10 give a factor of 2.
    /// </summary>
    public void setAnimSpeedFactor()
    {
        if ((lastAnimation != null) && 
            (lastAnimation.IsLoopedAnimation == true) && 
             lastAnimation.ApplySpeedScale == true)
        {
            float normalizedTime = ((follower.Speed*animNode[lastAnimation.AnimationClipName].length) / lastAnimation.ClipMovementDistance);
            animNode[lastAnimation.AnimationClipName].speed = normalizedTime;
        }
    }
    
    /// <summary>
    /// Reads the field state, which the State setter has already set to newState.
    /// </summary>
    protected void onStateChange(AI_STATE newState, AI_STATE oldState)
    {
        if (follower == null)
        {
            follower = GetComponent<PathFlier>();
        }
        
        // SEEKING keeps the current path and only arranges for its completion to start the exit.
        if (state == AI_STATE.SEEKING)
        {
            playAnimType(AnimType.WALK);
            CompletionCallback = PathCompletionCallback.SeekPathComplete;
        }
        else if (state == AI_STATE.CHASING)
        {
        }
        else if (state == AI_STATE.GOTO_EXIT)
        {
            // Climbs 300 units straight up from the current spot, for example from (10, 50, 0) to
            // (10, 350, 0).
            follower.Goto(transform.position+new Vector3(0.0f,300.0f,0.0f));
            CompletionCallback = PathCompletionCallback.ExitPathComplete;
        }
        else if (state == AI_STATE.SEEK_RUNNER)
        {
            if (oldState != newState)
            {
                playAnimType(AnimType.WALK);
            }
        }
        else if (state == AI_STATE.SEEK_JAR)
        {
            if (oldState != newState)
            {
                playAnimType(AnimType.WALK);
            }
        }
        else if (state == AI_STATE.DEAD)
        {
            if (oldState != newState)
            {
                playAnimType(AnimType.DEATH);
                // A null path stops the follower, and clearing the callback keeps a later
                // completion from starting the exit.
                follower.Goto((Vector3[])null);
                CompletionCallback = PathCompletionCallback.NONE;
            }
        }
    }
    
    /// <summary>
    /// The setter always calls onStateChange, even for the same value, so setting GOTO_EXIT again
    /// recomputes the climb target and setting SEEKING picks a new walk clip.
    /// </summary>
    public AI_STATE State
    {
        get { return state; }
        set 
        {
            AI_STATE oldState = state;
            state = value;
            onStateChange(state, oldState);
        }
    }
    
    /// <summary>
    /// Sets the state without animation, path or callback changes.
    /// </summary>
    public AI_STATE StateNoStateChange
    {
        set { state = value; }
    }
    
    /// <summary>
    /// Pings once more so a target now within pickup range is grabbed, flips the sign of pitch and
    /// roll (x at 20 degrees becomes -20), and then exits whether or not anything was caught.
    /// </summary>
    protected void OnChasePathComplete()
    {
        radarPing();
        
        Vector3 euler = transform.eulerAngles;
        euler.x *= -1.0f;
        euler.z *= -1.0f;
        transform.eulerAngles = euler;
        
        State = AI_STATE.GOTO_EXIT;
    }
    
    protected void OnSeekPathComplete()
    {
        State = AI_STATE.GOTO_EXIT;
    }
    
    protected void OnExitPathComplete()
    {
        GameState.Instance.exitUnit(this.gameObject);
    }
    
    /// <summary>
    /// For every child on every attach point, a civilian is marked captured for good and a
    /// collectable is reported to GameState as exited; a child with both components gets both
    /// calls.
    /// </summary>
    public void onExit()
    {
        if( civilianAttachPoints != null )
        {
            for ( int i = 0; i < civilianAttachPoints.Length; ++i )
            {
                foreach ( Transform child in civilianAttachPoints[i])
                {
                    AICivilian civ = child.GetComponent<AICivilian>();
                    if (civ != null)
                    {
                        civ.OnCapturedForever();
                    }

                    ResourceCollectable resCol = child.GetComponent<ResourceCollectable>();
                    if( resCol != null )
                    {
                        GameState.Instance.exitResource( resCol );
                    }
                }
            }
        }        
    }

    /// <summary>
    /// The order matters: DEAD is set first so the death debris uses the current speed, then the
    /// follower is stopped, the weapon removed and the cargo released before all renderers are
    /// hidden.
    /// </summary>
    public void onKilled()
    {
        State = AI_STATE.DEAD;

        // slow down...
        PathFlier follower = GetComponent<PathFlier>();
        follower.speed = 0.0f;
        
        // detach the visual weapon...
        if( attach_aimPoint != null ) { UnityEngine.Object.Destroy( attach_aimPoint.gameObject ); attach_aimPoint = null; }  

        // Cargo goes through the same hand-off as a successful exit.
        DropCivilians();       

        if (deathVocalizations != null && deathVocalizations.Length > 0)
        {
            deathVocalizations[UnityEngine.Random.Range(0, deathVocalizations.Length)].Play();
        }
        
        Renderer [] renderers = GetComponentsInChildren<Renderer>();
        foreach (Renderer renderer in renderers)
        {
            renderer.enabled = false;
        }
    }
    
    /// <summary>
    /// Spawns a crate at the unit's pose only when overrideResourceValue supplied a definition with
    /// a positive value.
    /// </summary>
    public void onKilledFinish()
    {
        // drop a resource crate...
        if (resourceDefinition != null && resourceValue > 0.0f)
        {
            GameState.Instance.ReportResourceSpawnRequest( resourceValue, resourceDefinition, transform.position, transform.rotation ); 
        }
    }

    /// <summary>
    /// Uses the first empty attach point. If the object has no AICivilian nothing is picked up, and
    /// nothing happens when every point is full.
    /// </summary>
    public void AcquireCivilian( GameObject civilianDude )
    {
        if (civilianAttachPoints == null)
        {
            return;
        }

        for ( int i = 0; i < civilianAttachPoints.Length; ++i )
        {
            if (civilianAttachPoints[i].childCount == 0)
            {
                AICivilian civ = civilianDude.GetComponent<AICivilian>();
                if (civ != null)
                {
                    civ.PickUp( this.gameObject, civilianAttachPoints[i] );
                    // After a pickup the unit heads for the exit, gets a priority bump on its
                    // Destructable and takes the civilian's display name.
                    State = AI_STATE.GOTO_EXIT;
                    this.GetComponent<Destructable>().AddPriorityBump();
                    
                    // hack to support raid loot logging
                    this.GetComponent<Character>().unitDisplayName = civ.GetComponent<Character>().unitDisplayName;
                    
                    return;
                }
            }
        }
    }

    public void DropCivilians()
    {
        if (civilianAttachPoints == null)
        {
            return;
        }
        
        onExit();
    }
    
    /// <summary>
    /// Objects whose grandparent holds an AIRaider or AIPilot are skipped, since that means they
    /// already sit on a carrier's attach point.
    /// </summary>
    public void AcquireCollectableResource( GameObject collectableResource )
    {
        if (civilianAttachPoints == null)
        {
            return;
        }

        if (collectableResource.transform.parent != null && collectableResource.transform.parent.parent != null &&
            (collectableResource.transform.parent.parent.GetComponent<AIRaider>() != null 
          || collectableResource.transform.parent.parent.GetComponent<AIPilot>() != null ))
        {
            // we already have it... 
            return;
        }

        string [] pilotChatter = new string[]
        {
            "Leader Bieber: I'm flying!  I'm flying!!",
            "Leader Bieber: (expletive)  I'm so high right now."
        };

        // Same first-empty-slot rule as AcquireCivilian; a successful pickup also queues one of
        // the two chatter lines at random on the HUD.
        for ( int i = 0; i < civilianAttachPoints.Length; ++i )
        {
            if (civilianAttachPoints[i].childCount == 0)
            {
                ResourceCollectable civ = collectableResource.GetComponent<ResourceCollectable>();
                if (civ != null)
                {
                    civ.PickUp( this.gameObject, civilianAttachPoints[i] );
                    State = AI_STATE.GOTO_EXIT;
                    this.GetComponent<Destructable>().AddPriorityBump();
                    
                    HudInterface.Instance.showMessageQueued(pilotChatter[UnityEngine.Random.Range(0,pilotChatter.Length)], HudInterface.MessageDialogColor, 4, 6.0f);
                    return;
                }
            }
        }
    }
    
    /// <summary>
    /// Targets more than 80 degrees off the radar's facing count as blocked without casting.
    /// Otherwise the line is cast both ways against build-site, path and terrain layers, because a
    /// cast starting inside a collider does not report that collider.
    /// </summary>
    protected bool LOSIsBlocked( Vector3 targetPos )
    {
        bool blocked = false;
        
        if (Quaternion.Angle(attach_radar.rotation, Quaternion.LookRotation(targetPos-attach_radar.position)) > 80.0f)
        {
            return true;
        }
        
        RaycastHit hitInfo;
        blocked |= Physics.Linecast( attach_radar.position, targetPos, out hitInfo, Layers.MASK_BUILDSITE|Layers.MASK_PATH|Layers.MASK_TERRAIN );
        if (!blocked)
        {
            blocked |= Physics.Linecast( targetPos, attach_radar.position, out hitInfo, Layers.MASK_BUILDSITE|Layers.MASK_PATH|Layers.MASK_TERRAIN );
        }
                
        return blocked;
    }
}
