/*
 * Runs a tutorial with the same per-step state machine. Update moves the current entry of
 * script.steps through waiting to enter, waiting to exit and cooldown, then advances to the next
 * entry. Start subscribes to purchase and wave events to set trigger flags, while the pod triggers
 * query the player profile or look for a pod in the scene instead. EnterStep shows the step's text
 * and an objective icon pointed at fixed, named scene objects, then applies the step's camera or
 * game action. Only the step index is persisted, and the object destroys itself when the steps run
 * out.
 */
using UnityEngine;

public class TutorialLevel14 : MonoBehaviour, IPersistent
{
	public TutorialScript script;
    public GameObject objectivesTemplate;

	protected int currentStep = 0;
	protected float deadmanTimer = 0.0f;

	public enum StepState
	{
		WAITING_TO_ENTER, WAITING_TO_EXIT, COOLDOWN
	}
	protected StepState stepState = StepState.WAITING_TO_ENTER;
	protected GameObject stepObjective = null;

	// trigger flags
	protected bool wave2Started = false;
	protected bool wave3Started = false;
	
	protected LineRenderer lines;
	
	// triggers
	protected bool minigun1Built = false;
	protected bool cannon1Built = false;

    /// <summary>
    /// Only the step index is saved. The flags and stepState start fresh on restore, so the current
    /// step waits to be entered again.
    /// </summary>
    public bool Store(NVStore.NGroup toGroup)
    {
        toGroup.AddValue("currentStep", currentStep);
        return true;
    }

    public bool Load(NVStore.NGroup fromGroup)
    {
        currentStep = fromGroup.GetValueInt("currentStep", 0);
        return true;
    }

    /// <summary>
    /// Load can restore an index at or past the end of the list, and this removes a finished
    /// tutorial after restoration.
    /// </summary>
    public void PostLoad()
    {
        // since the tutorial must be a persistent object we have to post-load finalize after restore
        if (currentStep >= script.steps.Count)  // we're done w/ the tut
            Destroy(gameObject);
    }
	 
	void Start ()
	{
		if (currentStep >= script.steps.Count) {  // we're done w/ the tut
			Destroy(gameObject);
			enabled = false;
			return;
		}
		
		// clear flags
		wave2Started = false;
		wave3Started = false;
		minigun1Built = false;
		cannon1Built = false;
		
		// register for triggers
		GameState.Instance.PurchasePlayerUnitNotification += 
            delegate(GameObject whom, Transform at)
        {
				// Matches the base prefab case-insensitively. Only minigun1 and cannon1 are
				// tracked here.
				ObjectSerializer o = whom.GetComponent<ObjectSerializer>();
				if(o != null && o.basePrefab.ToLower().CompareTo("minigun1") == 0)
				{
					minigun1Built = true;
				}
				else if(o != null && o.basePrefab.ToLower().CompareTo("cannon1") == 0)
				{
					cannon1Built = true;
				}
        };
        GameState.Instance.WaveStarted += delegate(int wave)
        {
            // Wave 3 sets both flags, so a WAVE2 entry trigger is also met.
            if (wave >= 2)
                wave2Started = true;
            if (wave >= 3)
                wave3Started = true;
        };
		
	}

	void Update ()
	{
		// The checks run in sequence, so several transitions can happen in one frame. A
		// cooldownTime of 0 passes immediately because the timer was just reset.
		deadmanTimer += Time.deltaTime;
		
		// transition between states
		if (stepState == StepState.WAITING_TO_ENTER && EnterTriggerSatisfied())
		{
			stepState = StepState.WAITING_TO_EXIT;
			deadmanTimer = 0.0f;
			EnterStep();
		}
		if (stepState == StepState.WAITING_TO_EXIT && ExitTriggerSatisfied())
		{
			stepState = StepState.COOLDOWN;
			deadmanTimer = 0.0f;
			CooldownStep();
		}
		if (stepState == StepState.COOLDOWN && deadmanTimer >= script.steps[currentStep].cooldownTime)
		{
			stepState = StepState.WAITING_TO_ENTER;
			deadmanTimer = 0.0f;
			ExitStep();
			NextStep();
		}
	}
	
