/*
 * Drives a scripted tutorial as a per-step state machine. Update moves the current entry of
 * script.steps from waiting to enter, to waiting to exit, to cooldown, and then on to the next
 * entry. Start records the camera's starting zoom, angle and position, and subscribes to HUD and
 * game-state events that set the trigger flags read by ExitTriggerSatisfied and
 * EnterTriggerSatisfied. EnterStep shows the step's message and objective icon and applies its
 * action; CooldownStep recolors the icon and ExitStep removes it. Store and Load persist the step
 * index and the last strike-team wave, and the object destroys itself once the steps run out.
 */
using UnityEngine;

public class TutorialLevel01 : MonoBehaviour, IPersistent
{
	public TutorialScript script;
    public GameObject objectivesTemplate;
    public GameObject infoButtonTemplate;

	protected int currentStep = 0;
	/// <summary>
	/// Seconds spent in the current state. It is reset on every state change, so delays, timeouts
	/// and cooldowns are all measured from the last transition.
	/// </summary>
	protected float deadmanTimer = 0.0f;

	public enum StepState
	{
		WAITING_TO_ENTER, WAITING_TO_EXIT, COOLDOWN
	}
	protected StepState stepState = StepState.WAITING_TO_ENTER;
	/// <summary>
	/// Camera baselines are captured once in Start, not per step, so the camera exit triggers also
	/// count movement made during earlier steps.
	/// </summary>
	protected float initialZoomLerp = 0.0f;
	protected float initialAngleLerp = 0.0f;
	protected Vector3 initialCameraPosition = new Vector3(0.0f, 0.0f, 0.0f);
	protected GameObject stepObjective = null;

	// trigger flags
	protected bool cratePickedUp = false;
	protected bool recruitSelected = false;
	protected bool buildSiteSelected = false;
	protected bool minigun1Built = false;
	protected bool minigun2Built = false;
	protected bool cannon1Built = false;
	protected bool laser1Built = false;
	protected bool wave2Started = false;
	protected bool wave3Started = false;
	/// <summary>
	/// Wave of the last automatic strike-team call. The starting value of -1 lets the first call
	/// happen on wave 1 or later, since Update needs Wave greater than lastDropshipWave + 1.
	/// </summary>
	protected int lastDropshipWave = -1;
	
	protected LineRenderer lines;

    /// <summary>
    /// Writes only the step index and dropship wave. The trigger flags and stepState are not
    /// written, so a restored tutorial waits to enter its current step again.
    /// </summary>
    public bool Store(NVStore.NGroup toGroup)
    {
        toGroup.AddValue("currentStep", currentStep);
        toGroup.AddValue("lastDropshipWave", lastDropshipWave);
        return true;
    }

    public bool Load(NVStore.NGroup fromGroup)
    {
        currentStep = fromGroup.GetValueInt("currentStep", 0);
        lastDropshipWave = fromGroup.GetValueInt("lastDropshipWave", 0);
        return true;
    }

    /// <summary>
    /// Load can restore an index at or past the end of the list, and this removes a finished
    /// tutorial once restoration completes.
    /// </summary>
    public void PostLoad()
    {
        // since the tutorial must be a persistent object we have to post-load finalize after restore
        if (currentStep >= script.steps.Count)  // we're done w/ the tut
            Destroy(gameObject);
    }

