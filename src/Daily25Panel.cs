/*
 * Binds a checkbox to the profile's AutoBread setting; when the setting is switched on, any
 * floating capsule found in the scene is docked.
 */
using UnityEngine;

public class Daily25Panel : MonoBehaviour {
	public UICheckbox	checkbox;
	
	void Awake() {
		checkbox.startsChecked = PlayerProfile.Profile.AutoBread;
	}

	public void OnAutoBreadChange(bool isEnabled) {
		PlayerProfile.Profile.AutoBread = checkbox.isChecked;
		
		if (isEnabled) {
			FloatingCapsule floatie = FindObjectOfType(typeof(FloatingCapsule)) as FloatingCapsule;
			if (floatie != null) {
				floatie.DockCapsule();
			}
		}
	}
}
