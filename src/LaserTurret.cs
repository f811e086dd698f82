/*
 * Runs a continuous beam weapon on top of BaseTurret. Every Update calls fireWeapon, which deals
 * per-second damage scaled by the frame time, either to everything in the boresight in manual mode
 * or to the locked target, and redraws the beams on each firing frame. Particles and the object's
 * AudioSource start and stop only when isFiring changes. Only the damage rate is persisted and
 * upgraded here; range and targeting come from BaseTurret, with getMaxShieldTarget installed as
 * the target picker.
 */
#region USINGS
using UnityEngine;
using System.Collections.Generic;
#endregion USINGS

[RequireComponent(typeof(Character))]
public class LaserTurret : BaseTurret
{
	#region BASETURRET ODDS AND ENDS

	public override bool Store (NVStore.NGroup toGroup)
	{
		// let BaseTurret store
		base.Store(toGroup);

		// store this vehicle's extra data
		toGroup.AddValue("FIRE_DAMAGE_PER_SECOND", FIRE_DAMAGE_PER_SECOND);
		
		return true;
	}

	public override bool Load(NVStore.NGroup fromGroup)
	{
		// load BaseTurret
		base.Load(fromGroup);

		// read this vehicle's extra data
		FIRE_DAMAGE_PER_SECOND = fromGroup.GetValueFloat("FIRE_DAMAGE_PER_SECOND", FIRE_DAMAGE_PER_SECOND);
		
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
		acquireTarget = getMaxShieldTarget;
	}

	#endregion BASETURRET ODDS AND ENDS

	#region VARIABLES
	// stuff
	public float FIRE_DAMAGE_PER_SECOND = 1f;
	public string damageUpgradeKey;
	public Transform[] effectNodes;
	private bool isFiring;
	#endregion VARIABLES

	#region UNITY CALLBACKS
	public override void Update()
	{
		base.Update();

		// Runs every frame with no cooldown, so damage is continuous and scaled by deltaT.
		fireWeapon(deltaT);
	}
	#endregion UNITY CALLBACKS
	
	#region PRIVATE METHODS
	private void fireWeapon(float deltaT)
	{
		bool wasFiring = false;

		if(manualMode) {
			List<GameObject> victims = getTargetsInBoresight(FIRE_RANGE, (int) targetLayerMask);
			
			// fire at each victim
			foreach(GameObject v in victims) {
				Destructable d = v.GetComponent<Destructable>();
				// Manual mode gives each victim 1.25 times the base rate: 8 per second over a 0.05
				// step is 0.5 per victim.
				d.LaserDamage(1.25f * FIRE_DAMAGE_PER_SECOND * deltaT, GetComponent<Character>().UnitTeam, transform.position);
			}
			
			if(victims.Count > 0) {
				wasFiring = true;
			}
			
		} else if (IsLockedOn) {
			wasFiring = true;
			
			Destructable d = targetLock.GetComponent<Destructable>();
			if(d != null)
			{
				d.LaserDamage(FIRE_DAMAGE_PER_SECOND * deltaT, GetComponent<Character>().UnitTeam, transform.position);
			}
		}
			
		// fire effects
		if(wasFiring)
		{
			foreach(Transform ell in effectNodes)
			{
				// position ray
				LineRenderer lr = ell.GetComponentInChildren<LineRenderer>();
				if(lr != null)
				{
					// Beam length is FIRE_RANGE in manual mode or when there is no target
					// position, otherwise the distance to the target; the beam always follows the
					// node's forward axis.
					float rayLen = FIRE_RANGE;
					if(targetPosition != null && !manualMode)
					{
						Vector3 diff = targetPosition.position - lr.transform.position;
						rayLen = diff.magnitude;
					}
					
					lr.enabled = true;
					lr.SetPosition(0, lr.transform.position);
					lr.SetPosition(1, lr.transform.position + rayLen * ell.forward);
				}
			}
			
			// on state change...
			if(!isFiring)
			{
				foreach(Transform ell in effectNodes)
				{
					ParticleSystem ps = ell.GetComponentInChildren<ParticleSystem>();
					if(ps != null)
					{
						ps.Play();
					}
				}
				
				// Audio comes from this object's own AudioSource and starts together with the
				// particles on the transition into firing.
				AudioSource aud = GetComponent<AudioSource>();
				if(aud != null)
				{
					aud.Play();
				}

				isFiring = true;
			}
		}
		else
		{
			// kill rays
			foreach(Transform ell in effectNodes)
			{
				LineRenderer lr = ell.GetComponentInChildren<LineRenderer>();
				if(lr != null)
				{
					lr.enabled = false;
				}
			}
			
			// on state change...
			if(isFiring)
			{
				foreach(Transform ell in effectNodes)
				{
					ParticleSystem ps = ell.GetComponentInChildren<ParticleSystem>();
					if(ps != null)
					{
						ps.Stop();
					}
				}
				
				AudioSource aud = GetComponent<AudioSource>();
				if(aud != null)
				{
					aud.Stop();
				}
				
				isFiring = false;
			}
		}
	}
	#endregion PRIVATE METHODS

	#region PUBLIC METHODS

	public override void FillOutStatusPanel(UnitUpgradePanel upgradePanel)
	{
		base.FillOutStatusPanel(upgradePanel);
		
		// The damage bar shows the rate divided by 10000, so 2500 per second fills a quarter; the
		// rate bar is always full.
		upgradePanel.damageBar.sliderValue = Mathf.Clamp(FIRE_DAMAGE_PER_SECOND / 100f / 100f, 0f, 1f);
		upgradePanel.rateBar.sliderValue = Mathf.Clamp(1f, 0f, 1f);
	}
	
	public override void ApplyUpgrades() {
		
		// let parent do thingy first
		base.ApplyUpgrades();
		
		// apply my upgrades
		FIRE_DAMAGE_PER_SECOND = PlayerProfile.Profile.Upgrades.UpgradeThisValue(damageUpgradeKey, FIRE_DAMAGE_PER_SECOND);		
	}

	#endregion PUBLIC METHODS
}
