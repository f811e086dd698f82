/*
 * Second options page, holding recycle-confirmation and clip-shader checkboxes backed by
 * PlayerOptions, an info dialog for each, and a button that swaps in "panel_options" and destroys
 * this panel. Values are stored as the checkboxes change and flushed when the panel is destroyed.
 */
using UnityEngine;

public class Options2Panel : MonoBehaviour {
	
	public UICheckbox recycleConfirmCheckbox;
	public UICheckbox clipShadersCheckbox;
	public UIButtonDelegate recycleInfoButton;
	public UIButtonDelegate moreOptionsButton;
	public UIButtonDelegate clipShadersInfoButton;
	
	void Awake() {
		recycleConfirmCheckbox.startsChecked = PlayerOptions.Options.ConfirmRecycle;
		// Either KNOWN_ value removes the checkbox and its info button. Only the other values keep
		// the checkbox, which starts checked for ENABLED.
		if (PlayerOptions.Options.AllowClipShaders == PlayerOptions.ClipShaderValue.KNOWN_CLIP_SHADERS_ALLOWED ||
		    PlayerOptions.Options.AllowClipShaders == PlayerOptions.ClipShaderValue.KNOWN_CLIP_SHADERS_NOT_ALLOWED) {
			Destroy(clipShadersCheckbox.gameObject);	
			Destroy(clipShadersInfoButton.gameObject);
			clipShadersCheckbox = null;
		}
		else {
			clipShadersCheckbox.startsChecked = PlayerOptions.Options.AllowClipShaders == PlayerOptions.ClipShaderValue.ENABLED;
		}
	}
	
	void OnEnable() {
		moreOptionsButton.OnClickEvent +=delegate {
			GameObject panel = Instantiate(Resources.Load("panel_options")) as GameObject;
			if (panel != null) {
				panel.transform.parent        = transform.parent;
				panel.transform.localPosition = Vector3.zero;
				panel.transform.localRotation = Quaternion.identity;
				panel.transform.localScale    = Vector3.one;
			}
			// This kills this panel and its children.
			Destroy(this.gameObject);
		};
		recycleInfoButton.OnClickEvent +=delegate {
			MainMenuHud.Instance.showInfoDialog (
				"Recycle Confirm",
				"checked:\nA confirmation will be required when recycling towers.\n\n"
			    + "unchecked:\n"
			    + "The tower will be recycled immediately."
			    );
		};
		if (clipShadersInfoButton != null) {
			clipShadersInfoButton.OnClickEvent +=delegate {
				MainMenuHud.Instance.showInfoDialog (
					"Allow Clip Shaders",
					"If your device crashes when loading level 'GasLamp', uncheck this box.\n"
				    + "A graphics driver bug in several popular phones (HTC Thunderbolt) causes a crash on some levels.");
			};
		}
	}
	
	void OnRecycleCheckbox(bool isChecked) {
		PlayerOptions.Options.ConfirmRecycle = isChecked;
	}
	
	void OnClipShaderCheckbox(bool isChecked) {
		// Unchecking stores DISABLED rather than a KNOWN_ value, so the checkbox is still offered
		// on later visits.
		PlayerOptions.Options.AllowClipShaders = isChecked ? PlayerOptions.ClipShaderValue.ENABLED : PlayerOptions.ClipShaderValue.DISABLED;
	}

	void OnDestroy() {
		PlayerOptions.Options.Flush();
	}
}
