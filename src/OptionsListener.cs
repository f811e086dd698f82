/*
 * First options page. On each enable it loads volume, render quality and object detail into its
 * controls and shows the device model. Change handlers store the new values, apply volume to the
 * audio listener at once, and re-apply graphics through any applicator in the scene. The
 * more-options button swaps in "panel_options2" and destroys this panel, and options are flushed
 * on destroy.
 */
using UnityEngine;

public class OptionsListener : MonoBehaviour {
	public UISlider volumeSlider;
	public UIPopupList renderQualityPopup;
	public UIPopupList objectDetailPopup;
	public UILabel deviceType;
	
	public UIButtonDelegate moreOptionsButton;
	
	void OnEnable() {
		volumeSlider.sliderValue = PlayerOptions.Options.MasterVolume;
		renderQualityPopup.selection = PlayerOptions.Options.GraphicsRenderQuality;
		objectDetailPopup.selection = PlayerOptions.Options.GraphicsObjectDetail;
		deviceType.text = SystemInfo.deviceModel;
		
		moreOptionsButton.OnClickEvent +=delegate {
			GameObject panel = Instantiate(Resources.Load("panel_options2")) as GameObject;
			if (panel != null) {
				panel.transform.parent        = transform.parent;
				panel.transform.localPosition = Vector3.zero;
				panel.transform.localRotation = Quaternion.identity;
				panel.transform.localScale    = Vector3.one;
			}
			// This kills this panel and its children.
			Destroy(this.gameObject);
		};
	}
		
	void OnVolumeSliderChange(float newValue) {
		PlayerOptions.Options.MasterVolume = newValue;
		AudioListener.volume = newValue;
	}
	
	void OnRenderQualitySelectionChange(string newValue) {
		PlayerOptions.Options.GraphicsRenderQuality = newValue;
		
		// With no applicator in the scene the new value is only stored until something applies it.
		GraphicsSettingsApplicator app = FindObjectOfType(typeof(GraphicsSettingsApplicator)) as GraphicsSettingsApplicator;
		if (app != null) { app.Apply(); }
	}
	
	void OnObjectDetailChange(string newValue) {
		PlayerOptions.Options.GraphicsObjectDetail = newValue;
		
		GraphicsSettingsApplicator app = FindObjectOfType(typeof(GraphicsSettingsApplicator)) as GraphicsSettingsApplicator;
		if (app != null) { app.Apply(); }
	}

	void OnDestroy() {
		PlayerOptions.Options.Flush();
	}
}
