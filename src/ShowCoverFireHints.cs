/*
 * Runs a one-time tutorial sequence as a coroutine. After an initial delay it shows a runner hint
 * once a "Runner"-tagged object exists, waits for the player to select it, then shows a door hint
 * and destroys its own GameObject. While hints are up, the UI widgets of any object in the HUD
 * scalps slot are disabled, then re-enabled afterward. Civilian selection arrives through the
 * HUD's CivilianSelectedEvent, which sets a flag the coroutine polls. Hints already unlocked in
 * PlayerHints count as shown and are skipped.
 */
using UnityEngine;
using System.Collections;

public class ShowCoverFireHints : MonoBehaviour
{
	public float hintInitialDelay;
	public string runnerHint, doorHint;
	public float hintRetryDelay;
	
	public GameObject hintTemplate;
	
	private GameObject hintInstance, oldWidget;
	
	private bool runnerHintShown, doorHintShown;
	private bool runnerSelected;
	
	protected int retryCount = 0;
	
	void Start()
	{
		this.StartCoroutine("delayAndShowHint");
	}
	
	private void OnEnable(){ HudInterface.Instance.CivilianSelectedEvent += onCivilianSelected; }
	private void OnDisable(){ HudInterface.Instance.CivilianSelectedEvent -= onCivilianSelected; }
	
	private void onCivilianSelected(GameObject whom)
	{
		if(whom != null && whom.tag.CompareTo("Runner") == 0)
			runnerSelected = true;
	}
	
	private IEnumerator delayAndShowHint()
	{
		yield return new WaitForSeconds(hintInitialDelay);
		
		// A hint that is no longer locked counts as already shown; if both are unlocked the loop
		// is skipped and the object destroys itself.
		runnerHintShown = !PlayerHints.Instance.isHintLocked(runnerHint);
		doorHintShown = !PlayerHints.Instance.isHintLocked(doorHint);
		
		// The body sets doorHintShown to true before it ends, so it runs at most once.
		while(!doorHintShown)
		{
			//see if there's a widget attached to the scalps slot we should hide while we show the hint
			if(HudInterface.Instance.attachScalpsWidget.transform.childCount > 0)
			{
				//grab an instance of the old widget so it can be shown again afterwards
				oldWidget = HudInterface.Instance.attachScalpsWidget.transform.GetChild(0).gameObject;
				showWidget(oldWidget, false);
			}
			if(!runnerHintShown)
			{
				//now wait for the runner to get close enough to show the hint...
				GameObject runner = null;
				
				// showHintAndUnlock always returns true, so this loop repeats only while no runner
				// is found; runner starts null, so there is always at least one retry wait.
				while(runner == null || !showHintAndUnlock(runnerHint, runner, GameObject.Find("GameCamera").camera))
				{
					yield return new WaitForSeconds(hintRetryDelay);
					runner = GameObject.FindGameObjectWithTag("Runner");
				}
				runnerHintShown = true;
			}
			
			//wait until the runner is selected...
			int tries = 0;
			if(hintInstance != null)
			{
				// Polls once a second for up to 10 seconds for the runner to be selected.
				while(!runnerSelected && tries < 10)
				{
					yield return new WaitForSeconds(1f);
					tries++;
				}
				
				if(runnerSelected)
				{
					// Turns the hint blue to acknowledge the selection before it is removed.
					hintInstance.GetComponent<ObjectivesWidget>().updateColor(Color.blue);
					yield return new WaitForSeconds(1f);
				}
				
				Destroy(hintInstance);
				yield return new WaitForSeconds(1f);
			}
			
			if(!doorHintShown)
			{
				while(!showHintAndUnlock(doorHint, null, GameObject.Find("GameCamera").camera))
				{
					yield return new WaitForSeconds(1f);
				}
				doorHintShown = true;
			}
			
			if(hintInstance != null)
			{
				//clean up
				yield return new WaitForSeconds(hintRetryDelay);
				Destroy(hintInstance);
			}
			
			if(oldWidget != null)
			{
				showWidget(oldWidget, true);
			}
		}
		
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Always returns true. If the hint is already unlocked it shows nothing; otherwise it builds a
	/// widget only when a definition and the HUD exist, and unlocks the hint either way.
	/// </summary>
	private bool showHintAndUnlock(string hint, GameObject altFocus, Camera whichCamera)
	{
		if(!PlayerHints.Instance.isHintLocked(hint))
			return true;
		
		HintDefinition hd = PlayerHints.Instance.getDefinition(hint);
		
		if(hd != null && HudInterface.Instance != null)
		{
			GameObject andDispFocus = altFocus;
			// Without an explicit focus, falls back to the object named in the hint definition, if
			// any.
			if(andDispFocus == null && !string.IsNullOrEmpty(hd.hintLookAtGameObjectName))
			{
				andDispFocus = GameObject.Find(hd.hintLookAtGameObjectName);
			}
			
			TutorialStep step = new TutorialStep();
			step.title = hd.hintInfoTitle;
			step.objectiveText = hd.hintText;
			step.objectiveInfo = hd.hintInfoDesc;
			step.stepText = hd.hintText;
			step.stepEntryTrigger = TutorialStep.EntryTrigger.NONE;
			step.stepAction = TutorialStep.TutorialAction.NONE;
			step.stepExitTrigger = TutorialStep.ExitTrigger.NONE;
			step.delayTime = 4.0f;
			step.deadmanTime = hd.killTimer;
			step.cooldownTime = 1.0f;
			
			hintInstance = ObjectivesWidget.Create(step, hintTemplate, andDispFocus != null ? andDispFocus.transform : null, whichCamera);
		}
		
		PlayerHints.Instance.unlockHint(hint);
		return true;
	}
	
	/// <summary>
	/// Toggles the UIWidget components rather than deactivating the object, so its hierarchy stays
	/// in place for restoring.
	/// </summary>
	private void showWidget(GameObject widget, bool show)
	{
		UIWidget[] widgetUI = widget.GetComponentsInChildren<UIWidget>();
		
		foreach(UIWidget w in widgetUI)
		{
			w.enabled = show;
		}
	}
}