	void Start ()
	{
		initialZoomLerp = CameraController.Instance.zoomLerp;
		initialAngleLerp = CameraController.Instance.angleLerp;
		initialCameraPosition = CameraController.Instance.transform.localPosition;
		
		if (currentStep >= script.steps.Count) {  // we're done w/ the tut
			Destroy(gameObject);
			enabled = false;
			return;
		}

		// The flags are cleared before the handlers are attached, so only events raised from here
		// on can satisfy an exit trigger.
		cratePickedUp = false;
		recruitSelected = false;
		buildSiteSelected = false;
		minigun1Built = false;
		minigun2Built = false;
		cannon1Built = false;
		laser1Built = false;
		wave2Started = false;
		wave3Started = false;
		
		// setup event handlers
        HudInterface.Instance.CivilianSelectedEvent += delegate(GameObject whom)
		{
			recruitSelected = true;
		};
		GameState.Instance.ResourceCountChanged += delegate(float resourceCount)
		{
			// The flag tracks the latest count rather than latching. It drops back to false if
			// resources fall to zero, so RECRUIT_CRATE needs a positive count at the moment it is
			// checked.
			cratePickedUp = resourceCount > 0.0f ? true : false;
		};
        HudInterface.Instance.BuildSiteSelectedEvent += delegate(GameObject whom)
		{
			buildSiteSelected = true;
		};
		GameState.Instance.PurchasePlayerUnitNotification += 
            delegate(GameObject whom, Transform at)
        {
				// Matches the purchased unit's base prefab case-insensitively. For example,
				// "Minigun1" lowercases to "minigun1" and sets minigun1Built.
				ObjectSerializer o = whom.GetComponent<ObjectSerializer>();
				if(o != null && o.basePrefab.ToLower().CompareTo("minigun1") == 0)
				{
					minigun1Built = true;
				}
				else if(o != null && o.basePrefab.ToLower().CompareTo("minigun2") == 0)
				{
					minigun2Built = true;
				}
				else if(o != null && o.basePrefab.ToLower().CompareTo("cannon1") == 0)
				{
					cannon1Built = true;
				}
				if(o != null && o.basePrefab.ToLower().CompareTo("laser1") == 0)
				{
					laser1Built = true;
				}
        };
        GameState.Instance.WaveStarted += delegate(int wave)
        {
            // A later wave implies the earlier ones. Wave 3 sets both flags, so a WAVE2 entry
            // trigger is also met.
            if (wave >= 2)
                wave2Started = true;
            if (wave >= 3)
                wave3Started = true;
        };
		
	}

