/*
 * A weapon pod that mounts on a BaseTurret and fires the MissileLauncher children under its left
 * and right launcher roots. Each frame it counts timeToFire down. Once the timer reaches zero and
 * the owner's target is within FIRE_RANGE and within maxTargetAngularError degrees of pitchNode's
 * aim, it fires one staggered volley. Store saves the owner by GameObject name. PostLoad finds
 * that object again and calls AttachMeTo, which snaps the pod and both bases onto the owner's
 * attach points. ApplyUpgrades rescales damage, rate and range through the player profile.
 */
using UnityEngine;
using System;

public class MissilePod : MonoBehaviour, IPersistent, IPod
{
  // Launcher Stuff.
  public float SHIELD_DAMAGE;
  public Transform launcherRootLeft;
	public Transform launcherRootRight;
	/// <summary>
	/// Update lowers this and fireWeapon resets it to FIRE_PERIOD only on a successful lock. While
	/// no lock exists it stays at or below zero, so a fire attempt is made every frame until one
	/// succeeds.
	/// </summary>
	private float timeToFire;
  public string damageUpgradeKey;
  public string rateUpgradeKey; 
  public string rangeUpgradeKey;
	/// <summary>
	/// Time between volleys. ApplyUpgrades upgrades its reciprocal, the volley rate, rather than
	/// the period itself.
	/// </summary>
	public float FIRE_PERIOD = 1;
	/// <summary>
	/// Total damage per volley, which fireWeapon divides evenly among all launcher children.
	/// </summary>
	public float FIRE_DAMAGE = 1;
	public float FIRE_RANGE = 64;
  /// <summary>
  /// Degrees between pitchNode's forward and the direction to the target; IsLockedOn needs the
  /// angle to be below this.
  /// </summary>
  public float maxTargetAngularError = 15;
  private int missileTube;

  // Positioning nodes.
	public Transform pitchNode;
	public Transform attachBaseLeft;
  public Transform attachBaseRight;

  // Owner/persistence.
  [NonSerialized] public BaseTurret owner;
	/// <summary>
	/// Holds the owner's name from Load until PostLoad can resolve it to a BaseTurret.
	/// </summary>
	private string ownerName;

  private bool isFiring;

  #region Persistence
  
  public virtual bool Store( NVStore.NGroup toGroup ) {
		// owner must already be set, because its GameObject name is what PostLoad later searches
		// for.
		toGroup.AddValue("owner", owner.gameObject.name);

		toGroup.AddValue("timeToFire", timeToFire);
    toGroup.AddValue("missileTube", missileTube);
		toGroup.AddValue("FIRE_PERIOD", FIRE_PERIOD);
		toGroup.AddValue("FIRE_DAMAGE", FIRE_DAMAGE);
		toGroup.AddValue("SHIELD_DAMAGE", SHIELD_DAMAGE);
		toGroup.AddValue("FIRE_RANGE", FIRE_RANGE);

		if(launcherRootLeft != null) {
			for(int l_i = 0; l_i < launcherRootLeft.childCount; ++l_i) {
				// Launcher subgroups are keyed by side and child index ("L0", "L1", ...). Load
				// matches them the same way, so reordering the children changes which launcher
				// gets which state.
				NVStore.NGroup l_gun = toGroup.AddGroup(("L" + l_i.ToString()));
				// First child is the weapon itself.
	      Transform weapon = launcherRootLeft.transform.GetChild(l_i);
				// Each child under a launcher root is expected to carry a MissileLauncher.
				weapon.GetComponent<MissileLauncher>().Store(l_gun);
			}
		}
    if(launcherRootRight != null) {
			for(int l_i = 0; l_i < launcherRootRight.childCount; ++l_i) {
				NVStore.NGroup l_gun = toGroup.AddGroup(("R" + l_i.ToString()));
				// First child is the weapon itself.
	      Transform weapon = launcherRootRight.transform.GetChild(l_i);
				weapon.GetComponent<MissileLauncher>().Store(l_gun);
			}
		}

		return true;

	}
	
