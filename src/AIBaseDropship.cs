/*
 * Flies a dropship through a fixed sequence: it lands, turns toward a target heading, slides
 * forward to the spot where it was called, and hovers while releasing troopers 0.7 seconds apart.
 * It then takes off and removes itself. Update advances the AIState machine each frame, and each
 * assignment through State runs OnStateChange, which starts the animations, sounds, camera shake
 * and timed radio chatter for the new state. Subclasses decide the heading, what each drop spawns,
 * when to leave and how to recall troops. Store and Load save the state, clip positions and
 * counters, and PostLoad re-seeks the landing clip and replays the current state's entry effects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public abstract class AIBaseDropship : MonoBehaviour, IPersistent
{
    /// <summary>
    /// Only its parent is read: ALIGNING converts dropLocation into that parent's local space and
    /// uses the y coordinate as the distance still to cover.
    /// </summary>
    public Transform alignPoint;
    public Transform[] spawnPath;
    public Animation  animNode;
    /// <summary>
    /// Yaw in degrees that ROTATING turns toward; GenerateTargetRotation sets it when landing
    /// starts, and it is saved with the rest of the state.
    /// </summary>
    protected float targetRotation;
    /// <summary>
    /// HOVERING calls SpawnDrop once per tick until prefabCounter reaches this length, so the
    /// array's length sets how many drops a landing makes.
    /// </summary>
    public string[] trooperPrefabs;
    public AudioSource deploySound;
    public AudioSource extractSound;
    public AudioSource hoverSound;
    public AudioSource turbineSound;
    public AudioSource airExhaustSound;
    public AudioSource entryVocals;
    public AudioSource clearedVocals;
    public AudioSource rogerVocals;
    public AudioSource noOneLeftVocals;
    public AudioSource waitForMovementVocals;
    public AudioSource movementRightThereVocals;
    public AudioSource engageVocals;
    public AudioSource bugOutVocals;

    public enum AIState
    {
        LANDING,
        ROTATING,
        ALIGNING,
        HOVERING,
        TAKEOFF
    };
    /// <summary>
    /// Load is the only place that writes this field directly; everywhere else goes through State
    /// so the entry effects run.
    /// </summary>
    protected AIState aiState;

    /// <summary>
    /// Counts down in every state but TAKEOFF. When it reaches zero RecallSpawns runs once and the
    /// value is held at 0, so a starting value of 0 or less turns the recall off.
    /// </summary>
    public float timeToBingo = 30.0f;
    
    protected Vector3 dropLocation;
    /// <summary>
    /// Index of the next trooper to release; BeginDescent resets it to 0.
    /// </summary>
    protected int prefabCounter;
    /// <summary>
    /// Seconds until the next drop while hovering; it starts at 0, so the first drop comes on the
    /// first hovering frame.
    /// </summary>
    protected float timeUntilSpawn;

    /// <summary>
    /// These keep each chatter sequence to one play per dropship; Store does not save them.
    /// </summary>
    protected bool noOneLeftPlayed;
    protected bool waitForMovementPlayed;

    public AIState State
    {
        get
        {
            return aiState;
        }
        // Every assignment reruns OnStateChange, even one that sets the current value, so assign
        // only on a real transition.
        set
        {
            aiState = value;
            OnStateChange();
        }
    }

    public void OnEnable()
    {
        // The strike team button stays disabled while a dropship is active; OnDisable turns it
        // back on.
        HudInterface.Instance.strikeTeamButton.GetComponent<UIImageButtonExt>().EnabledState = false;
    }

    public void OnDisable()
    {
        // The HUD is checked first because it may already be gone when this component is disabled.
        if(HudInterface.InstanceOrNull != null && HudInterface.Instance.strikeTeamButton != null)
        {
            HudInterface.InstanceOrNull.strikeTeamButton.GetComponent<UIImageButtonExt>().EnabledState = true;
        }
    }

    #region IPersistent
    public bool Store( NVStore.NGroup toGroup )
    {
        // The state is saved as its enum name, and Load maps the same five names back.
        toGroup.AddValue( "aiState", this.aiState.ToString() );
        if ( this.animNode != null )
        {
            NVStore.NGroup animations = toGroup.AddGroup( "animations" );
            // One group per clip, keyed by clip name, so Load can find each clip again by name.
            foreach ( AnimationState anim in this.animNode )
            {
                NVStore.NGroup state = animations.AddGroup( anim.clip.name );
                state.AddValue( "time", anim.time );
                state.AddValue( "weight", anim.weight );
            }
        }
        NVStore.NGroup drop = toGroup.AddGroup( "dropLocation" );
        drop.AddValue( "x", this.dropLocation.x );
        drop.AddValue( "y", this.dropLocation.y );
        drop.AddValue( "z", this.dropLocation.z );
        toGroup.AddValue( "timeToBingo", this.timeToBingo );
        toGroup.AddValue( "targetRotation", this.targetRotation );

        toGroup.AddValue( "prefabCounter", this.prefabCounter );
        toGroup.AddValue( "timeUntilSpawn", this.timeUntilSpawn );



        return true;
    }

    public bool Load( NVStore.NGroup fromGroup )
    {
        string state = fromGroup.GetValue( "aiState" );
        // An unrecognised name falls through to the empty else and leaves aiState unchanged.
        if ( state.CompareTo( "LANDING" ) == 0 )
        {
            this.aiState = AIState.LANDING;
        }
        else if ( state.CompareTo( "HOVERING" ) == 0 )
        {
            this.aiState = AIState.HOVERING;
        }
        else if ( state.CompareTo( "TAKEOFF" ) == 0 )
        {
            this.aiState = AIState.TAKEOFF;
        }
        else if ( state.CompareTo( "ROTATING" ) == 0 )
        {
            this.aiState = AIState.ROTATING;
        }
        else if ( state.CompareTo( "ALIGNING" ) == 0 )
        {
            this.aiState = AIState.ALIGNING;
        }
        else
        {
        }

        if ( this.animNode != null )
        {
            // Stopping first clears whatever is already playing, so only the saved clips end up
            // active.
            this.animNode.Stop();
            NVStore.NGroup animations = fromGroup.GetGroup( "animations" );
            if ( animations != null )
            {
                HashSet<string> keys = animations.GetChildKeySet();
                foreach ( string k in keys )
                {
                    NVStore.NGroup state2 = animations.GetGroup( k );
                    // Blend activates each saved clip by name but only moves its weight over 0.1
                    // seconds, so the loop below writes the exact weight and time.
                    this.animNode.Blend( k, state2.GetValueFloat( "weight", 1.0f ), 0.1f );
                }
                foreach ( AnimationState state3 in this.animNode )
                {
                    state3.weight = animations.GetGroup( state3.name ).GetValueFloat( "weight", 1.0f );
                    state3.time = animations.GetGroup( state3.name ).GetValueFloat( "time", 0.0f );

                }
            }
        }
        // A missing timeToBingo reads as 0, which leaves the recall countdown off.
        this.timeToBingo = fromGroup.GetValueFloat( "timeToBingo", 0.0f );
        this.targetRotation = fromGroup.GetValueFloat( "targetRotation", 0.0f );
        NVStore.NGroup drop = fromGroup.GetGroup( "dropLocation" );
        if ( drop != null )
        {
            this.dropLocation = new Vector3( drop.GetValueFloat( "x", 0.0f ),
                drop.GetValueFloat( "y", 0.0f ),
                drop.GetValueFloat( "z", 0.0f ) );
        }

        this.prefabCounter = fromGroup.GetValueInt( "prefabCounter", 0 );
        this.timeUntilSpawn = fromGroup.GetValueFloat( "timeUntilSpawn", 0.0f );

        return true;
    }

    /// <summary>
    /// Every state except LANDING sets the landing clip to its end, and LANDING resumes it halfway.
    /// OnStateChange then replays that state's entry effects, including sounds and, for LANDING, a
    /// new camera shake and radio chatter.
    /// </summary>
    public void PostLoad()
    {
        if ( this.aiState == AIState.ALIGNING )
        {
            this.animNode.Play( "landing" );
            this.animNode[ "landing" ].normalizedTime = 1.0f;
        }
        else if ( this.aiState == AIState.HOVERING )
        {
            this.animNode.Play( "landing" );
            this.animNode[ "landing" ].normalizedTime = 1.0f;
        }
        else if ( this.aiState == AIState.LANDING )
        {
            this.animNode.Play( "landing" );
            this.animNode[ "landing" ].normalizedTime = 0.5f;
        }
        else if ( this.aiState == AIState.TAKEOFF )
        {
            this.animNode.Play( "landing" );
            this.animNode[ "landing" ].normalizedTime = 1.0f;
        }
        else if ( this.aiState == AIState.ROTATING )
        {
            this.animNode.Play( "landing" );
            this.animNode[ "landing" ].normalizedTime = 1.0f;
        }

        OnStateChange();
    }
    #endregion

    private void Start()
    {
        noOneLeftPlayed = false;
        waitForMovementPlayed = false;
    }

    private void Update()
    {
        // All movement and timers below scale by this converted step.
        float time = Config.ToTimestep(Time.deltaTime);

        if ( this.aiState == AIState.LANDING )
        {
            // Landing ends when the landing clip stops playing.
            if ( !this.animNode.IsPlaying( "landing" ) )
            {
                this.State = AIState.ROTATING;
            }
        }
        else if ( this.aiState == AIState.ROTATING )
        {
            //set rotation to look at the warp out point being generated.
            float   deltaRotation = ( this.targetRotation - this.transform.eulerAngles.y );
            // Wraps the difference into (-180, 180] so the ship turns the short way. With a target
            // of 10 and a current yaw of 350 the difference is -340, which becomes 20: a 20 degree
            // turn instead of 340.
            if ( deltaRotation > 180.0f )
            {
                deltaRotation = deltaRotation - 360.0f;
            }
            else if ( deltaRotation <= -180.0f )
            {
                deltaRotation += 360.0f;
            }
            // The clamp caps the turn speed, so large differences turn at a steady rate and the
            // last degrees slow down as the difference shrinks.
            deltaRotation = Mathf.Clamp( deltaRotation, -35.0f, 35.0f );
            float   delta = deltaRotation * time * 3.0f;

            Vector3 rotation = this.transform.eulerAngles;
            rotation.y += delta;
            this.transform.eulerAngles = rotation;

            // At this point the clamped value equals the true difference, so aligning starts
            // within 5 degrees of the target.
            if ( deltaRotation > -5.0f && deltaRotation < 5.0f )
            {
                this.State = AIState.ALIGNING;
            }
        }
        else if ( this.aiState == AIState.ALIGNING )
        {
            // The ship moves along its own forward axis to close the y gap to the drop location,
            // measured in the align point's parent frame.
            Vector3 match = this.alignPoint.parent.InverseTransformPoint( dropLocation );
            float deltaPos = match.y;
            deltaPos = Mathf.Clamp( deltaPos, -13.0f, 13.0f );
            float   delta = deltaPos * time * 1.5f;

            this.transform.position += delta * this.transform.forward;
            // Hovering begins once the gap is under 3 units.
            if ( deltaPos > -3.0f && deltaPos < 3.0f )
            {
                this.State = AIState.HOVERING;
            }
        }
        else if ( this.aiState == AIState.HOVERING )
        {
            // Each time the countdown passes zero it restarts at 0.7 seconds. The spawn, the
            // Raiders checks and the takeoff check all run on this same beat.
            this.timeUntilSpawn -= time;
            if ( this.timeUntilSpawn < 0.0f )
            {
                this.timeUntilSpawn = 0.7f;
                if ( this.prefabCounter < trooperPrefabs.Length )
                {
                    SpawnDrop();
                    this.prefabCounter++;
                }

                //check if there are any AI left on the ground, for the No one home call out
                GameObject[] aiz = GameObject.FindGameObjectsWithTag("Raiders");
                if(aiz == null || aiz.Length == 0 && !noOneLeftPlayed)
                {        
                    StartCoroutine("noOneLeftChatter");
                    noOneLeftPlayed = true;
                }
                
                
                // This plays once, on the first tick at which any object is tagged Raiders.
                if(aiz != null && aiz.Length > 0 && !waitForMovementPlayed)
                {
                    StartCoroutine("waitForMovementChatter");
                    waitForMovementPlayed = true;                    
                }
                
                // Takeoff is checked on every spawn tick, including ticks that just released a
                // trooper.
                if ( CheckForTakeoff() )
                {
                    this.State = AIState.TAKEOFF;
                }
            }
        }
        else if ( this.aiState == AIState.TAKEOFF )
        {
            // The dropship is removed through CharacterManager only after the takeoff clip has
            // finished.
            if ( !this.animNode.IsPlaying( "takeoff" ) )
            {
                CharacterManager.Instance.DestroyCharacter( this.gameObject );
            }
        }

        //if the bingo flag is set, do a countdown
        if ( this.aiState != AIState.TAKEOFF && this.timeToBingo > 0.0f )
        {
            this.timeToBingo -= time;
            if ( this.timeToBingo <= 0.0f )
            {
                RecallSpawns();
                // Holding the value at 0 keeps the > 0 test false, so RecallSpawns never runs
                // twice.
                this.timeToBingo = 0.0f;
            }
        }
    }

    /// <summary>
    /// The clip is not restarted while it is already playing, so repeated calls don't stack.
    /// </summary>
    public void playExtractSound()
    {
        if ( !this.extractSound.isPlaying )
        {
            this.extractSound.Play();
        }
    }

    /// <summary>
    /// Runs the entry effects for the state just set; the State setter and PostLoad both call it.
    /// </summary>
    void OnStateChange()
    {
        if ( this.aiState == AIState.LANDING )
        {
            this.OnLanding();

            this.animNode.Play( "landing" );
            this.animNode.CrossFadeQueued( "idle", 0.5f );
            GameObject camerazoneOwner = GameObject.Find( "GameCamera" );
            if ( camerazoneOwner != null )
            {
                // Adds a new shake at zero intensity and calls FadeTo(0.6, 3). Later states only
                // look up this component and fade it, so they do nothing if it was never added.
                CameraShake shaker = camerazoneOwner.AddComponent<CameraShake>();
                shaker.intensity = 0.0f;
                shaker.FadeTo( 0.6f, 3.0f );
            }

            // Coroutines here are started by name, so each string must match a coroutine method on
            // this class.
            this.StartCoroutine( "radioChatter" );


        }
        else if ( this.aiState == AIState.ROTATING )
        {
            this.airExhaustSound.Play();
            GameObject camerazoneOwner = GameObject.Find( "GameCamera" );
            if ( camerazoneOwner != null )
            {
                CameraShake shaker = camerazoneOwner.GetComponent<CameraShake>();
                if ( shaker != null )
                {
                    shaker.FadeTo( 0.3f, 2.0f );
                }
            }

        }
        else if ( this.aiState == AIState.ALIGNING )
        {
            this.airExhaustSound.Play();
        }
        else if ( this.aiState == AIState.HOVERING )
        {
            this.airExhaustSound.Play();
            if ( this.deploySound != null )
            {
                this.deploySound.Play();
            }
        }
        else if ( this.aiState == AIState.TAKEOFF )
        {


            this.animNode.CrossFade( "takeoff", 0.5f );
            this.airExhaustSound.Play();
            if ( this.extractSound != null )
            {
                // Each AudioFadeOut is attached to its sound's object with a fade time: 0.5
                // seconds for the extract sound, 3 seconds for turbine and hover.
                AudioFadeOut fader = this.extractSound.gameObject.AddComponent<AudioFadeOut>();
                fader.timeToFade = 0.5f;
            }
            this.turbineSound.Play();
            {
                AudioFadeOut fader = this.turbineSound.gameObject.AddComponent<AudioFadeOut>();
                fader.timeToFade = 3.0f;
            }
            {
                AudioFadeOut fader = this.hoverSound.gameObject.AddComponent<AudioFadeOut>();
                fader.timeToFade = 3.0f;
            }
            GameObject camerazoneOwner = GameObject.Find( "GameCamera" );
            if ( camerazoneOwner != null )
            {
                CameraShake shaker = camerazoneOwner.GetComponent<CameraShake>();
                if ( shaker != null )
                {
                    shaker.FadeTo( 0.0f, 5.0f );
                }
            }
            this.StartCoroutine( "bugOutChatter" );
        }
    }

    /// <summary>
    /// Timed landing call-outs: entry after 1 second, cleared 4 seconds later if assigned, and
    /// roger 1.5 seconds after that, 6.5 seconds in all.
    /// </summary>
    IEnumerator radioChatter()
    {
        yield return new WaitForSeconds( 1.0f );
        this.entryVocals.Play();
        yield return new WaitForSeconds( 4.0f );
        if ( clearedVocals != null )
        {
            this.clearedVocals.Play();       
        }
        yield return new WaitForSeconds( 1.5f );
        this.rogerVocals.Play();
    }

    
    
    
    /// <summary>
    /// A line waits before the next one only when it was played, so unassigned clips shorten the
    /// sequence instead of leaving gaps.
    /// </summary>
    IEnumerator waitForMovementChatter()
    {
        if(waitForMovementVocals != null)
        {
            waitForMovementVocals.Play();
            yield return new WaitForSeconds(2.0f);
        }
        if(movementRightThereVocals != null)
        {
            movementRightThereVocals.Play();
            yield return new WaitForSeconds(1.5f);
        }
        if(engageVocals != null)
        {
            engageVocals.Play();
        }        
    }
    IEnumerator noOneLeftChatter()
    {
        if(waitForMovementVocals != null)
        {
            waitForMovementVocals.Play();
            yield return new WaitForSeconds(3.0f);     
        }
        if(noOneLeftVocals)
        {	
            noOneLeftVocals.Play();            
        }        
    }
    
    IEnumerator bugOutChatter()
    {
        yield return new WaitForSeconds(0.7f);	
        if(bugOutVocals != null)
        {
            bugOutVocals.Play();
            yield return new WaitForSeconds(1.3f);
        }
        if(rogerVocals != null)
        {
            rogerVocals.Play();
        }
    }

    /// <summary>
    /// Also picks the ROTATING heading through the subclass's GenerateTargetRotation.
    /// </summary>
    private void OnLanding()
    {
        this.animNode.Play( "landing" );
        this.animNode.CrossFadeQueued( "idle", 0.5f );
        this.GenerateTargetRotation();
    }

    /// <summary>
    /// Lets subclasses remove the dropship at once, without a takeoff.
    /// </summary>
    protected void OnAbortMission()
    {
        CharacterManager.Instance.DestroyCharacter( this.gameObject );
    }

    /// <summary>
    /// Fades any CameraShake on the CameraController instance's object to zero over 3 seconds,
    /// whatever state the dropship was in.
    /// </summary>
    private void OnDestroy()
    {
        CameraController cam = CameraController.Instance;
        CameraShake shaker = null;
        if ( cam != null )
        {
            shaker = cam.GetComponent<CameraShake>();
        }
        if ( shaker != null )
        {
            shaker.FadeTo( 0.0f, 3.0f );
        }
    }

    /// <summary>
    /// State is assigned first, so OnLanding and GenerateTargetRotation run while dropLocation
    /// still holds its previous value. The current position becomes the drop location only
    /// afterwards, and ALIGNING later moves the ship back to it.
    /// </summary>
    public void BeginDescent()
    {
        this.State = AIState.LANDING;
        this.dropLocation = this.transform.position;
        this.prefabCounter = 0;

    }

    /// <summary>
    /// Subclass hooks: CheckForTakeoff is polled on each spawn tick, RecallSpawns runs when the
    /// bingo timer expires, SpawnDrop releases one trooper, and GenerateTargetRotation sets
    /// targetRotation when landing starts.
    /// </summary>
    protected abstract bool CheckForTakeoff();
    protected abstract void RecallSpawns();
    protected abstract void SpawnDrop();
    public abstract void GenerateTargetRotation();

    /// <summary>
    /// Spawns the prefab on the player's team at the given point, starts its descent if it carries
    /// AIDropship, and places a NavigationArrow resource at the same point.
    /// </summary>
    public static void CallDropShip(string prefabBase, Vector3 position)
    {
        GameObject dropship = CharacterManager.Instance.SpawnCharacter(prefabBase, position, Quaternion.identity, GameState.Instance.playerTeam);
        AIDropship drop = dropship.GetComponent<AIDropship>();
        if(drop != null)
        {
            drop.BeginDescent();
        }
        GameObject.Instantiate(Resources.Load("NavigationArrow"), position, Quaternion.identity);
    }
}
