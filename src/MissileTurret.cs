/*
 * A turret with a single launcher root that fires the MissileLauncher children beneath it at
 * targetLock. It chooses targets by maximum speed. The lock test, the deltaT timestep and the
 * target fields come from BaseTurret. Its persistence extends the base data with the firing stats
 * and one subgroup per launcher child.
 */
using UnityEngine;

[RequireComponent(typeof(Character))]
public class MissileTurret : BaseTurret
{
	// Launcher weaponry.
	public float SHIELD_DAMAGE;
	public bool prefersSheilds; // Am I a bullet magnet?
	public Transform launcherRoot;
	private float timeToFire;
  public string damageUpgradeKey;
  public string rateUpgradeKey; 
	public float FIRE_PERIOD = 1;
	public float FIRE_DAMAGE = 1;
  private int missileTube;
  
  #region Persistence

  /// <summary>
  /// The base class writes its data first; launcher subgroups are then keyed by bare child index
  /// ("0", "1", ...).
  /// </summary>
  public override bool Store( NVStore.NGroup toGroup ) {
    base.Store(toGroup);

		toGroup.AddValue("timeToFire", timeToFire);
    toGroup.AddValue("missileTube", missileTube);
		toGroup.AddValue("FIRE_PERIOD", FIRE_PERIOD);
		toGroup.AddValue("FIRE_DAMAGE", FIRE_DAMAGE);
		toGroup.AddValue("SHIELD_DAMAGE", SHIELD_DAMAGE);

		if(launcherRoot != null) {
			for(int l_i = 0; l_i < launcherRoot.childCount; ++l_i) {
				NVStore.NGroup l_gun = toGroup.AddGroup((l_i.ToString()));
				// First child is the weapon itself.
	      Transform weapon = launcherRoot.transform.GetChild(l_i);
				weapon.GetComponent<MissileLauncher>().Store(l_gun);
			}
		}

		return true;

	}
	
  public override bool Load( NVStore.NGroup fromGroup ) {
    // Must mirror Store's order and keys, and calls base.Load first just as Store calls base.Store
    // first.
    base.Load(fromGroup);

    timeToFire = fromGroup.GetValueFloat("timeToFire", 0);
    missileTube = fromGroup.GetValueInt("missileTube", 0);
		FIRE_PERIOD = fromGroup.GetValueFloat("FIRE_PERIOD", FIRE_PERIOD);
		FIRE_DAMAGE = fromGroup.GetValueFloat("FIRE_DAMAGE", FIRE_DAMAGE);
		SHIELD_DAMAGE = fromGroup.GetValueFloat("SHIELD_DAMAGE", SHIELD_DAMAGE);
    
		if(launcherRoot != null) {
			for(int l_i = 0; l_i < launcherRoot.childCount; ++l_i) {
				NVStore.NGroup l_gun = fromGroup.GetGroup((l_i.ToString()));
				if(l_gun != null) {
					// First child is the weapon itself.
					Transform weapon = launcherRoot.transform.GetChild(l_i);
					weapon.GetComponent<MissileLauncher>().Load(l_gun);
				}
			}
		}

		return true;
	}

  public override void PostLoad() {
		base.PostLoad();
	}

	#endregion
  
	#region MonoBehaviour
  public override void Start() {
		base.Start();

		// Set after base.Start so that this target selector is the one left in place.
		acquireTarget = getMaxSpeedTarget;
  }
	
  public override void Update() {
		// base.Update runs before the countdown, which then uses the base class's deltaT.
		base.Update();

    // Update our local time trackers.
		timeToFire -= deltaT;
    
    #region Weapon Firing
    // Check for firing.
    if(timeToFire <= 0) { // Check we have a target.
			fireWeapon();
		}
    #endregion
  }
	#endregion

  #region Firing
	private void fireWeapon() {
		// The timer is reset only when locked, so an unlocked turret retries every frame.
		if( IsLockedOn ) {
      // Reset fire timer.
      timeToFire = FIRE_PERIOD;

			float f_delay = 0.01f;

			if(launcherRoot != null) {
				// Example: FIRE_DAMAGE 8 across 4 launchers gives 2 per launcher. The shield share
				// is split the same way.
				float damagePerLauncher = FIRE_DAMAGE/launcherRoot.childCount;
				float shieldDamagePerLauncher = SHIELD_DAMAGE/launcherRoot.childCount;
				// Fire it up!
				for ( int l_i = 0; l_i < launcherRoot.childCount; ++l_i) {
					// First child is the weapon itself.
					MissileLauncher launcher = launcherRoot.GetChild(l_i).GetComponent<MissileLauncher>();
					if(launcher != null) {
						// Offset the firing by a cycle per missile.
						launcher.Fire(targetLock.transform, f_delay, GetComponent<Character>().UnitTeam, damagePerLauncher, shieldDamagePerLauncher);
						// Consecutive launchers fire 0.15 apart: 0.01, 0.16, 0.31, ...
						f_delay += 0.15f;
					}
				}
			}
		}
	}
  #endregion
  
	public override void FillOutStatusPanel(UnitUpgradePanel upgradePanel) {
		base.FillOutStatusPanel(upgradePanel);

		upgradePanel.damageBar.sliderValue = Mathf.Clamp(FIRE_DAMAGE/DAMAGE_INDICATOR_MAX,0,1);
		// Volley rate divided by 5, times the launcher count, clamped to 0..1. Example: a period
		// of 1 with 3 launchers gives 0.6.
		upgradePanel.rateBar.sliderValue = Mathf.Clamp((1.0f/FIRE_PERIOD)/5.0f*launcherRoot.childCount,0,1);
	}

  public override void ApplyUpgrades() {
		base.ApplyUpgrades();
		
		// Apply upgrades.
		FIRE_DAMAGE = PlayerProfile.Profile.Upgrades.UpgradeThisValue(damageUpgradeKey, FIRE_DAMAGE);
		SHIELD_DAMAGE = PlayerProfile.Profile.Upgrades.UpgradeThisValue(damageUpgradeKey, SHIELD_DAMAGE);
		// Example: a period of 0.5 is a rate of 2; if the upgrade returns 4, the period becomes
		// 0.25.
		FIRE_PERIOD = 1.0f/(PlayerProfile.Profile.Upgrades.UpgradeThisValue(rateUpgradeKey,1.0f/FIRE_PERIOD));
  }
}
