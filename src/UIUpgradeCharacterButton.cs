/*
 * Button that replaces the unit on the focused build site with its upgrade. Start checks that the
 * site holds exactly one unit with an upgrade template and that any unlock key for the upgrade is
 * unlocked, and destroys the button otherwise. While enabled, it follows the game's resource count
 * and is enabled only when the balance covers the upgrade's unitValue. A click buys the upgrade at
 * the site, hands occupancy to the new unit, copies the old turret's aim to it and exits the old
 * unit.
 */
using UnityEngine;
using System;

public class UIUpgradeCharacterButton : MonoBehaviour
{
	[System.NonSerialized]	public GameObject buildSiteFocus;
	
	private GameObject				unitOfFocus;
	private Character				unitCharacter;
	private Transform				hudFocus;
	
	void Start()
	{
		if(buildSiteFocus == null)
		{
			Debug.LogError("Trying to upgrade a unit, but the hud has no focus!");
			GameObject.Destroy(this.gameObject);
			return;
		}
		
		// The site must hold exactly one unit under "Attach"; zero or several units remove the
		// button.
		if(buildSiteFocus.transform.FindChild("Attach").GetChildCount() != 1)
		{
			Debug.LogError("Trying to upgrade a unit, but the hud has no focus!");
			GameObject.Destroy(this.gameObject);
			return;
		}
		
		hudFocus = buildSiteFocus.transform;
		//if the hudFocus isnt a build site, stop trying to be silly
		if(hudFocus.FindChild("Attach").GetChildCount() != 1)
		{
			Debug.LogError("Trying to upgrade a unit, but the hud has no focus!");
			GameObject.Destroy(this.gameObject);
			return;
		}
		
		unitOfFocus = hudFocus.FindChild("Attach").GetChild(0).gameObject;
		if(unitOfFocus != null)
		{
			unitCharacter = unitOfFocus.GetComponent<Character>();	
		}
		
		if ( unitCharacter == null || unitCharacter.upgradeTemplate == null ) {
			GameObject.Destroy(this.gameObject);
			return;
		}
		
		Character upgradeComponent = unitCharacter.upgradeTemplate.GetComponent<Character>();
		if ( !string.IsNullOrEmpty( upgradeComponent.upgradeUnlockKey)) {
			if ( !PlayerProfile.Profile.IsUpgradeUnlocked( upgradeComponent.upgradeUnlockKey, upgradeComponent.upgradeUnlockValue )) 
			{
				// No return follows, but Destroy takes effect at the end of the frame, so the call
				// below still runs once.
				GameObject.Destroy(this.gameObject);
			}
		}
		
		// Sets the initial enabled state before any resource change arrives.
		OnResourceCountChanged( GameState.Instance.ResourceBalance );
	}

	void Update()
	{
	}
	
	void OnEnable()
	{
		GameState.Instance.ResourceCountChanged += new GameState.ResourceCountDelegate( OnResourceCountChanged );
	}
	
	void OnDisable()
	{
		GameState.Instance.ResourceCountChanged -= new GameState.ResourceCountDelegate( OnResourceCountChanged );
	}
	
	void OnResourceCountChanged( float newValue )
	{
		if (unitCharacter != null && unitCharacter.upgradeTemplate != null) {
			// For an upgrade costing 200, a balance of 150 disables the button and a balance of
			// 200 enables it.
			if ( newValue >= unitCharacter.upgradeTemplate.GetComponent<Character>().unitValue ) {
				GetComponent<UIImageButtonExt>().EnabledState = true;
			}
			else {
				GetComponent<UIImageButtonExt>().EnabledState = false;		
			}
		}
	}

	void OnClick()
	{
		//given the focus from the hud...build the unit...
		//update the player resources
		GameObject	newUnit = GameState.Instance.purchasePlayerUnit(unitCharacter.upgradeTemplate, hudFocus);
		if(newUnit != null)
		{
			BuildSite buildSite = hudFocus.GetComponent<BuildSite>();	
			if(buildSite != null)
			{
				// Unoccupying and then occupying swaps the site's occupant to the new unit.
				buildSite.onUnoccupy();
				buildSite.onOccupy(newUnit);
			}

			BaseTurret	oldTurret = unitOfFocus.GetComponent< BaseTurret >();
			BaseTurret	newTurret = newUnit.GetComponent< BaseTurret >();
			// The new turret takes the old one's target mask, current yaw and pitch, and their
			// targets, so it keeps facing the same way.
			newTurret.targetLayerMask = oldTurret.targetLayerMask;
			newTurret.yaw = oldTurret.yaw;
			newTurret.pitch = oldTurret.pitch;
			newTurret.yawTarget = oldTurret.yawTarget;
			newTurret.pitchTarget = oldTurret.pitchTarget;
		
			// The old turret is read above, before the old unit is passed to exitUnit.
			GameState.Instance.exitUnit(unitOfFocus);
		}
		HudInterface.Instance.hideUpgradeMenu();
	}
}
