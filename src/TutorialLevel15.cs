/*
 * Runs a scripted tutorial as a list of steps, each passing through an entry wait, an exit wait
 * and a cooldown. Update checks the current step's entry trigger, then its exit trigger, then its
 * cooldown time. EnterStep applies the step's message, objective marker, input restriction or game
 * action. Handlers on GameState set the build and wave flags that some triggers read. Only the
 * step index is saved, and the object destroys itself once every step has run.
 */
using UnityEngine;

public class TutorialLevel15 : MonoBehaviour, IPersistent
{
    public TutorialScript script;
    public GameObject objectivesTemplate;
    /// <summary>
    /// Index into script.steps; the object is destroyed once it reaches the step count.
    /// </summary>
    protected int currentStep = 0;
    /// <summary>
    /// Seconds spent in the current phase. Each phase change resets it to 0, and it serves as the
    /// entry delay, the exit timeout and the cooldown clock.
    /// </summary>
    protected float deadmanTimer = 0.0f;
    public enum StepState
    {
        WAITING_TO_ENTER,
        WAITING_TO_EXIT,
        COOLDOWN
    }
    /// <summary>
    /// Load leaves this untouched, so a reloaded step starts from WAITING_TO_ENTER, the field's
    /// default.
    /// </summary>
    protected StepState stepState;
    protected GameObject stepObjective = null;

    /// <summary>
    /// These are compared with the lower-cased name of a build slot's parent, so they must stay
    /// lower case.
    /// </summary>
    const string laserBuildSite = "tr3_buildsite47";
    const string cannonBuildSite = "tr3_buildsite60";

    protected bool wave2Started = false;
    protected bool wave3Started = false;
    protected LineRenderer lines = null;
    protected bool laser1Built = false;
    protected bool cannon1Built = false;

    #region IPersistent
    public bool Store( NVStore.NGroup toGroup )
    {
        // The flags and the phase are not stored, only the step index.
        toGroup.AddValue( "currentStep", this.currentStep );
        return true;
    }

    public bool Load( NVStore.NGroup fromGroup )
    {
        this.currentStep = fromGroup.GetValueInt( "currentStep", 0 );
        return true;
    }

    public void PostLoad()
    {
        // A save made after the last step removes the tutorial on load.
        if ( this.currentStep >= this.script.steps.Count )
        {
            GameObject.Destroy( this.gameObject );
        }
    }
    #endregion

    void Start()
    {
        // Checked again here so that a finished tutorial never subscribes to events.
        if ( this.currentStep >= this.script.steps.Count )
        {
            GameObject.Destroy( this.gameObject );
            this.enabled = false;
            return;
        }

        wave2Started = false;
        wave3Started = false;
        laser1Built = false;
        cannon1Built = false;

        // A laser or cannon counts as built only when its prefab name matches and it was placed on
        // the build site the tutorial points at; other purchases are ignored.
        GameState.Instance.PurchasePlayerUnitNotification += delegate( GameObject whom, Transform at )
        {
            ObjectSerializer serializer = whom.GetComponent<ObjectSerializer>();
            if (serializer != null && serializer.basePrefab.ToLower().CompareTo("laser1") == 0)
            {
                if (at.parent.gameObject.name.ToLower().CompareTo(laserBuildSite) == 0)
                {
                    laser1Built = true;
                }
            }
            else if (serializer != null && serializer.basePrefab.ToLower().CompareTo("cannon1") == 0)
            {
                if (at.parent.gameObject.name.ToLower().CompareTo(cannonBuildSite) == 0)
                {
                    cannon1Built = true;
                }
            }
        };

        GameState.Instance.WaveStarted += delegate( int wave )
        {
            // The test uses >=, so a later wave number sets every lower flag: wave 3 sets both.
            if ( wave >= 2 )
            {
                wave2Started = true;
            }
            
            if ( wave >= 3 )
            {
                wave3Started = true;
            }
        };
    }

