/*
 * Drives a player-team soldier through a state machine of dropping, seeking, firing and
 * extracting. Setting State runs onStateChange, which sets the PathFollower speed scale, the
 * animation and the destination. The CompletionCallback setter then binds one of the private
 * handlers, so reaching the end of a path leads into a new state. While firing, Update re-targets
 * every frame. Its scan, state switches, damage and extraction check otherwise run only when
 * radarPingTimer runs out, once per RADAR_PING_INTERVAL. Store, Load and PostLoad persist the
 * state, owner, timer and handler choice, and PostLoad must follow Load to rebind the handler on
 * the follower.
 */
using UnityEngine;

[RequireComponent(typeof(ObjectSerializer))]
[RequireComponent(typeof(Character))]
[RequireComponent(typeof(PathFollower))]
public class AISoldier : MonoBehaviour
    , IPersistent
{


    /// <summary>
    /// Cached PathFollower. Start, OnDropped, onStateChange and the CompletionCallback setter all
    /// fill it, so it can be set before Start runs.
    /// </summary>
    private PathFollower follower;

    /// <summary>
    /// Store writes these members as their names and Load matches those names as exact strings, so
    /// renaming a member also means changing the comparisons in Load.
    /// </summary>
    public enum AI_STATE
    {
        IDLE = 0,
        DROPPING = 1,
        SEEKING = 2,
        FIRING = 3,
        EXTRACTING = 4
    }


    /// <summary>
    /// Per-clip settings read by playAnimType. A looped clip starts at a random time, and with
    /// ApplySpeedScale its playback speed is tied to the follower speed over ClipMovementDistance.
    /// </summary>
    [System.Serializable]
    public class AnimMetaData
    {
        public string AnimationClipName;
        public bool IsLoopedAnimation;
        public bool ApplySpeedScale;
        public float ClipMovementDistance;
    }

    public Animation animNode;
    public AnimMetaData[] idleAnimations;
    public AnimMetaData[] walkAnimations;
    public AnimMetaData[] runAnimations;
    public AnimMetaData[] firingAnimations;
    public enum AnimType
    {
        IDLE,
        WALK,
        RUN,
        FIRING
    };

    /// <summary>
    /// Radius of the OverlapSphere scan for raiders, used by both the firing branch and the seeking
    /// branch of Update.
    /// </summary>
    public float RADAR_RADIUS = 25;
    /// <summary>
    /// Value that radarPingTimer resets to; the timer counts down in deltaT units.
    /// </summary>
    public float RADAR_PING_INTERVAL = 1.0f;
    /// <summary>
    /// Checked only while hostages exist: a raider carrying humans must be within this distance to
    /// switch to FIRING. With no hostages, any raider inside RADAR_RADIUS triggers firing.
    /// </summary>
    public float FIRE_RADIUS = 25;
    /// <summary>
    /// Names which completion handler is bound. It is kept as an enum so it can be stored as text
    /// and rebound to the follower after loading.
    /// </summary>
    protected enum PathCompletionCallback
    {
        NONE,
        DropPathComplete,
        SeekPathComplete,
        ExtractionPathComplete
    }

    /// <summary>
    /// Multipliers written into follower.speedScale: walk while dropping, run while seeking or
    /// extracting. Firing sets the scale to zero instead.
    /// </summary>
    public float walkSpeedScale = 1.0f;
    public float runSpeedScale = 2.0f;
    /// <summary>
    /// Fraction of the yaw error corrected per step in rotateYawJoint, multiplied by deltaT and
    /// clamped to 0..1. maxYawSpeed caps each step at maxYawSpeed*deltaT degrees.
    /// </summary>
    public float targettingRotationGain = 1.0f;
    public float maxYawSpeed = 40.0f;

    /// <summary>
    /// Applied on each fire tick: FIRE_DAMAGE and SHIELD_DAMAGE go to Destructable.Damage, and
    /// SLOW_DAMAGE goes to SlowDamage with 2.0 as its second argument.
    /// </summary>
    public float FIRE_DAMAGE = 10;
    public float SHIELD_DAMAGE = 10;
    public float SLOW_DAMAGE = 10;

    /// <summary>
    /// Layer filter for both OverlapSphere scans. Only colliders on these layers that also carry an
    /// AIRaider count as targets.
    /// </summary>
    public LayerMask shootAtMask;
    /// <summary>
    /// Only this transform's local yaw is turned toward the target; the soldier's root transform is
    /// not rotated here.
    /// </summary>
    public Transform yawNode;

    public AudioSource[] firingSound;
    public Transform effectsRoot;

    public AudioSource getHimVocals;
    public AudioSource gotHimVocals;
    Destructable getHimTarget;
    /// <summary>
    /// Shared by every soldier. The first soldier to fire after a Drop call starts the chatter, and
    /// the others are blocked until the next Drop resets the flag.
    /// </summary>
    static bool getHimVocalsPlayed = false;

    /// <summary>
    /// Read from the save group as "owner" and written back only when it is not null.
    /// </summary>
    string ownerName = null;
    /// <summary>
    /// Starts at 0, so the first Update runs a radar tick immediately.
    /// </summary>
    float radarPingTimer;

    protected PathCompletionCallback pathCompletionCallback = PathCompletionCallback.NONE;


    /// <summary>
    /// Starts as DROPPING. Start calls onStateChange, which applies the initial state's speed,
    /// animation and completion handler.
    /// </summary>
    protected AI_STATE state = AI_STATE.DROPPING;
    private static float PICKUP_RADIUS = 4.0f;
    /// <summary>
    /// Every assignment reruns onStateChange, even when the value is unchanged, so it re-issues the
    /// path and rebinds the handler. Load writes the field directly, so no transition runs during
    /// loading.
    /// </summary>
    public AI_STATE State 
    {
        get { return state; }
        set
        {
            state = value;
            onStateChange();
        }
    }
    /// <summary>
    /// Maps the enum onto a method passed to follower.SetCompletionCallback, and NONE clears it.
    /// FIRING also binds SeekPathComplete, so finishing a path while firing drops the soldier back
    /// to SEEKING.
    /// </summary>
    protected PathCompletionCallback CompletionCallback
    {
        get { return pathCompletionCallback; }
        set 
        { 
            pathCompletionCallback = value;
            if (follower == null)
            {
                follower = GetComponent<PathFollower>();
            }
            switch (pathCompletionCallback)
            {
                case AISoldier.PathCompletionCallback.NONE:
                    
                    follower.SetCompletionCallback(null);
                    break;
                case AISoldier.PathCompletionCallback.SeekPathComplete:

                    follower.SetCompletionCallback(OnSeekPathComplete);
                    break;
                case AISoldier.PathCompletionCallback.DropPathComplete:

                    follower.SetCompletionCallback(OnDropPathComplete);
                    break;
                case AISoldier.PathCompletionCallback.ExtractionPathComplete:

                    follower.SetCompletionCallback(OnExtractionPathComplete);
                    break;
            }
             
        }
    }

    // Save personal data
    public bool Store(NVStore.NGroup toGroup)
    {
        // Enums are written out as their names, and owner is written only when it is set.
        toGroup.AddValue("state", state.ToString());
        if (ownerName != null)
            toGroup.AddValue("owner", ownerName);
        toGroup.AddValue("radarPingTimer", radarPingTimer);
        toGroup.AddValue("pathCompletionCallback", pathCompletionCallback.ToString());

        return true;
    }

    //load personal data
    public bool Load(NVStore.NGroup fromGroup)
    {
        // Text that is missing or not recognised leaves state at its current value, which is
        // DROPPING for a fresh component.
        string _state = fromGroup.GetValue("state");
        if (_state != null)
        {
            if (_state.CompareTo("DROPPING") == 0)
                state = AI_STATE.DROPPING;
            else if (_state.CompareTo("SEEKING") == 0)
                state = AI_STATE.SEEKING;
            else if (_state.CompareTo("FIRING") == 0)
                state = AI_STATE.FIRING;
            else if (_state.CompareTo("EXTRACTING") == 0)
                state = AI_STATE.EXTRACTING;
            else if (_state.CompareTo("IDLE") == 0)
                state = AI_STATE.IDLE;
        }


        // Unlike state, this value is used without a null check, so the saved group must contain
        // it; Store always writes it.
        string _pathCompletionCallback = fromGroup.GetValue("pathCompletionCallback");
        if (_pathCompletionCallback.CompareTo("NONE") == 0)
            pathCompletionCallback = PathCompletionCallback.NONE;
        else if (_pathCompletionCallback.CompareTo("SeekPathComplete") == 0)
            pathCompletionCallback = PathCompletionCallback.SeekPathComplete;
        else if (_pathCompletionCallback.CompareTo("DropPathComplete") == 0)
            pathCompletionCallback = PathCompletionCallback.DropPathComplete;
        else if (_pathCompletionCallback.CompareTo("ExtractionPathComplete") == 0)
            pathCompletionCallback = PathCompletionCallback.ExtractionPathComplete;

        // Load only restores fields. The handler is not bound to the follower until PostLoad runs.
        ownerName = fromGroup.GetValue("owner");
        radarPingTimer = fromGroup.GetValueFloat("radarPingTimer", 0);
        return true;
    }

    /// <summary>
    /// Reassigns through the property so that its setter rebinds the follower's handler; the setter
    /// also fetches the follower if it is still null.
    /// </summary>
    public void PostLoad()
    {
        CompletionCallback = pathCompletionCallback;
    }


    // Use this for initialization
    void Start()
    {
        // Applies the current state again: for DROPPING that means walk speed, the walk animation
        // and the drop handler.
        follower = GetComponent<PathFollower>();
        onStateChange();

    }



    /// <summary>
    /// Per-frame step from Config.ToTimestep. It is reused by rotateYawJoint and by the radar
    /// countdown.
    /// </summary>
    public float deltaT;

    // Update is called once per frame
    void Update()
    {
        deltaT = Config.ToTimestep(Time.deltaTime);


        // The tracer line stays visible for 3 Update calls: firing sets lineRenderTicksLeft to 3,
        // and the line is disabled when the count reaches 0.
        if (lineRenderTicksLeft > 0)
        {
            if (--lineRenderTicksLeft == 0)
            {
                if (effectsRoot != null)
                {
                    LineRenderer lineRender = effectsRoot.GetComponent<LineRenderer>();
                    if (lineRender != null)
                    {
                        lineRender.enabled = false;
                    }
                }
            }
        }

        // Only the FIRING branch sets target, and damage needs both FIRING and a target. A soldier
        // that switches to FIRING during the seek scan therefore fires on a later frame at the
        // earliest.
        GameObject target = null;
        if (state == AISoldier.AI_STATE.FIRING)
        {
            // we're firing. Make sure we have waypoint set onto the enemy
            bool captiveFirst = true;
            GameObject[] hostageTargets = GameObject.FindGameObjectsWithTag("CapturedHumans");
            if (hostageTargets == null || hostageTargets.Length == 0)
            {
                hostageTargets = GameObject.FindGameObjectsWithTag("Raiders");
                captiveFirst = false;
            }
            if (hostageTargets != null && hostageTargets.Length > 0)
            {
                // The waypoints are the positions of every hostage or raider. They are re-sent to
                // the follower each frame while firing, so the path follows targets that move.
                Vector3[] waypoints = new Vector3[hostageTargets.Length];
                for (int i = 0; i < hostageTargets.Length; i++)
                {
                    waypoints[i] = hostageTargets[i].transform.position;
                }

                follower.Goto(waypoints);

            }
            // release prisoners if dont, go home
            Collider[] nearByObjects = Physics.OverlapSphere(transform.position, RADAR_RADIUS, shootAtMask);
            foreach (Collider collider in nearByObjects)
            {
                AIRaider target_raider = collider.gameObject.GetComponent<AIRaider>();
                if (target_raider != null)
                {
                    if (!captiveFirst || target_raider.IsCarryingHumans)
                    {
                        target = target_raider.gameObject;
                        break;
                    }
                }
            }

            // No qualifying raider is in radar range, so the soldier falls back to SEEKING and
            // skips the radar tick this frame.
            if (target == null)
            {
                State = AI_STATE.SEEKING;
                return;
            }
            else
            {
                rotateYawJoint(target.transform);
            }

        }

        // only ping the radar every so often...
        radarPingTimer = radarPingTimer - deltaT;
        if (radarPingTimer > 0) return;
        radarPingTimer = RADAR_PING_INTERVAL;


        Vector3 pos = transform.position;
        // Destroy takes effect at the end of the frame, so the rest of this tick still runs.
        if (pos.y < -100)
            Destroy(gameObject);

        if (state == AI_STATE.SEEKING)
        {
            // we're seeking. Make sure we have waypoint set onto the enemy
            bool captiveFirst = true;
            GameObject[] hostageTargets = GameObject.FindGameObjectsWithTag("CapturedHumans");
            if (hostageTargets == null || hostageTargets.Length == 0)
            {
                hostageTargets = GameObject.FindGameObjectsWithTag("Raiders");
                captiveFirst = false;
            }
            if (hostageTargets != null && hostageTargets.Length > 0)
            {
                Vector3[] waypoints = new Vector3[hostageTargets.Length];
                for (int i = 0; i < hostageTargets.Length; i++)
                {
                    waypoints[i] = hostageTargets[i].transform.position;
                }

                follower.Goto(waypoints);

            }
            else
            {
                // There are neither hostages nor raiders, so the soldier heads back to extract.
                State = AI_STATE.EXTRACTING;
            }
            // release prisoners if dont, go home
            Collider[] nearByRaiders = Physics.OverlapSphere(transform.position, RADAR_RADIUS, shootAtMask);
            foreach (Collider collider in nearByRaiders)
            {
                AIRaider target_raider = collider.gameObject.GetComponent<AIRaider>();
                if (target_raider != null)
                {
                    // With hostages present, a raider must carry humans and be within FIRE_RADIUS.
                    // Without hostages, any raider inside RADAR_RADIUS triggers FIRING.
                    if (!captiveFirst || (target_raider.IsCarryingHumans && Vector3.Distance(this.transform.position, target_raider.transform.position) <= FIRE_RADIUS))
                    {
                        State = AI_STATE.FIRING;
                        break;
                    }
                }
            }
        }

        // Damage is applied once per radar tick, not once per frame, so RADAR_PING_INTERVAL sets
        // the firing rate.
        if (state == AI_STATE.FIRING && target != null)
        {
            Destructable destructable = target.GetComponent<Destructable>();
            if (destructable != null)
            {
                // hit it!
                destructable.Damage(FIRE_DAMAGE, SHIELD_DAMAGE, GameState.Instance.playerTeam, transform.position);
                destructable.SlowDamage(SLOW_DAMAGE, 2.0f);
                // The firing clip, particles and tracer line are shown only when at least one
                // firing sound is assigned.
                if (firingSound != null && firingSound.Length > 0)
                {
                    firingSound[Random.Range(0, firingSound.Length)].Play();
                    animNode.Play(firingAnimations[Random.Range(0, firingAnimations.Length)].AnimationClipName);

                    if (effectsRoot != null)
                    {
                        foreach (Transform child in effectsRoot)
                        {
                            ParticleSystem ps = child.GetComponent<ParticleSystem>();
                            if (ps != null)
                            {
                                ps.Play();
                            }
                        }


                        //determine target position and tics to last.
                        Transform targetXform = target.transform;
                        // The tracer aims at the raider's attach_aimPoint when it has one, and at
                        // its root transform otherwise.
                        AIRaider targetAIRaider = target.GetComponent<AIRaider>();
                        if (targetAIRaider != null && targetAIRaider.attach_aimPoint != null)
                        {
                            targetXform = targetAIRaider.attach_aimPoint;
                        }

                        LineRenderer lineRender = effectsRoot.GetComponent<LineRenderer>();
                        lineRender.enabled = true;
                        lineRender.SetPosition(0, lineRender.transform.position);
                        lineRender.SetPosition(1, targetXform.position);
                        lineRenderTicksLeft = 3;
                    }



                }

                // Stores the target for the chatter coroutine, which polls it until the target
                // dies.
                if (!getHimVocalsPlayed)
                {
                    StartCoroutine("getHimRadioChatter");
                    getHimVocalsPlayed = true;
                    //mayday!
                    getHimTarget = destructable;
                }
            }

        }

        // Each tick while extracting either removes the soldier or re-enters EXTRACTING.
        // Re-entering re-issues the path and plays the extract sound again.
        if (state == AI_STATE.EXTRACTING)
        {
            // we're extracting. make sure we recognize when we hit the dropship itself
            destroyIfNearDropship();

        }
    }

    /// <summary>
    /// Turns yawNode about its local Y axis toward the target's heading, using a proportional gain
    /// and a rate limit. Atan2(x, z) measures the heading from +Z toward +X in degrees, the same
    /// convention as a Y euler angle.
    /// </summary>
    protected void rotateYawJoint(Transform targetPosition)
    {
        Vector3 targetDir= targetPosition.position-transform.position;

        float targetAngle = Mathf.Atan2(targetDir.x, targetDir.z) / 3.14159f * 180.0f;

        float desiredYaw = targetAngle;

        float targetGain_asScale = targettingRotationGain * deltaT;

        targetGain_asScale = Mathf.Clamp(targetGain_asScale, 0.0f, 1.0f);

        Vector3 yawEuls = yawNode.localEulerAngles;
        // localEulerAngles returns a value from 0 to 360, so the raw error can fall below -180,
        // and one wrap brings it back into range. Example: current 350 and desired -20 give -370,
        // which wraps to -10.
        float currentYaw = yawEuls.y;

        float yawError = (desiredYaw - currentYaw);
        if (yawError < -180.0f)
        {
            yawError = yawError + 360.0f;
        }
        else if (yawError >= 180.0f)
        {
            yawError = yawError - 360.0f;
        }

        if (yawError < -180.0f)
        {
            Debug.LogError("yawError < -180.0f");
        }
        else if (yawError > 180.0f)
        {
            Debug.LogError("yawError > 180.0f");
        }

        // Example: an error of -10 with a gain step of 0.5 gives -5. That value is then clamped to
        // plus or minus maxYawSpeed*deltaT, which is 40 at deltaT 1.
        float actualYawChange = yawError * targetGain_asScale;
        actualYawChange = Mathf.Clamp(actualYawChange, -maxYawSpeed * deltaT, maxYawSpeed * deltaT);

        currentYaw += actualYawChange;
        if (currentYaw < -180.0f)
        {
            currentYaw += 360.0f;
        }
        else if (currentYaw >= 180.0f)
        {
            currentYaw -= 360.0f;
        }
        yawEuls.y = currentYaw;


        yawNode.localEulerAngles = yawEuls;
    
    }
    /// <summary>
    /// Passes a time skip to the follower only; state timers and animation are not advanced.
    /// </summary>
    public void advanceTime(float howMuch)
    {
        follower.advanceTime(howMuch);
    }

    /// <summary>
    /// Resets speedScale to 1 first, so IDLE keeps that value. Every other state then sets its own
    /// speed, animation, destination and completion handler. DROPPING keeps the waypoints set by
    /// OnDropped and only binds the drop handler.
    /// </summary>
    private void onStateChange()
    {
        if (follower == null)
        {
            follower = GetComponent<PathFollower>();
        }
        follower.speedScale = 1.0f;

        if (state == AI_STATE.DROPPING)
        {
            follower.speedScale = walkSpeedScale;
            playAnimType(AnimType.WALK);
            CompletionCallback = PathCompletionCallback.DropPathComplete;
            
        }
        else if (state == AI_STATE.SEEKING)
        {
            follower.speedScale = runSpeedScale;
            playAnimType(AnimType.RUN);
            //look for humans
            follower.Goto("Raiders");
            CompletionCallback = PathCompletionCallback.SeekPathComplete;
            

        }
     	if (state == AI_STATE.FIRING)
        {
            // A zero speed scale holds the soldier in place, while its path still points at the
            // targets.
            follower.speedScale = 0;   
            playAnimType(AnimType.FIRING);
            CompletionCallback = PathCompletionCallback.SeekPathComplete;
        }
     
       if (state == AI_STATE.EXTRACTING)
        {
            // walk back to the dropship.  
            follower.speedScale = runSpeedScale;
            playAnimType(AnimType.RUN);
            // Goes to the dropship's alignPoint when an object is tagged Dropship, and to "Exit"
            // otherwise.
            GameObject dropship = GameObject.FindGameObjectWithTag("Dropship");
            if (dropship != null)
            {
                AIDropship ai = dropship.GetComponent<AIDropship>();
                Vector3 waypoint = ai.alignPoint.position;
            follower.Goto(waypoint);
                
            }
            else
            {
                follower.Goto("Exit");
            }
            CompletionCallback = PathCompletionCallback.ExtractionPathComplete;


            // The extract sound plays on every entry to EXTRACTING, and destroyIfNearDropship can
            // cause such entries repeatedly.
            GameObject shipHost = GameObject.FindGameObjectWithTag("Dropship");
            if (shipHost != null)
            {
                AIDropship host = shipHost.GetComponent<AIDropship>(); 
                if (host != null)
                {
                    host.playExtractSound();
                }
            }
         
        }
    }
 


    /// <summary>
    /// The end of a seek path and the end of a drop path both lead to SEEKING, which re-issues the
    /// raider path.
    /// </summary>
    private void OnSeekPathComplete()
    {
        State = AI_STATE.SEEKING;
    }

    private void OnDropPathComplete()
    {
        State = AI_STATE.SEEKING;
    }

    private void OnExtractionPathComplete()
    {
        destroyIfNearDropship();
    }

    /// <summary>
    /// Measures distance in the horizontal plane only, with y set to zero. Under 16 units,
    /// CharacterManager removes the character; farther away, the soldier re-enters EXTRACTING. With
    /// no dropship present, the soldier is removed at once.
    /// </summary>
    private void destroyIfNearDropship()
    {
        GameObject shipHost = GameObject.FindGameObjectWithTag("Dropship");
        if (shipHost != null)
        {
            AIDropship host = shipHost.GetComponent<AIDropship>();
            Vector3 dir = host.alignPoint.position - transform.position;
            dir.y =0;
            if (dir.magnitude < 16)
                CharacterManager.Instance.DestroyCharacter(gameObject);
            else State = AI_STATE.EXTRACTING;
        }
        else //no need to live...
            CharacterManager.Instance.DestroyCharacter(gameObject);
    }


    /// <summary>
    /// Picks a random clip from the array for the given type. The integer Random.Range excludes its
    /// upper bound, so each array must contain at least one entry.
    /// </summary>
    public void playAnimType(AnimType type)
    {
        AnimMetaData toPlay = null;
        switch (type)
        {
            case AnimType.IDLE:
                toPlay = idleAnimations[Random.Range(0, idleAnimations.Length)];
                break;
            case AnimType.RUN:
                toPlay = runAnimations[Random.Range(0, runAnimations.Length)];
                break;
            case AnimType.WALK:
                toPlay = walkAnimations[Random.Range(0, walkAnimations.Length)];
                break;
            case AnimType.FIRING:
                toPlay = firingAnimations[Random.Range(0, firingAnimations.Length)];   
                break;
        }

        if (toPlay == null)
        {//what are you smoking?
            return;
        }
        else if (toPlay.IsLoopedAnimation)
        {
            if (lastAnim == type)
            {//already going
                return;
            }
        }

        lastAnim = type;
        

        if (animNode != null)
        {
            animNode.CrossFade(toPlay.AnimationClipName, 0.3f);
            if (toPlay.IsLoopedAnimation)
            {
                // A random start time keeps soldiers playing the same loop out of step with each
                // other.
                animNode[toPlay.AnimationClipName].time = Random.value * animNode[toPlay.AnimationClipName].length;
                if (toPlay.ApplySpeedScale)
                {
                    // speed = follower.Speed * length / ClipMovementDistance. Example: a clip 1 s
                    // long that covers 2 units, at follower speed 4, gives a speed of 2.
                    animNode[toPlay.AnimationClipName].speed = follower.Speed *
                        (animNode[toPlay.AnimationClipName].length / toPlay.ClipMovementDistance);
                }
            }

        }

    }

    /// <summary>
    /// Defaults to IDLE, the first enum value, so a looped idle request made before any other
    /// animation is skipped.
    /// </summary>
    AnimType lastAnim;

    //called by other objects before and after changing the pathfinding pathways.
    public void OnPathingDirty()
    {
        // Reapplies the current state so that its path is requested again. BuildSite calls this on
        // every soldier when a site is occupied or freed.
        onStateChange();
    }

    int lineRenderTicksLeft = 0;

    /// <summary>
    /// Plays "get him" after one second, then polls every second until the target is gone or dead,
    /// and then plays "got him". getHimTarget is assigned right after StartCoroutine, and the first
    /// yield means the coroutine does not read it before then.
    /// </summary>
    System.Collections.IEnumerator getHimRadioChatter()
    {
        yield return new WaitForSeconds(1f);
        getHimVocals.Play();
        yield return new WaitForSeconds(1f);
        while (getHimTarget != null && !getHimTarget.IsDead)
        {
            yield return new WaitForSeconds(1f);
        }
        gotHimVocals.Play();
    }

    /// <summary>
    /// Sets the waypoints before State, so the DROPPING transition walks this path. The end of the
    /// path calls OnDropPathComplete, which moves the soldier to SEEKING.
    /// </summary>
    protected void OnDropped(Vector3[] waypoints)
    {
        follower = GetComponent<PathFollower>();
        follower.SetWaypoints(waypoints);
        State = AI_STATE.DROPPING;
    }

/// <summary>
/// Resets the shared chatter flag, spawns the character on the player team through
/// CharacterManager, then hands the waypoints to it. The prefab must carry an AISoldier.
/// </summary>
public static GameObject Drop(string prefabBase, Vector3 location, Quaternion orientation, Vector3[] waypoints)
    {
        getHimVocalsPlayed = false;
        GameObject obj = CharacterManager.Instance.SpawnCharacter(prefabBase, location, orientation, GameState.Instance.playerTeam);
        obj.GetComponent<AISoldier>().OnDropped(waypoints);
        return obj;
    }
}
