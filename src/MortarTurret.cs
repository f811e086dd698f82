/*
 * A turret that picks the most distant target and leads it. It estimates the shell's flight time,
 * predicts the target's position that far ahead, and repeats this three times. If the prediction
 * is within FIRE_RANGE, it plays the fire animation and resets the timer. Shells are spawned later
 * through launchProjectile, which a barrel effect calls, toward the stored prediction and with
 * this turret's damage values.
 */
using UnityEngine;

[RequireComponent(typeof(Character))]
public class MortarTurret : BaseTurret
{
	// Specific turret attributes, used to modify upgrades.
	public float AREA_DAMAGE = 1;
	public float AREA_RADIUS = 15.0f;
	public float SHIELD_DAMAGE = 0;
	public int PROJECTILES_PER_FIRE = 1;
  public string damageUpgradeKey;
  public string rateUpgradeKey; 

	// Firing.
	public Transform attachShot;
	public string shotType;
	public MortarTurretEffects mortarEffects;
	public Animation animNode;
	public string fireAnimation;
	/// <summary>
	/// Counts down in Update and is reset only when a shot actually starts, so failed attempts
	/// repeat every frame.
	/// </summary>
	private float timeToFire;
	public float FIRE_PERIOD = 1;

	// Misc.
	private Vector3 estimatedFuturePosition;
	
	#region Persistence
  public override bool Store( NVStore.NGroup toGroup ) {
    // AREA_RADIUS is not stored, so after Load it keeps the value it already had.
    base.Store(toGroup);

		toGroup.AddValue("timeToFire", timeToFire);
		toGroup.AddValue("FIRE_PERIOD", FIRE_PERIOD);
		toGroup.AddValue("SHIELD_DAMAGE", SHIELD_DAMAGE);
		toGroup.AddValue("AREA_DAMAGE", AREA_DAMAGE);

		return true;

	}
	
  public override bool Load( NVStore.NGroup fromGroup ) {
    base.Load(fromGroup);

    timeToFire = fromGroup.GetValueFloat("timeToFire", 0);
		FIRE_PERIOD = fromGroup.GetValueFloat("FIRE_PERIOD", FIRE_PERIOD);
		SHIELD_DAMAGE = fromGroup.GetValueFloat("SHIELD_DAMAGE", SHIELD_DAMAGE);
		AREA_DAMAGE = fromGroup.GetValueFloat("AREA_DAMAGE", AREA_DAMAGE);

		return true;

	}

	public override void PostLoad() {
		base.PostLoad();
	}
	#endregion
	
	#region MonoBehaviour
	public override void Start() {
		base.Start();

		// Assigned after base.Start so that this selector is the one in effect.
		acquireTarget = getMaxDistanceTarget;
	}
	
	public override void Update() {
		// base.Update runs first; the countdown below uses the base class's deltaT.
		base.Update();
    
    #region Time Update
    // Update our local time trackers.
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
		if(IsLockedOn) {
			// Prediction needs a PathFollower on the target. Without one, an error is logged,
			// nothing fires and the timer stays expired.
			PathFollower follower = targetLock.GetComponent<PathFollower>();
			if(follower != null) {
				// Estimate the future position of the lock.
				float tOne = estimatedTimeToTarget(targetLock.transform.position);
				estimatedFuturePosition = follower.PredictPosition(tOne);
				float tTwo = estimatedTimeToTarget(estimatedFuturePosition);
				estimatedFuturePosition = follower.PredictPosition(tTwo);
				float tThree = estimatedTimeToTarget(estimatedFuturePosition);
				estimatedFuturePosition = follower.PredictPosition(tThree);

				Debug.Log(tOne.ToString() + " " + tTwo.ToString() + " " + tThree.ToString());
				// Is it in range?
				if((transform.position-estimatedFuturePosition).magnitude < FIRE_RANGE) {
					// Over arc-time (for visual ease atm), instantiate the thing.
					animNode.Play(fireAnimation);
					// The timer resets only when the prediction is in range, so out-of-range
					// targets are retried every frame.
					timeToFire = FIRE_PERIOD;
				}
			} else {
				// Something wickedly wrong.
				Debug.LogError(targetLock.ToString() + " has no Destructable component...?");
			}
		}
	}
	/// <summary>
	/// Aims at estimatedFuturePosition from the most recent fireWeapon call, and copies this
	/// turret's area damage, shield damage and radius onto the shell.
	/// </summary>
	public void launchProjectile(Transform initialPosition) {
		GameObject mortarShot = MortarShot.Launch(shotType,initialPosition,estimatedFuturePosition,GetComponent<Character>().UnitTeam);

		if(mortarShot != null) {
			MortarShot shotComponent = mortarShot.GetComponent<MortarShot>();
			if(shotComponent != null) {
				shotComponent.AREA_DAMAGE = AREA_DAMAGE;
				shotComponent.SHIELD_DAMAGE = SHIELD_DAMAGE;
				shotComponent.AREA_RADIUS = AREA_RADIUS;
			}
		}
	}

	// Returns time to reach, in the case it has a trajectory we can reach.
	private float estimatedTimeToTarget(Vector3 _targetPosition) {
		// The distance is measured from attachShot, so the estimate matches shells fired from that
		// point.
		Vector3 targetVector = _targetPosition-attachShot.position;

		// Naiive model
		float dxSq = (targetVector.x*targetVector.x + targetVector.z*targetVector.z);
		float dx = Mathf.Sqrt(dxSq);
		
		// Mirrors MortarShot.Launch, with -16 as half its default gravity. Example: dx 32 and a
		// height difference of 0 give vSq 512, so v ≈ 22.6.
		float vSq = -16.0f*dx*dx/(_targetPosition.y-attachShot.position.y-dx);

		if(vSq > 0) {
			float v = Mathf.Sqrt(vSq);
			// At 45° the horizontal speed is v, so flight time is dx/v; the example above gives
			// about 1.41.
			return dx/v;
		}

		// When no arc exists, 0 is returned, and the prediction then falls back to the target's
		// position at zero time ahead.
		return 0;
	}

	#endregion

	public override void FillOutStatusPanel(UnitUpgradePanel upgradePanel) {
		base.FillOutStatusPanel(upgradePanel);

			
		upgradePanel.damageBar.sliderValue = Mathf.Clamp(AREA_DAMAGE/DAMAGE_INDICATOR_MAX,0,1);
		// Shots per period divided by 5, times PROJECTILES_PER_FIRE, clamped to 0..1. Example: a
		// period of 0.5 with 2 projectiles gives 0.8.
		upgradePanel.rateBar.sliderValue = Mathf.Clamp((1.0f/FIRE_PERIOD)/5.0f*PROJECTILES_PER_FIRE,0,1);
	}

  public override void ApplyUpgrades() {
		base.ApplyUpgrades();

		// Apply upgrades.
		AREA_DAMAGE = PlayerProfile.Profile.Upgrades.UpgradeThisValue(damageUpgradeKey, AREA_DAMAGE);
		SHIELD_DAMAGE = PlayerProfile.Profile.Upgrades.UpgradeThisValue(damageUpgradeKey, SHIELD_DAMAGE);
		// The rate is upgraded and inverted back. Shield damage shares the damage key.
		FIRE_PERIOD = 1.0f/(PlayerProfile.Profile.Upgrades.UpgradeThisValue(rateUpgradeKey,1.0f/FIRE_PERIOD));
	}
}