    void Update()
    {
        deadmanTimer += Time.deltaTime;

        // The three checks run one after another in the same frame, so a step can pass several
        // phases at once. With a cooldownTime of 0 the cooldown ends in the frame it starts,
        // because the timer was just reset to 0.
        if ( this.stepState == StepState.WAITING_TO_ENTER && EnterTriggerSatisfied() )
        {
            this.stepState = StepState.WAITING_TO_EXIT;
            this.deadmanTimer = 0.0f;
            EnterStep();
        }

        if ( this.stepState == StepState.WAITING_TO_EXIT && ExitTriggerSatisfied() )
        {
            this.stepState = StepState.COOLDOWN;
            this.deadmanTimer = 0.0f;
            CooldownStep();
        }

        if ( this.stepState == StepState.COOLDOWN &&
            this.deadmanTimer >= this.script.steps[this.currentStep].cooldownTime )
        {
            this.stepState = StepState.WAITING_TO_ENTER;
            this.deadmanTimer = 0.0f;
            ExitStep();
            NextStep();
        }
    }

    protected bool EnterTriggerSatisfied()
    {
        // A DELAY_TIME step waits until the phase timer passes delayTime, and other triggers pass
        // this part at once. For example, a delayTime of 2 enters on the first frame after 2
        // seconds.
        bool trigger = ( this.script.steps[this.currentStep].stepEntryTrigger != TutorialStep.EntryTrigger.DELAY_TIME ||
                        this.deadmanTimer > this.script.steps[this.currentStep].delayTime );
        // No step enters while an in-game message is still showing.
        bool boolean = trigger && (!HudInterface.Instance.inGameMessageLabel.enabled);
        switch ( this.script.steps[this.currentStep].stepEntryTrigger )
        {
            case TutorialStep.EntryTrigger.WAVE2:
            boolean = boolean && this.wave2Started;
            break;
            
            case TutorialStep.EntryTrigger.WAVE3:
            boolean = boolean && this.wave3Started;
            break;
        }
        return boolean;
    }

    protected bool ExitTriggerSatisfied()
    {
        // the boresight overlay is itself a dialog, so it does not hold back its own step
        if (HudInterface.Instance.uiAnchor.childCount > 0 && this.script.steps[this.currentStep].stepExitTrigger != TutorialStep.ExitTrigger.BORESIGHTED) return false;

        // A positive deadmanTime forces the exit after that many seconds, whatever the trigger.
        // Exit triggers not handled in the switch below can leave only this way.
        if ( this.script.steps[this.currentStep].deadmanTime > 0.0f &&
            this.deadmanTimer > this.script.steps[this.currentStep].deadmanTime )
        {
            return true;
        }

        switch ( this.script.steps[this.currentStep].stepExitTrigger )
        {
            case TutorialStep.ExitTrigger.COMMANDTOWER_BUILD:
                // The command tower step counts as done once a BoreSightBeacon clone exists.
                return GameObject.Find("BoreSightBeacon(Clone)") != null;
            case TutorialStep.ExitTrigger.CANNON1_BUILD:
                return cannon1Built;
            case TutorialStep.ExitTrigger.LASER1_BUILD:
                return laser1Built;
            case TutorialStep.ExitTrigger.BORESIGHTED:
                return FindObjectOfType(typeof(BoresightLocate)) != null;
        }
        return false;
    }