	void Update ()
	{
		// The three checks below run in sequence, so a step whose triggers already hold can pass
		// through several states in one frame. With a cooldownTime of 0, the cooldown check passes
		// at once because the timer was just reset to 0.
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
			// ExitStep runs before NextStep, so the finished step's objective widget is removed
			// while currentStep still refers to that step.
			ExitStep();
			NextStep();
		}
        // Calls a strike team when no civilians are safe, at most every other wave. For example,
        // with lastDropshipWave at 1, the next call needs Wave greater than 2, which means wave 3.
        if (GameState.Instance.civiliansSafe < 1 && GameState.Instance.Wave > lastDropshipWave + 1)
        {
            lastDropshipWave = GameState.Instance.Wave;
            AIDropship.CallDropShip("Dropship1", GameObject.Find("DropshipRally").transform.position);
            
            HudInterface.Instance.showMessageQueued("You can free recruits from the raiders by calling in a strike team.  We'll call one in for you now, Commander.", Color.white, 6, 6.0f);
            HudInterface.Instance.showMessageQueued("The strike team button is located in the bottom right of the battle cam monitor.", Color.white, 5, 6.0f);
        }
    }
	
	// 'all of these conditions'
	protected bool EnterTriggerSatisfied()
	{
		// A DELAY_TIME step waits until more than delayTime seconds have passed since the last
		// transition. Every step also waits while the in-game message label is enabled.
		bool entrySatisfied = (script.steps[currentStep].stepEntryTrigger != TutorialStep.EntryTrigger.DELAY_TIME || (deadmanTimer > script.steps[currentStep].delayTime))
							&& !HudInterface.Instance.inGameMessageLabel.enabled;
		
		// WAVE2 and WAVE3 require their wave flag in addition to the label check above.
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
		
		// exit trigger
		TutorialStep.ExitTrigger exitTrigger = script.steps[currentStep].stepExitTrigger;
		// The exit trigger is only consulted when no notice is pending and the timeout has not
		// fired. A deadmanTime of 0 or less never times out.
		switch(exitTrigger)
		{
		case TutorialStep.ExitTrigger.CAMERA_ANGLE:
            // Camera exits compare against the values captured in Start. Angle or zoom must differ
            // by more than 0.1 in lerp terms, and a pan must move the camera more than 30 units in
            // local position.
            return Mathf.Abs(initialAngleLerp - CameraController.Instance.angleLerp) > 0.1f;
		case TutorialStep.ExitTrigger.CAMERA_ZOOM:
            return Mathf.Abs(initialZoomLerp - CameraController.Instance.zoomLerp) > 0.1f;
		case TutorialStep.ExitTrigger.CAMERA_PAN:
			return Vector3.Distance(initialCameraPosition, CameraController.Instance.transform.localPosition) > 30.0f;
		case TutorialStep.ExitTrigger.RECRUIT_MENU:
			return recruitSelected;
		case TutorialStep.ExitTrigger.RECRUIT_CRATE:
			return cratePickedUp;
		case TutorialStep.ExitTrigger.BUILDSITE_MENU:
			return buildSiteSelected;
		case TutorialStep.ExitTrigger.MINIGUN1_BUILD:
			return minigun1Built;
		case TutorialStep.ExitTrigger.MINIGUN2_BUILD:
			return minigun2Built;
		case TutorialStep.ExitTrigger.CANNON1_BUILD:
			return cannon1Built;
		case TutorialStep.ExitTrigger.LASER1_BUILD:
			return laser1Built;
		default:
			return false;
		}
	}

	protected void EnterStep()
	{
		// clear the state
		CameraController.Instance.mode = CameraController.MODE.NORMAL;
        // Removes notices left from earlier steps, which would otherwise keep ExitTriggerSatisfied
        // returning false.
        foreach (Transform child in HudInterface.Instance.uiAnchor)  //  cleanup the queue
            Destroy(child.gameObject);

		// go through the actions
		string stepString = script.steps[currentStep].stepText;
		if (!string.IsNullOrEmpty(stepString))
		{
			// The message stays up for the step's deadmanTime, or for 4 seconds when the step has
			// no timeout.
			float deadman = script.steps[currentStep].deadmanTime > 0.0f ? script.steps[currentStep].deadmanTime : 4.0f;
			HudInterface.Instance.showMessageQueued(script.steps[currentStep].stepText, Color.white, 4, deadman);
		}

		string objectiveString = script.steps[currentStep].objectiveText;
		if (!string.IsNullOrEmpty(objectiveString))
		{
            // The icon's target and the camera that projects it. Both stay null when nothing
            // matches, and the widget is still created.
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
                // Picks the last crate icon whose x lies strictly between the leftmost and
                // rightmost ones. For example, icons at x 10, 20 and 30 give the one at 20. With
                // no such icon, the first one found is used.
                ResourceActionIcon[] crates = (ResourceActionIcon[])FindObjectsOfType(typeof(ResourceActionIcon));
                float xMax = 0;
                float xMin = 0;
                foreach (ResourceActionIcon crate in crates)
                {
                    if (xMax == 0 || crate.transform.position.x > xMax)
                        xMax = crate.transform.position.x;
                    if (xMin == 0 || crate.transform.position.x < xMin)
                        xMin = crate.transform.position.x;
                }
                objectiveTransform = crates.Length > 0 ? crates[0].transform : null;
                foreach (ResourceActionIcon crate in crates)
                {
                    if (crate.transform.position.x != xMax &&
                        crate.transform.position.x != xMin)
                        objectiveTransform = crate.transform;
                }
                // Crate icons and the minigun button are HUD elements, so they are projected with
                // the HUD camera rather than the game camera.
                objectiveCamera = GameObject.Find("HudCamera").GetComponent<Camera>();
            }
            if (script.steps[currentStep].stepAction == TutorialStep.TutorialAction.SHOW_MINIGUN_BUTTON)
            {
                GameObject minigun = GameObject.Find("Minigun Button");
                objectiveTransform = minigun != null ? minigun.transform : null;
                objectiveCamera = GameObject.Find("HudCamera").GetComponent<Camera>();
            }
			
			stepObjective = ObjectivesWidget.Create(script.steps[currentStep], objectivesTemplate, objectiveTransform, objectiveCamera);
		}

		// The camera mode was reset to NORMAL above, so any block set here lasts only until the
		// next step is entered.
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
        case TutorialStep.TutorialAction.DISPLAY_INFO:
            TutorialInfoButton.Create(infoButtonTemplate);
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
