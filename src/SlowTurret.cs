/*
 * Runs a turret that slows its locked target continuously instead of firing shots: each frame
 * while locked, it applies SLOW_DAMAGE scaled by deltaT, along with TIME_TO_SLOW. isFiring records
 * whether the child particle systems and the audio are running, so they start once when a lock
 * begins and stop once when it ends. Start selects the fastest target. Store and Load only pass
 * through to BaseTurret, so the slow fields are not saved.
 */
using UnityEngine;

public class SlowTurret : BaseTurret {
	public float SLOW_DAMAGE = 1.0f;
	public float TIME_TO_SLOW = 1.0f;
	
	public Transform particleAttachPoint;
	
	bool isFiring = false;
	
	#region PERSISTENCE

	public override bool Store(NVStore.NGroup toGroup)
	{
		base.Store(toGroup);
		
		return true;
	}
	
	public override bool Load(NVStore.NGroup fromGroup)
	{
		base.Load(fromGroup);
		
		return true;
	}

	public override void PostLoad()
	{
		base.PostLoad();
	}
	#endregion


	public override void Start ()
	{
		base.Start ();
		
		acquireTarget = getMaxSpeedTarget;
	
	}
	
	// Update is called once per frame
	public override void Update () 
	{
		
		base.Update ();
		
		if ( IsLockedOn )
		{			
			Destructable hitTarget  = targetLock.GetComponent<Destructable>();
			if ( hitTarget != null )
			{
				// Scaling by deltaT spreads the slow over time: SLOW_DAMAGE 1 with deltaT 0.02
				// applies 0.02 in that frame.
				hitTarget.SlowDamage(SLOW_DAMAGE * deltaT, TIME_TO_SLOW);
			}
			else
			{
				Debug.LogError(gameObject.ToString() + " has no destructable component?");
			}
			
			if ( !isFiring )
			{
				if ( particleAttachPoint != null)
				{
					// Iterating a Transform visits only its direct children, so particle systems
					// nested deeper are not started.
					foreach ( Transform particleAttach in particleAttachPoint )
					{
						ParticleSystem ps = particleAttach.GetComponent<ParticleSystem>();
						if ( ps )
						{
							ps.Play();
						}
					}
				}
				
				AudioSource audioSource = GetComponent<AudioSource>();
				if ( audioSource != null )
				{
					audioSource.Play();
				}		
			}
			// isFiring is set every locked frame, but the effects only start on the frame the lock
			// begins.
			isFiring = true;
		}
		else if ( isFiring )
		{
			if ( particleAttachPoint != null)
			{
				foreach ( Transform particleAttach in particleAttachPoint )
				{
					ParticleSystem ps = particleAttach.GetComponent<ParticleSystem>();
					if ( ps )
					{
						ps.Stop();
					}
				}
			}
			AudioSource audioSource = GetComponent<AudioSource>();
			if ( audioSource != null )
			{
				audioSource.Stop();
			}		
			isFiring = false;
		}
	}
	public override void FillOutStatusPanel(UnitUpgradePanel upgradePanel)
	{
		base.FillOutStatusPanel(upgradePanel);
		// normalize over all towers
		upgradePanel.damageBar.sliderValue = Mathf.Clamp(0f, 0, 1f);
		upgradePanel.rateBar.sliderValue = Mathf.Clamp(1f, 0, 1f);
	}
}
