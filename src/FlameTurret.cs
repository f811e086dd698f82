/*
 * Runs a flame weapon on top of BaseTurret's targeting. Update counts timeToFire down, and once it
 * reaches zero fireWeapon acts: in manual mode it burns everything in the boresight, otherwise it
 * applies area damage around the locked target. A hit restarts the countdown from FIRE_PERIOD.
 * Particle effects and audio switch only when the firing state flips, tracked by isFiring. Store
 * and Load persist the countdown and weapon stats, and ApplyUpgrades rescales those stats through
 * the player profile's upgrades.
 */
#region USINGS
using UnityEngine;
using System.Collections.Generic;
#endregion USINGS

[RequireComponent(typeof(Character))]
public class FlameTurret : BaseTurret
{
	#region BASETURRET ODDS AND ENDS

	public override bool Store (NVStore.NGroup toGroup)
	{
		// let BaseTurret store
		base.Store(toGroup);

		// store this vehicle's extra data
		toGroup.AddValue("timeToFire", timeToFire);
		toGroup.AddValue("FIRE_PERIOD", FIRE_PERIOD);
		toGroup.AddValue("FIRE_DAMAGE", FIRE_DAMAGE);
		toGroup.AddValue("SHIELD_DAMAGE", SHIELD_DAMAGE);
		
		return true;
	}

	public override bool Load(NVStore.NGroup fromGroup)
	{
		// load BaseTurret
		base.Load(fromGroup);

		// read this vehicle's extra data
		timeToFire = fromGroup.GetValueFloat("timeToFire", 0);
		// Each stat falls back to its current value when absent from the group; timeToFire above
		// falls back to 0 instead, so the turret tries to fire on its first update.
		FIRE_PERIOD = fromGroup.GetValueFloat("FIRE_PERIOD", FIRE_PERIOD);
		FIRE_DAMAGE = fromGroup.GetValueFloat("FIRE_DAMAGE", FIRE_DAMAGE);
		SHIELD_DAMAGE = fromGroup.GetValueFloat("SHIELD_DAMAGE", SHIELD_DAMAGE);
		
		return true;
	}

	public override void PostLoad()
	{
		base.PostLoad();
	}

	public override void Start ()
	{
		base.Start();
		// Set after base.Start so that this picker is the one in effect once setup finishes.
		acquireTarget = getMinDistanceTarget;
	}

	#endregion BASETURRET ODDS AND ENDS

	#region VARIABLES
	public float FIRE_PERIOD = 1f;
	public float FIRE_DAMAGE = 1f;
	public float SHIELD_DAMAGE;
	public float AREA_DAMAGE_RANGE;
	public string damageUpgradeKey;
	public string rateUpgradeKey;
	private float timeToFire;
	private bool isFiring;
	public Transform[] flameEffects;
	public Transform flameAudioOn;
	public Transform flameAudioLoop;
	#endregion VARIABLES

	#region UNITY CALLBACKS
	public override void Update()
	{
		base.Update();

		// fire
		timeToFire -= deltaT;
		// fireWeapon resets timeToFire only when it actually hits something; otherwise the
		// countdown stays at or below zero and fireWeapon is retried every frame until a target
		// appears. With FIRE_PERIOD 1, a held target takes damage once per second while the flame
		// effects keep playing between hits.
		if(timeToFire <= 0) {
			fireWeapon();
		}
	}
	#endregion UNITY CALLBACKS
	
	#region PRIVATE METHODS
	private void areaDamage(Vector3 position, float areaDamageRange, float areaDamage)
	{
		// OverlapSphere returns colliders whose volume touches the sphere. The loop below then
		// keeps only those whose transform origin lies within range, comparing squared distances
		// to avoid a square root. With range 3, a collider centred 3.5 away is overlapped but
		// skipped.
		Collider[] colliders = Physics.OverlapSphere(position, areaDamageRange, (int) targetLayerMask);

		float areaDamageRangeSqr = areaDamageRange * areaDamageRange;

		foreach(Collider col in colliders)
		{
			float distSqr = (position - col.transform.position).sqrMagnitude;

			if(distSqr > areaDamageRangeSqr)
			{
				continue;
			}

			Destructable dest = col.GetComponent<Destructable>();
			if(dest != null)
			{
				dest.FlameDamage(areaDamage, 0f, GetComponent<Character>().UnitTeam, pitchNode.transform.position);
			}
			else
			{
				// Colliders on targetLayerMask are expected to carry a Destructable; any others
				// are logged and skipped.
				Debug.LogError(col.gameObject.ToString() + " has no Destructable component...?");
			}
		}
	}