  public virtual bool Load( NVStore.NGroup fromGroup ) {
		ownerName = fromGroup.GetValue("owner");
    // A missing timer loads as 0, which makes the pod ready to fire at once. The stat fields fall
    // back to their current values.
    timeToFire = fromGroup.GetValueFloat("timeToFire", 0);
    missileTube = fromGroup.GetValueInt("missileTube", 0);
		FIRE_PERIOD = fromGroup.GetValueFloat("FIRE_PERIOD", FIRE_PERIOD);
		FIRE_DAMAGE = fromGroup.GetValueFloat("FIRE_DAMAGE", FIRE_DAMAGE);
		SHIELD_DAMAGE = fromGroup.GetValueFloat("SHIELD_DAMAGE", SHIELD_DAMAGE);
		FIRE_RANGE = fromGroup.GetValueFloat("FIRE_RANGE", FIRE_RANGE);

		if(launcherRootLeft != null) {
			for(int l_i = 0; l_i < launcherRootLeft.childCount; ++l_i) {
				NVStore.NGroup l_gun = fromGroup.GetGroup(("L" + l_i.ToString()));
				// A missing subgroup leaves that launcher's state untouched, so saves with fewer
				// launchers than the pod now has still load.
				if(l_gun != null) {
					// First child is the weapon itself.
					Transform weapon = launcherRootLeft.transform.GetChild(l_i);
					weapon.GetComponent<MissileLauncher>().Load(l_gun);
				}
			}
		}
		if(launcherRootRight != null) {
			for(int l_i = 0; l_i < launcherRootRight.childCount; ++l_i) {
				NVStore.NGroup l_gun = fromGroup.GetGroup(("R" + l_i.ToString()));
				if(l_gun != null) {
					// First child is the weapon itself.
					Transform weapon = launcherRootRight.transform.GetChild(l_i);
					weapon.GetComponent<MissileLauncher>().Load(l_gun);
				}
			}
		}

		return true;
	}

	public virtual void PostLoad() {
    // We need to re-bind the pods to the turret owner.
		if(!string.IsNullOrEmpty(ownerName)) {
			// Lookup is by scene-wide name, so the owner's name must be unique. If nothing is
			// found, owner keeps its previous value and attaching only happens when that value is
			// non-null.
			GameObject player = GameObject.Find(ownerName);
	    if(player != null) owner = player.GetComponent<BaseTurret>();
		}
		
		if(owner != null) {
			AttachMeTo(owner);
		}
	}

	#endregion
	
	
	public bool IsLockedOn {
		get {
      // Requires owner to be set. Range is measured from the pod's position, while the angle is
      // measured from pitchNode. Example with defaults: a target 50 units away and 10° off aim is
      // locked, but the same target 20° off is not.
      return ((owner.targetPosition != null) && (    
			  (Vector3.Distance(transform.position, owner.targetPosition.position) < FIRE_RANGE) &&
			  Quaternion.Angle(Quaternion.LookRotation(pitchNode.forward), Quaternion.LookRotation(owner.targetPosition.position - pitchNode.position )) < maxTargetAngularError )
			);
		}
	}

	#region MonoBehaviour
  void Start() {
  }