	// 'all of these conditions'
	protected bool EnterTriggerSatisfied()
	{
		// DELAY_TIME waits for more than delayTime seconds since the last transition. Every step
		// also waits while the in-game message label is enabled.
		bool entrySatisfied = (script.steps[currentStep].stepEntryTrigger != TutorialStep.EntryTrigger.DELAY_TIME || (deadmanTimer > script.steps[currentStep].delayTime))
							&& !HudInterface.Instance.inGameMessageLabel.enabled;
		
		switch(script.steps[currentStep].stepEntryTrigger)
		{
        case TutorialStep.EntryTrigger.WAVE2:
            entrySatisfied = entrySatisfied && wave2Started;
            break;
        case TutorialStep.EntryTrigger.WAVE3:
            entrySatisfied = entrySatisfied && wave3Started;
            break;
		default:
			break;
		}

		return entrySatisfied;
	}

	// 'any of these conditions'
	protected bool ExitTriggerSatisfied()
	{
        if (HudInterface.Instance.uiAnchor.childCount > 0)   // if they didn't read the notice, keep it up
            return false;

		// timeout
		if (script.steps[currentStep].deadmanTime > 0.0f && deadmanTimer > script.steps[currentStep].deadmanTime)
			return true;
		
		TutorialStep.ExitTrigger exitTrigger = script.steps[currentStep].stepExitTrigger;
		// Reached only when no notice is pending and the step has not timed out. A deadmanTime of
		// 0 or less disables the timeout.
		switch(exitTrigger)
		{
		case TutorialStep.ExitTrigger.RECRUIT_CRATE:
		{
				// Needs a positive balance of all three pod types in the player profile. Any one
				// of them at zero keeps the step waiting.
				return PlayerProfile.Profile.LaserPodBalance > 0 && PlayerProfile.Profile.MissilePodBalance > 0 && PlayerProfile.Profile.RadarPodBalance > 0;
		}
		case TutorialStep.ExitTrigger.LASERPOD_BUILD:
		{
				// Any instance in the scene satisfies this trigger, including one that existed
				// before the step began.
				LaserPod p = (LaserPod)FindObjectOfType(typeof(LaserPod));
				return p != null ? true : false;
		}
		case TutorialStep.ExitTrigger.MISSILEPOD_BUILD:
		{
				MissilePod p = (MissilePod)FindObjectOfType(typeof(MissilePod));
				return p != null ? true : false;
		}
		case TutorialStep.ExitTrigger.RADARPOD_BUILD:
		{
				RadarPod p = (RadarPod)FindObjectOfType(typeof(RadarPod));
				return p != null ? true : false;
		}
		case TutorialStep.ExitTrigger.MINIGUN1_BUILD:
			return minigun1Built;
		case TutorialStep.ExitTrigger.CANNON1_BUILD:
			return cannon1Built;
		default:
			return false;
		}
	}