	private void fireWeapon()
	{
		bool wasFiring = false;

		if(manualMode) {
			// Manual mode hits every object on targetLayerMask within FIRE_RANGE in the boresight,
			// at 1.25 times FIRE_DAMAGE, e.g. 4 becomes 5 per victim.
			List<GameObject> victims = getTargetsInBoresight(FIRE_RANGE, (int) targetLayerMask);
			
			// fire at each victim
			foreach(GameObject v in victims) {
				Destructable d = v.GetComponent<Destructable>();

				d.FlameDamage(FIRE_DAMAGE * 1.25f, 0f, GetComponent<Character>().UnitTeam, pitchNode.transform.position);
			}
			
			if(victims.Count > 0) {
				wasFiring = true;
				timeToFire = FIRE_PERIOD;
			}
			
		} else if (IsLockedOn) {
			wasFiring = true;
			
			// found our guy within range? then fireeee
			timeToFire = FIRE_PERIOD;
			
			// Locked mode damages everything on targetLayerMask within AREA_DAMAGE_RANGE of the
			// locked target's position, the target included, at plain FIRE_DAMAGE.
			areaDamage(targetLock.transform.position, AREA_DAMAGE_RANGE, FIRE_DAMAGE);
		}
		
		// Effects start and stop only when isFiring changes; flameAudioOn is played at the start,
		// while only the loop is stopped when firing ends.
		if(wasFiring) // start firing
		{
			// on state change...
			if(!isFiring)
			{
				foreach(Transform ell in flameEffects)
				{
					ParticleSystem ps = ell.GetComponent<ParticleSystem>();
					if(ps != null)
					{
						ps.Play();
					}
				}
				if(flameAudioLoop != null)
				{
					AudioSource aud = flameAudioLoop.GetComponent<AudioSource>();
					if(aud!=null)
					{
						aud.Play();
					}
				}
				if(flameAudioOn != null)
				{
					AudioSource aud = flameAudioOn.GetComponent<AudioSource>();
					if(aud!=null && !aud.isPlaying)
					{
						aud.Play();
					}
				}
			}
			
			isFiring = true;
		}
		
		if(!wasFiring) // stop firing
		{
			// on state change...
			if(isFiring)
			{
				foreach(Transform ell in flameEffects)
				{
					ParticleSystem ps = ell.GetComponent<ParticleSystem>();
					if(ps != null)
					{
						ps.Stop();
					}
				}
				if(flameAudioLoop != null)
				{
					AudioSource aud = flameAudioLoop.GetComponent<AudioSource>();
					if(aud!=null)
					{
						aud.Stop();
					}
				}
			}
			
			isFiring = false;
		}
	}
	#endregion PRIVATE METHODS

	#region PUBLIC METHODS

	public override void FillOutStatusPanel(UnitUpgradePanel upgradePanel)
	{
		base.FillOutStatusPanel(upgradePanel);
		
		upgradePanel.damageBar.sliderValue = Mathf.Clamp(FIRE_DAMAGE / DAMAGE_INDICATOR_MAX, 0f, 1f);
		// The rate bar shows shots per second divided by 5: FIRE_PERIOD 0.5 gives 2/5 = 0.4, and
		// any period of 0.2 or less fills the bar.
		upgradePanel.rateBar.sliderValue = Mathf.Clamp(1f / FIRE_PERIOD / 5f, 0f, 1f);
	}
	
	public override void ApplyUpgrades() {
		
		// let parent do thingy first
		base.ApplyUpgrades();
		
		// apply my upgrades
		FIRE_DAMAGE = PlayerProfile.Profile.Upgrades.UpgradeThisValue(damageUpgradeKey, FIRE_DAMAGE);
		// SHIELD_DAMAGE is scaled with the same damage key as FIRE_DAMAGE.
		SHIELD_DAMAGE = PlayerProfile.Profile.Upgrades.UpgradeThisValue(damageUpgradeKey, SHIELD_DAMAGE);
		// The rate upgrade works on shots per second and is then turned back into a period: period
		// 1 is rate 1, and if the upgraded rate comes back as 1.25, the period becomes 0.8.
		FIRE_PERIOD = 1f / PlayerProfile.Profile.Upgrades.UpgradeThisValue(rateUpgradeKey, (1f / FIRE_PERIOD));		
	}

	#endregion PUBLIC METHODS
}
