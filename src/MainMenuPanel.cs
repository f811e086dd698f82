/*
 * Controls one zoomable main-menu panel. transitionIn plays the camera clip forward, enables input
 * on the panel's hierarchy and swaps zoomed-out widgets for zoomed-in ones; after
 * transitionDuration it clicks an optional trigger and disables other panels. setFocusToImmediate
 * reaches that focused state at once. transitionOut plays the clip backwards, undoes these changes
 * and re-shows main-menu hints, and hasFocus lets Esc handling elsewhere find the focused panel.
 */
using UnityEngine;
using System.Collections;

public class MainMenuPanel : MonoBehaviour {
	
	public Animation cameraAnimTarget;
	public string transitionAnimClip;
	public Collider focusButton;
	public float transitionDuration = 0.35f;
	
	public Transform[] zoomedInWidgets;
	public Transform[] zoomedOutWidgets;
	
	public Transform onExitDestroyChildren;
	
	public CameraPan cameraPan;
	
	public UIImageButtonExt panelTriggerOnFocus;
	
	public bool dontTransitionOut;
	public UIPanel[] otherPanels;
	
	/// <summary>
	/// Set by setFocusToImmediate so a Start that runs after it does not reset the panel to the
	/// unfocused state.
	/// </summary>
	protected bool doNotFocus = false;
	
	[System.NonSerialized]
	public bool hasFocus = false;
	
	public GameObject hintTemplate;
	
	protected GameObject hintInstance;
	
	// Use this for initialization
	public virtual void Start () {
		if (!doNotFocus) {
			enableInteraction(this.transform, false);
			enableZoomOutWidgets(true);
			enableZoomInWidgets(false);
		}
	}
	
	public virtual void transitionIn() {
		cameraAnimTarget.CrossFade(transitionAnimClip, 0.1f);
		foreach(AnimationState anim in cameraAnimTarget) {
			anim.time = 0;
			anim.wrapMode = WrapMode.Once;
			anim.speed = 1;
		}
		enableInteraction(this.transform, true);
		focusButton.enabled = false;
		enableZoomOutWidgets(false);
		enableZoomInWidgets(true);
		cameraPan.neutralize();
		hasFocus = true;
		// Hmm, hintTemplate may be null
		PlayerHints.Instance.reportButDontUnlockHint(transitionAnimClip);
		if (hintTemplate != null) {
			hintInstance = Instantiate(hintTemplate) as GameObject;
		}
		// Started by name so transitionOut can stop it with StopCoroutine using the same name.
		StartCoroutine("waitForTransitionComplete");
	}
	
	public virtual void setFocusToImmediate() {
		doNotFocus = true;
		// A normalizedTime of 1 jumps every clip state to its last frame, so the camera arrives
		// without animating.
		cameraAnimTarget.Play(transitionAnimClip);
		foreach(AnimationState anim in cameraAnimTarget) {
			anim.normalizedTime = 1f;
			anim.wrapMode = WrapMode.Once;
			anim.speed = 1;
		}
		enableInteraction(this.transform, true);
		focusButton.enabled = false;
		enableZoomOutWidgets(false);
		enableZoomInWidgets(true);
		cameraPan.neutralizeImmediate();
		if (panelTriggerOnFocus != null) {
			// Clicks the trigger and disables the other panels straight away, doing what
			// waitForTransitionComplete does after a delay.
			panelTriggerOnFocus.gameObject.SendMessage("OnClick");
		}
		foreach(UIPanel panel in otherPanels) {
			panel.enabled = false;
		}
		hasFocus = true;
	}
	
	public virtual void transitionOut() {
		// Stops a pending delayed trigger so it cannot click or disable panels after focus is
		// left.
		StopCoroutine("waitForTransitionComplete");
		foreach(UIPanel panel in otherPanels) {
			panel.enabled = true;
		}
		cameraAnimTarget.CrossFade(transitionAnimClip, 0.1f);
		foreach(AnimationState anim in cameraAnimTarget) {
			// Starts at the end with speed -1, so the clip plays backwards to the unfocused camera
			// pose.
			anim.time = anim.length;
			anim.wrapMode = WrapMode.Once;
			anim.speed = -1;
		}
		cameraPan.enabled = true;
		if (onExitDestroyChildren != null) {
			foreach(Transform child in onExitDestroyChildren) {
				GameObject.Destroy(child.gameObject);
			}
		}
		hasFocus = false;
		// End of "transition" - totally destroy hint
		if (hintInstance != null) {
			GameObject.Destroy(hintInstance);
			hintInstance = null;
		}
		// With dontTransitionOut the panel keeps its input and zoomed-in widgets; only the camera,
		// the children, the focus flag and the hint are reset.
		if (dontTransitionOut) {
			return;
		}
		enableInteraction(this.transform, false);
		focusButton.enabled = true;
		enableZoomOutWidgets(true);
		enableZoomInWidgets(false);
		PlayerHints.Instance.showHintAndUnlock("PlayButton");
		// Same hint checks as Orbiter.ShowTransitionedOutHints, plus the daily-bread hint when the
		// floating capsule that Orbiter creates is present.
		if (PlayerProfile.Profile.IsTrophyUnlocked("level01")) {
			PlayerHints.Instance.showHintAndUnlock("OptionsButton");
		}
		if (PlayerProfile.Profile.VirtualCurrencyBalance > 70) {
			PlayerHints.Instance.showHintAndUnlock("StoreButton");
		}
		if (PlayerProfile.Profile.IsTrophyUnlocked("level01")) {
			PlayerHints.Instance.showHintAndUnlock("SocialButton");
		}
		if (GameObject.Find("FloatingCapsule") != null) {
			PlayerHints.Instance.showHintAndUnlock("dailybread");
		}
	}
	
	protected void enableInteraction (Transform t, bool shouldEnable) {
		// Recurses through every descendant, toggling colliders and MapTouchScroll so nothing in
		// an unfocused panel reacts to touch.
		if (t.collider != null) {
			t.collider.enabled = shouldEnable;
		}
		if (t.GetComponent<MapTouchScroll>() != null) {
			t.GetComponent<MapTouchScroll>().enabled = shouldEnable;
		}
		foreach(Transform child in t) {
			enableInteraction(child, shouldEnable);
		}
	}
	
	protected void enableZoomOutWidgets (bool shouldEnable) {
		enableWidgets(zoomedOutWidgets, shouldEnable);
	}
	
	protected void enableZoomInWidgets (bool shouldEnable) {
		enableWidgets(zoomedInWidgets, shouldEnable);
	}
	
	protected void enableWidget (Transform widget, bool shouldEnable) {
		TweenPosition tween = widget.GetComponent<TweenPosition>();
		if (tween == null) {
			tween = widget.gameObject.AddComponent<TweenPosition>();
		}
		// Play(true) tweens toward the tween's to position and Play(false) back to x = -800, so
		// widgets slide in from and out to the left.
		tween.from = new Vector3(-800, 0, 0);
		tween.duration = transitionDuration;
		tween.style = UITweener.Style.Once;
		tween.Play(shouldEnable);
	}
	
	IEnumerator waitForTransitionComplete () {
		yield return new WaitForSeconds(transitionDuration);
		if (panelTriggerOnFocus != null) {
			panelTriggerOnFocus.gameObject.SendMessage("OnClick");
		}
		foreach(UIPanel panel in otherPanels) {
			panel.enabled = false;
		}
	}
	
	protected void enableWidgets (Transform[] widgets, bool shouldEnable) {
		foreach(Transform widget in widgets) {
			enableWidget(widget, shouldEnable);
		}
	}
}