  void Update() {
    #region Time Update
    // Update our local time trackers.
    float deltaT = Config.ToTimestep(Time.deltaTime);
		// Frame time is converted by Config.ToTimestep, so FIRE_PERIOD is in those same units.
		timeToFire -= deltaT;
    #endregion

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
		// Beyond IsLockedOn, the owner must also hold a TargetLock object, which is what the
		// missiles are aimed at.
		if(IsLockedOn && owner.TargetLock != null) {
      // Reset fire timer.
      timeToFire = FIRE_PERIOD;

			float f_delay = 0.01f;

			// Both roots must exist for anything to fire. If either is null, the timer has still
			// been reset and the volley is lost.
			if(launcherRootLeft != null && launcherRootRight != null) {
				
				// Example: 2 left and 2 right launchers with FIRE_DAMAGE 8 give 2 damage each.
				// With no children the quotient is not finite, but both loops then do nothing.
				float damagePerLauncher = FIRE_DAMAGE/(launcherRootLeft.childCount+launcherRootRight.childCount);
				float shieldDamagePerLauncher = SHIELD_DAMAGE/(launcherRootLeft.childCount+launcherRootRight.childCount);
				// Fire it up!
	      for ( int l_i = 0; l_i < launcherRootLeft.childCount; ++l_i) {
					// First child is the weapon itself.
					MissileLauncher launcher = launcherRootLeft.GetChild(l_i).GetComponent<MissileLauncher>();
					if(launcher != null) {
						// Offset the firing by a cycle per missile.
						launcher.Fire(owner.TargetLock.transform, f_delay, owner.GetComponent<Character>().UnitTeam, damagePerLauncher, shieldDamagePerLauncher);
						// Delays run 0.01, 0.16, 0.31, ... and carry on into the right-side loop.
						// With 2 left launchers, the first right launcher starts at 0.31.
						f_delay += 0.15f;
					}
				}
	      for ( int l_i = 0; l_i < launcherRootRight.childCount; ++l_i) {
					// First child is the weapon itself.
					MissileLauncher launcher = launcherRootRight.GetChild(l_i).GetComponent<MissileLauncher>();
					if(launcher != null) {
						// Offset the firing by a cycle per missile.
						launcher.Fire(owner.TargetLock.transform, f_delay, owner.GetComponent<Character>().UnitTeam, damagePerLauncher, shieldDamagePerLauncher);
						f_delay += 0.15f;
					}
				}
			}
        
		}
	}
  #endregion

  #region Interface
  public void AttachMeTo(BaseTurret thisGuy) {
    // Each part is reparented and has its local position and rotation zeroed, so it sits exactly
    // on the owner's matching attach transform.
    transform.parent = thisGuy.attach_pod;
    transform.localRotation = Quaternion.identity;
    transform.localPosition = Vector3.zero;
    
    attachBaseLeft.parent = thisGuy.attach_missileLeft;
    attachBaseLeft.localRotation = Quaternion.identity;
    attachBaseLeft.localPosition = Vector3.zero;
    
    attachBaseRight.parent = thisGuy.attach_missileRight;
    attachBaseRight.localRotation = Quaternion.identity;
    attachBaseRight.localPosition = Vector3.zero;

    // This'll be stored for persistence.
    owner = thisGuy;
    owner.notifyPodAttached();
    
    // Grab the owner's color.
		attachBaseLeft.GetComponentInChildren<MeshRenderer>().sharedMaterial = owner.GetComponent<Character>().toggles[0].unselectedMaterial;
		attachBaseRight.GetComponentInChildren<MeshRenderer>().sharedMaterial = owner.GetComponent<Character>().toggles[0].unselectedMaterial;
	}
	
	public void ApplyUpgrades() {
    // Apply upgrades.
		FIRE_DAMAGE = PlayerProfile.Profile.Upgrades.UpgradeThisValue(damageUpgradeKey, FIRE_DAMAGE);
		SHIELD_DAMAGE = PlayerProfile.Profile.Upgrades.UpgradeThisValue(damageUpgradeKey, SHIELD_DAMAGE);
		// The rate is upgraded and then inverted back. Example: a period of 0.5 is a rate of 2,
		// and if the upgrade returns 4 the period becomes 0.25.
		FIRE_PERIOD = 1.0f/(PlayerProfile.Profile.Upgrades.UpgradeThisValue(rateUpgradeKey,1.0f/FIRE_PERIOD));
		FIRE_RANGE = PlayerProfile.Profile.Upgrades.UpgradeThisValue(rangeUpgradeKey,FIRE_RANGE);
  }
  #endregion

}
