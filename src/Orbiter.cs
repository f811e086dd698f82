/*
 * Drives the main-menu orbiter scene. The orbit transform spins steadily, the orbiter turns under
 * decaying thrust on three axes, and two queues release care and credit capsules at fixed
 * intervals. Start restores the saved angle and orientation, fades the music in, may raise a
 * version prompt and a daily-bread capsule, and focuses the panel named by GameType's postgame
 * destination. OnDestroy saves the angle and orientation back to the profile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Orbiter : MonoBehaviour {

	
	public float speed = 0.1f;
	public float rollSpeed = 10.0f;
	public float capsuleWaitPeriod = 15.0f;
	public float creditCapsuleWaitPeriod = 25.0f;
	public float fadeOutTime = 2f;
	public Transform orbit;
	public Transform attachCarePackage;
	public Transform attachCreditPackageLaunch;
	public Transform attachCreditPackageReceive;
	
	public AudioSource musicAudioSource;
	
	public MainMenuPanel storePanel;
	public MapMenuPanel mapPanel;
	
	private float theta=0;
	/// <summary>
	/// Fixed, normalized axis shared by all instances; the orbit turns about it by -theta.
	/// </summary>
	private static Vector3 rotationAxis = new Vector3(-1, 0.03f, 0).normalized;
	
	/// <summary>
	/// Thrust per axis and direction, set to 1 by the Apply methods and decayed in Update; positive
	/// minus negative drives the turn.
	/// </summary>
	private float orbiterRollPos=0, orbiterRollNeg=0;
	private float orbiterYawPos=0, orbiterYawNeg=0;
	private float orbiterPitchPos=0, orbiterPitchNeg=0;
	
	protected struct CAPSULE_QUEUE_ITEM {
		public string capsulePrefabName;
		public string capsuleCargo;
	}
	
	private List<CAPSULE_QUEUE_ITEM> careCapsuleQueue;
	private List<CAPSULE_QUEUE_ITEM> creditCapsuleQueue;
	
	private float timeToNextCapsule = 0;
	private float timeToNextCreditCapsule = 0;
	
	// Use this for initialization
	void Start () {
		theta = PlayerProfile.Profile.OrbiterTheta;
		transform.rotation = PlayerProfile.Profile.OrbiterOrientation;
		
		careCapsuleQueue = new List<CAPSULE_QUEUE_ITEM>();
		creditCapsuleQueue = new List<CAPSULE_QUEUE_ITEM>();
		
		fadeIn();
		
		// The version prompt appears when memory and the IS_SD build flag disagree: 512 MB or less
		// on a non-SD build, or more than 512 MB on an SD build.
		if (SystemInfo.systemMemorySize <= 512 && (!sku.IS_SD)) {
            GameObject promptObject = Resources.Load("VersionPrompt") as GameObject;
            VersionPrompt.Create(promptObject, MainMenuHud.Instance.anchorDialog);
		}
        else if (SystemInfo.systemMemorySize > 512 && sku.IS_SD) {
            GameObject promptObject = Resources.Load("VersionPrompt") as GameObject;
            VersionPrompt.Create(promptObject, MainMenuHud.Instance.anchorDialog);
        }    
        
		// Accept daily bread if available and give it a random reward type
		// AND check to see if we want to show the hint or not yet
		if (PlayerProfile.Profile.ShouldBakeDailyBread() && GameType.Instance.GameResults != null) {
			bool newbieNewPlayer = PlayerHints.Instance.isHintLocked("dailybread");
			// A still-locked dailybread hint selects 0.01 instead of 0.25 for the last argument.
			GameObject dailyBreadGO = FloatingCapsule.Create("FloatingCapsule", FloatingCapsule.OfferType.Credits, "daily25", 1, this.transform, (newbieNewPlayer) ? 0.01f : 0.25f);
			// Named so MainMenuPanel.transitionOut can find it with GameObject.Find.
			dailyBreadGO.name = "FloatingCapsule";

            if (PlayerProfile.Profile.AutoBread)
            {
                FloatingCapsule floatingCapsule = FindObjectOfType(typeof(FloatingCapsule)) as FloatingCapsule;
                if (floatingCapsule != null) { floatingCapsule.DockCapsule(); }
            }
		}

		Time.timeScale = 1;
		GameType.Instance.enabled = true;
		GameType.POSTGAME_DESTINATION dest = GameType.Instance.PostgameDestination;
		
		// Immediate focus skips the camera transition; any other destination just shows the menu
		// hints.
		if (dest == GameType.POSTGAME_DESTINATION.MAP) {
			mapPanel.setFocusToImmediate();
		}
		else if (dest == GameType.POSTGAME_DESTINATION.STORE) {
			storePanel.setFocusToImmediate();
		}
		else {
			ShowTransitionedOutHints();
		}

		AppStoreInterface storeInterface = AppStoreInterface.Instance;
		if(storeInterface != null)
			storeInterface.RedeemOfferCurrency();
		
		PlayerProfile.Profile.CheckForGoldUpgrade();
	}
	
	// Update is called once per frame
	void Update () {
		theta += Time.deltaTime * speed;
		// theta advances speed degrees per second, so 0.1 gives one full orbit per hour, and it
		// wraps at 360 to keep the float small.
		orbit.transform.rotation = Quaternion.AngleAxis(-theta, rotationAxis);

		if (theta >= 360) {
			theta -= 360;
		}
		
		if((orbiterPitchPos != orbiterPitchNeg) || (orbiterYawPos != orbiterYawNeg) || (orbiterRollPos != orbiterRollNeg))  {
			// Each axis turns at rollSpeed degrees per second times its net thrust; with rollSpeed
			// 10 and one side at 1, that starts at 10 degrees per second.
			transform.rotation *= Quaternion.AngleAxis(rollSpeed*(orbiterPitchPos - orbiterPitchNeg) * Time.deltaTime, Vector3.left);
			transform.rotation *= Quaternion.AngleAxis(rollSpeed*(orbiterYawPos - orbiterYawNeg) * Time.deltaTime, Vector3.up);
			transform.rotation *= Quaternion.AngleAxis(rollSpeed*(orbiterRollPos - orbiterRollNeg) * Time.deltaTime, Vector3.forward);
			
			// Each value loses its own fraction deltaTime per frame, roughly an exponential decay:
			// at 50 fps, 1.0 becomes 0.98 after one frame.
			orbiterRollPos = orbiterRollPos - orbiterRollPos*Time.deltaTime;
			orbiterRollNeg = orbiterRollNeg - orbiterRollNeg*Time.deltaTime;
			orbiterYawPos = orbiterYawPos - orbiterYawPos*Time.deltaTime;
			orbiterYawNeg = orbiterYawNeg - orbiterYawNeg*Time.deltaTime;
			orbiterPitchPos = orbiterPitchPos - orbiterPitchPos*Time.deltaTime;
			orbiterPitchNeg = orbiterPitchNeg - orbiterPitchNeg*Time.deltaTime;
			
			// Values under 0.01 snap to 0, so each pair ends up equal and this rotation block
			// stops running.
			if(orbiterRollPos < .01f) {
				orbiterRollPos = 0;
			}
			if(orbiterRollNeg < .01f) {
				orbiterRollNeg = 0;
			}
			if(orbiterYawPos < .01f) {
				orbiterYawPos = 0;
			}
			if(orbiterYawNeg < .01f) {
				orbiterYawNeg = 0;
			}
			if(orbiterPitchPos < .01f) {
				orbiterPitchPos = 0;
			}
			if(orbiterPitchNeg < .01f) {
				orbiterPitchNeg = 0;
			}
		}
		
		timeToNextCapsule -= Time.deltaTime;
		if (timeToNextCapsule < 0) {
			timeToNextCapsule = 0;
		}
		// At most one capsule per queue leaves per frame, and then that queue waits its period, 15
		// or 25 seconds by default.
		if (careCapsuleQueue.Count > 0 && timeToNextCapsule <= 0) {
			CAPSULE_QUEUE_ITEM item = careCapsuleQueue[0];
			Capsule.Create(item.capsulePrefabName, item.capsuleCargo, attachCarePackage);
			careCapsuleQueue.RemoveAt(0);
			timeToNextCapsule = capsuleWaitPeriod;
		}

		timeToNextCreditCapsule -= Time.deltaTime;
		if (timeToNextCreditCapsule < 0) {
			timeToNextCreditCapsule = 0;
		}
		if (creditCapsuleQueue.Count > 0 && timeToNextCreditCapsule <= 0) {
			CAPSULE_QUEUE_ITEM item = creditCapsuleQueue[0];
			DockingCapsule.Create(item.capsulePrefabName, item.capsuleCargo, attachCreditPackageLaunch, attachCreditPackageReceive);
			creditCapsuleQueue.RemoveAt(0);
			timeToNextCreditCapsule = creditCapsuleWaitPeriod;
		}
		
		// Check for esc
		bool escPressed = Input.GetKey(KeyCode.Escape);
		// Esc first leaves the focused panel; only with no focused panel and no open dialog does
		// it open the exit dialog and flush the profile, campaign and identity pool.
		if (escPressed && (!escWasPressed)) {
			MainMenuPanel[] panels = FindObjectsOfType(typeof(MainMenuPanel)) as MainMenuPanel[];
			bool panelFound = false;
			foreach( MainMenuPanel panel in panels) {
				if (panel.hasFocus) {
					panel.transitionOut();
					panelFound = true;
					break;
				}
			}
			if ((!panelFound) && MainMenuHud.Instance.anchorDialog.childCount == 0) {
				MainMenuExitApp.Create();
				PlayerProfile.Profile.Flush();
				PlayerProfile.ActiveCampaign.Flush();
				IdentityPool.Instance.Flush();
			}
		}
		escWasPressed = escPressed;
	}
	
	private bool escWasPressed = false;

	/// <summary>
	/// Hints for the unfocused menu; MainMenuPanel.transitionOut runs the same checks plus the
	/// daily-bread hint.
	/// </summary>
	public void ShowTransitionedOutHints ()
	{
		PlayerHints.Instance.showHintAndUnlock("PlayButton");
		if (PlayerProfile.Profile.IsTrophyUnlocked("level01")) {
			PlayerHints.Instance.showHintAndUnlock("OptionsButton");
		}
		if (PlayerProfile.Profile.VirtualCurrencyBalance > 70) {
			PlayerHints.Instance.showHintAndUnlock("StoreButton");
		}
		if (PlayerProfile.Profile.IsTrophyUnlocked("level01")) {
			PlayerHints.Instance.showHintAndUnlock("SocialButton");
		}
	}

    void OnDestroy () {
		// Saved so the next Start resumes from the same angle and orientation.
		PlayerProfile.Profile.OrbiterTheta = theta;
		PlayerProfile.Profile.OrbiterOrientation = transform.rotation;
	}
	
	/// <summary>
	/// Each Apply method sets one direction to full thrust, 1, which Update then decays.
	/// </summary>
	public void ApplyPosRollThrust()
	{
		orbiterRollPos = 1.0f;
	}

	public void ApplyNegRollThrust()
	{
		orbiterRollNeg = 1.0f;
	}

	public void ApplyPosYawThrust()
	{
		orbiterYawPos = 1.0f;
	}

	public void ApplyNegYawThrust()
	{
		orbiterYawNeg = 1.0f;
	}

	public void ApplyPosPitchThrust()
	{
		orbiterPitchPos = 1.0f;
	}

	public void ApplyNegPitchThrust()
	{
		orbiterPitchNeg = 1.0f;
	}
	
	public void LaunchCarePackageCapsule(string cargoCapsulePrefab, string cargoDesc)
	{
		// Queued items are released by Update one at a time, spaced by capsuleWaitPeriod.
		CAPSULE_QUEUE_ITEM newItem;
		newItem.capsulePrefabName = cargoCapsulePrefab;
		newItem.capsuleCargo = cargoDesc;
		careCapsuleQueue.Add(newItem);
		
	}
	
	public void ReceiveCreditPackageCapsule(string creditCapsulePrefab, string cargoDesc)
	{
		CAPSULE_QUEUE_ITEM newItem;
		newItem.capsulePrefabName = creditCapsulePrefab;
		newItem.capsuleCargo = cargoDesc;
		creditCapsuleQueue.Add(newItem);
	}
	
	public float fadeOut() {
		StartCoroutine("fader");
		return fadeOutTime;
	}
	
	IEnumerator fader () {
		// Steps the volume down in tenths, waiting a tenth of fadeOutTime per step: 2 s gives 0.2
		// s steps from 1 toward 0.
		float time = fadeOutTime;
		while (time >= 0) {
			musicAudioSource.volume = time / fadeOutTime;
			time -= fadeOutTime * 0.1f;
			yield return new WaitForSeconds(fadeOutTime * 0.1f);
		}
	}
	
	public float fadeIn() {
		musicAudioSource.volume = 0;
		StartCoroutine("faderIn");
		return fadeOutTime;
	}
	
	IEnumerator faderIn () {
		float time = 0;
		// Steps up the same way, then sets the volume to exactly 1 in case the last step ended
		// below it.
		while (time <= fadeOutTime) {
			musicAudioSource.volume = time / fadeOutTime;
			time += fadeOutTime * 0.1f;
			yield return new WaitForSeconds(fadeOutTime * 0.1f);
		}
		musicAudioSource.volume = 1;
	}
	
}