    protected void EnterStep()
    {
        CameraController.Instance.mode = CameraController.MODE.NORMAL;
        
        // Clears leftover dialogs from the UI anchor. Destroy takes effect at the end of the
        // frame, so the child count in ExitTriggerSatisfied still sees them in the same frame.
        foreach(Transform child in HudInterface.Instance.uiAnchor)
        {
            Destroy(child.gameObject);
        }

        string message = script.steps[currentStep].stepText;
        if (!string.IsNullOrEmpty(message))
        {
            // The message stays up for the step's deadmanTime, or for 4 seconds when that is 0 or
            // less.
            float duration = this.script.steps[this.currentStep].deadmanTime;
            duration = (duration > 0.0f) ? duration : 4.0f;

            HudInterface.Instance.showMessageQueued(script.steps[currentStep].stepText, Color.white, 4, duration);
        }

        string stepObjectiveText = this.script.steps[this.currentStep].objectiveText;
        if ( !string.IsNullOrEmpty( stepObjectiveText ) )
        {
            Transform anchor = null;
            Camera camera = null;

            // The marker is pinned to the first Humans object's look-at point or to one of the two
            // build sites; other actions get a null anchor and camera.
            if (script.steps[currentStep].stepAction == TutorialStep.TutorialAction.SHOW_RECRUIT)
            {
                GameObject humanz = null;
                Character character = null;
                humanz = GameObject.FindGameObjectWithTag("Humans");
                if(humanz != null)
                {
                    character = humanz.GetComponent<Character>();
                }
                if (character != null)
                {
                    anchor = character.lookAtPoint;
                    camera = GameObject.Find("GameCamera").GetComponent<Camera>();
                }
            }
            else if (script.steps[currentStep].stepAction == TutorialStep.TutorialAction.SHOW_BUILDSITE)
            {
                GameObject obj = GameObject.Find(laserBuildSite);
                anchor = (obj != null) ? obj.transform : null;
                camera = GameObject.Find("GameCamera").GetComponent<Camera>();
            }
            else if (script.steps[currentStep].stepAction == TutorialStep.TutorialAction.SHOW_BUILDSITE2)
            {
                GameObject obj = GameObject.Find(cannonBuildSite);
                anchor = (obj != null) ? obj.transform : null;
                camera = GameObject.Find("GameCamera").GetComponent<Camera>();
                
                // The cannon build-site step also grants 20 resources.
                GameState.Instance.creditPlayerResources(20.0f);
            }

            this.stepObjective = ObjectivesWidget.Create(this.script.steps[this.currentStep],
                this.objectivesTemplate,
                anchor,
                camera);
        }

        switch ( this.script.steps[this.currentStep].stepAction )
        {
            case TutorialStep.TutorialAction.BLOCK_INPUT:
            CameraController.Instance.mode = CameraController.MODE.BLOCK_INPUT;
            break;
            case TutorialStep.TutorialAction.BLOCK_SELECTIONS:
            CameraController.Instance.mode = CameraController.MODE.BLOCK_SELECTION;
            break;
            case TutorialStep.TutorialAction.BLOCK_BUILDSITES:
            CameraController.Instance.mode = CameraController.MODE.BLOCK_BUILDSITES;
            break;
            // Showing a recruit also blocks the build sites.
            case TutorialStep.TutorialAction.SHOW_RECRUIT:
            CameraController.Instance.mode = CameraController.MODE.BLOCK_BUILDSITES;
            break;
            case TutorialStep.TutorialAction.GIVE_PODS:
            PlayerProfile.Profile.PurchaseSupply("level15_radar_pods");
            PlayerProfile.Profile.PurchaseSupply("level15_laser_pods");
            PlayerProfile.Profile.PurchaseSupply("level15_missile_pods");
            break;
            case TutorialStep.TutorialAction.START_GAME:
            GameState.Instance.startGame();
            break;
        }
    }

    protected void CooldownStep()
    {
        if ( this.stepObjective != null )
        {
            // The step's objective is tinted blue for the cooldown phase.
            Color color = Color.blue;
            this.stepObjective.GetComponent<ObjectivesWidget>().updateColor( color );
        }
    }

    protected void ExitStep()
    {
        if ( this.stepObjective != null )
        {
            // The widget is destroyed and the reference cleared before the next step creates its
            // own.
            Destroy( this.stepObjective );
            this.stepObjective = null;
        }
    }

    protected void NextStep()
    {
        currentStep++;
        // Past the last step the tutorial destroys itself, so Update never indexes beyond the
        // list.
        if ( currentStep >= this.script.steps.Count )
        {
            // destroy, level complete!
            GameObject.Destroy( this.gameObject );
            return;
        }
    }
}