	protected void EnterStep()
	{
		// clear the state
		CameraController.Instance.mode = CameraController.MODE.NORMAL;
        // Removes leftover notices that would otherwise hold ExitTriggerSatisfied at false.
        foreach (Transform child in HudInterface.Instance.uiAnchor)  //  cleanup the queue
            Destroy(child.gameObject);

		// go through the actions
		string stepString = script.steps[currentStep].stepText;
		if (!string.IsNullOrEmpty(stepString))
		{
			// The message lasts for the step's deadmanTime, or for 4 seconds when the step has no
			// timeout.
			float deadman = script.steps[currentStep].deadmanTime > 0.0f ? script.steps[currentStep].deadmanTime : 4.0f;
			HudInterface.Instance.showMessageQueued(script.steps[currentStep].stepText, Color.white, 4, deadman);
		}

		string objectiveString = script.steps[currentStep].objectiveText;
		if (!string.IsNullOrEmpty(objectiveString))
		{
            Transform objectiveTransform = null;
            Camera objectiveCamera = null;

            // determine where the icon goes
            if (script.steps[currentStep].stepAction == TutorialStep.TutorialAction.SHOW_RECRUIT)
            {
                GameObject humanWrapper = null;
                Character humanCharacter = null;
                humanWrapper = GameObject.FindGameObjectWithTag("Humans");
                if (humanWrapper != null)
                    humanCharacter = humanWrapper.GetComponent<Character>();

                if (humanCharacter != null)
                {
                    objectiveTransform = humanCharacter.lookAtPoint;
                    objectiveCamera = GameObject.Find("GameCamera").GetComponent<Camera>();
                }
            }
            if (script.steps[currentStep].stepAction == TutorialStep.TutorialAction.SHOW_BUILDSITE)
            {
                GameObject buildsite = GameObject.Find("tr3_buildsite26");
                objectiveTransform = buildsite != null ? buildsite.transform : null;
                objectiveCamera = GameObject.Find("GameCamera").GetComponent<Camera>();
            }
            if (script.steps[currentStep].stepAction == TutorialStep.TutorialAction.SHOW_CRATE)
            {
                // Crate targets are fixed spawn objects found by name. If the name is absent from
                // the scene, the icon gets no target.
                GameObject crate = GameObject.Find("tr3_resourcespawn_auto41");
                objectiveTransform = crate != null ? crate.transform : null;
                objectiveCamera = GameObject.Find("GameCamera").GetComponent<Camera>();
            }
            if (script.steps[currentStep].stepAction == TutorialStep.TutorialAction.SHOW_CRATE_NEAR_COMMAND)
            {
                GameObject crate = GameObject.Find("tr3_resourcespawn_auto98");
                objectiveTransform = crate != null ? crate.transform : null;
                objectiveCamera = GameObject.Find("GameCamera").GetComponent<Camera>();
            }
			
			stepObjective = ObjectivesWidget.Create(script.steps[currentStep], objectivesTemplate, objectiveTransform, objectiveCamera);
		}

		// SHOW_CRATE_NEAR_COMMAND has no case here, so the camera stays in the NORMAL mode set at
		// the top of EnterStep.
		switch(script.steps[currentStep].stepAction)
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
		case TutorialStep.TutorialAction.SHOW_RECRUIT:
			CameraController.Instance.mode = CameraController.MODE.BLOCK_BUILDSITES;
			break;
		case TutorialStep.TutorialAction.SHOW_CRATE:
			CameraController.Instance.mode = CameraController.MODE.BLOCK_BUILDSITES;
			break;
		case TutorialStep.TutorialAction.GIVE_25_RES:
			GameState.Instance.creditPlayerResources(25.0f);	// this is replicated in the AdjustDifficulty class
			break;
		case TutorialStep.TutorialAction.START_GAME:
			GameState.Instance.startGame();
			break;
		default:
			break;
		}
	}

	protected void CooldownStep()
	{
		// Recolors the icon to mark the step as done while the cooldown runs.
		if (stepObjective != null)
			stepObjective.GetComponent<ObjectivesWidget>().updateColor(Color.blue);
	}

	protected void ExitStep()
	{
		// Clearing the reference after Destroy lets the later null checks skip a widget that is
		// already gone.
		if (stepObjective != null)
		{
			Destroy(stepObjective);
			stepObjective = null;
		}
	}

	protected void NextStep()
	{
		// Reaching steps.Count ends the tutorial. Destroy takes effect after this frame, so Update
		// never indexes past the end of the list.
		++currentStep;
		if (currentStep >= script.steps.Count)
		{
			Destroy(gameObject);
			return;
		}
	}
}
