/*
 * Runs a turret that damages targets on a reload timer and drives its spin-up and spin-down
 * animation and audio. In manual mode it hits everything in its boresight; otherwise it hits only
 * its locked target. Start picks the target-selection delegate from prefersSheilds. Update counts
 * timeToFire down by deltaT and calls fireWeapon once it reaches zero. fireWeapon resets the timer
 * only when it actually fires, so with nothing to hit it retries every frame. Store and Load
 * persist the timer and the three stat fields, and ApplyUpgrades scales those stats by the
 * player's unlocked upgrade levels.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Character))]
public class ProjectileTurret : BaseTurret {
	public float FIRE_PERIOD = 1.0f;
	public float FIRE_DAMAGE = 1.0f;
	public float SHIELD_DAMAGE;
	
	public bool prefersSheilds;
	
	public string damageUpgradeKey;
	public string rateUpgradeKey;
	
	public Animation animNode;
	public string fireAnimationName;
	
	public string spinUpAnim;
	public string spinDownAnim;
	public ProjectileTurretEffects firingEffects;
	
	public Transform spinAudio;
	public float maxSpinVolume = 0.25f;
	
	/// <summary>
	/// Countdown to the next shot, reduced by deltaT each frame. It can go below zero while there
	/// is nothing to hit, so a newly acquired target is fired on at once.
	/// </summary>
	private float timeToFire;
	/// <summary>
	/// spinningUp and spinningDown latch the current spin state, so the crossfade and the audio
	/// swap run once per transition rather than every frame.
	/// </summary>
	private bool spinningUp;
	private bool spinningDown;
	
	#region PERSISTENCE

	public override bool Store(NVStore.NGroup toGroup)
	{
		base.Store(toGroup);
		
		toGroup.AddValue("timeToFire", timeToFire);
		toGroup.AddValue("FIRE_PERIOD", FIRE_PERIOD);
		toGroup.AddValue("FIRE_DAMAGE", FIRE_DAMAGE);
		toGroup.AddValue("SHIELD_DAMAGE", SHIELD_DAMAGE);
		
		return true;
	}
	
	public override bool Load(NVStore.NGroup fromGroup)
	{
		base.Load(fromGroup);
		
		// A save without a timer value loads as 0, so the turret fires on its first eligible
		// frame. The stat fields fall back to their current values.
		timeToFire = fromGroup.GetValueFloat("timeToFire", 0.0f);
		FIRE_PERIOD = fromGroup.GetValueFloat("FIRE_PERIOD", FIRE_PERIOD);
		FIRE_DAMAGE = fromGroup.GetValueFloat("FIRE_DAMAGE", FIRE_DAMAGE);
		SHIELD_DAMAGE = fromGroup.GetValueFloat("SHIELD_DAMAGE", SHIELD_DAMAGE);
		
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
		
		// Shield-preferring turrets aim at the target with the most shield, and the others at the
		// one with the least.
		if ( prefersSheilds )
		{
			acquireTarget = getMaxShieldTarget;
		}
		else
		{
			acquireTarget = getMinShieldTarget;
		}
	}
	
	// Update is called once per frame
	public override void Update () 
	{
		
		base.Update ();
		
		// spin up/down of item is determined by if we have a target
		
		if ( !string.IsNullOrEmpty(spinUpAnim) )
		{
			if ( (targetPosition != null) && !spinningUp )
			{
				// The fire loop is queued to start after the spin-up clip finishes.
				animNode.CrossFade(spinUpAnim, 0.1f);
				animNode.CrossFadeQueued(fireAnimationName, 0.1f);
				
				if (spinAudio != null)
				{
					spinUpAudio();
				}
				
				spinningUp = true;
				spinningDown = false;
			}
				
					
			// targetPosition is read once per frame, so only one of the two branches can run in a
			// given frame.
			if ( (targetPosition == null) && !spinningDown )
			{
				animNode.CrossFade(spinDownAnim, 0.1f);
				
				if (spinAudio != null)
				{
					spinDownAudio();
				}
				
				spinningUp = false;
				spinningDown = true;
			}
		}
		
		// fire at the target, if we should
		timeToFire -= deltaT;
		// fireWeapon leaves the timer unchanged when it has nothing to hit, so the check passes
		// again next frame.
		if ( timeToFire <= 0)
		{
			fireWeapon();
		}

	
	}
	/// <summary>
	/// Removes any fade-out and pitch-down components before adding or reusing fade-in and pitch-up
	/// ones, so opposing effects never sit on the object together. Reused components get timeToFade
	/// set back to 1.
	/// </summary>
	protected void spinUpAudio()
	{
		AudioFadeOut fadeOut = spinAudio.gameObject.GetComponent<AudioFadeOut>();
		if ( fadeOut != null )
		{
			Destroy(fadeOut);
		}
		
		AudioFadeIn fadeIn = spinAudio.gameObject.GetComponent<AudioFadeIn>();
		if ( fadeIn == null )
		{
			fadeIn = spinAudio.gameObject.AddComponent<AudioFadeIn>();
		}
		fadeIn.timeToFade = 1.0f;
		fadeIn.maxVolume = maxSpinVolume;
		
		
		AudioPitchDown pitchDown = spinAudio.gameObject.GetComponent<AudioPitchDown>();
		if ( pitchDown != null )
		{
			Destroy(pitchDown);
		}
		
		AudioPitchUp pitchUp = spinAudio.gameObject.GetComponent<AudioPitchUp>();
		if ( pitchUp == null )
		{
			pitchUp = spinAudio.gameObject.AddComponent<AudioPitchUp>();
		}
		pitchUp.timeToFade = 1.0f;
	}
	/// <summary>
	/// Mirror of spinUpAudio: strips the fade-in and pitch-up components, then adds or reuses
	/// fade-out and pitch-down.
	/// </summary>
	protected void spinDownAudio()
	{
		AudioFadeIn fadeIn = spinAudio.gameObject.GetComponent<AudioFadeIn>();
		if ( fadeIn != null )
		{
			Destroy(fadeIn);
		}
		
		AudioFadeOut fadeOut = spinAudio.gameObject.GetComponent<AudioFadeOut>();
		if ( fadeOut == null )
		{
			fadeOut = spinAudio.gameObject.AddComponent<AudioFadeOut>();
		}
		fadeOut.timeToFade = 1.0f;
		fadeOut.maxVolume = maxSpinVolume;
		
		AudioPitchUp pitchUp = spinAudio.gameObject.GetComponent<AudioPitchUp>();
		if ( pitchUp != null )
		{
			Destroy(pitchUp);
		}
		
		AudioPitchDown pitchDown = spinAudio.gameObject.GetComponent<AudioPitchDown>();
		if ( pitchDown == null )
		{
			pitchDown = spinAudio.gameObject.AddComponent<AudioPitchDown>();
		}
		pitchDown.timeToFade = 1.0f;
	}
	private void fireWeapon()
	{
		if ( manualMode )
		{
			// Manual fire hits every object in the boresight within FIRE_RANGE on the target mask,
			// at 1.25 times normal damage. For example, FIRE_DAMAGE 4 deals 5 to each target.
			List<GameObject> targetsInSight = getTargetsInBoresight(FIRE_RANGE, targetLayerMask);
			
			foreach ( GameObject aTarget in targetsInSight )
			{
				Destructable hitTarget = aTarget.GetComponent<Destructable>();
				
				if ( hitTarget != null )
				{
					// ProjectileDamage receives a normalized direction from the pitch node to the
					// target. Damage receives the firing position instead.
					if ( prefersSheilds )
					{
						hitTarget.ProjectileDamage(1.25f * FIRE_DAMAGE, 1.25f * SHIELD_DAMAGE, GetComponent<Character>().UnitTeam, (aTarget.transform.position - pitchNode.transform.position).normalized);
					}
					else
					{
						hitTarget.Damage(1.25f * FIRE_DAMAGE, 1.25f * SHIELD_DAMAGE, GetComponent<Character>().UnitTeam, pitchNode.transform.position );
					}	
				}
			}
			
			// The timer resets whenever anything is in sight, even if none of it had a
			// Destructable component.
			if ( targetsInSight.Count > 0 )
			{
				timeToFire = FIRE_PERIOD;
				
				if ( !string.IsNullOrEmpty(fireAnimationName))
				{
					// The fire clip starts only when no animation is playing, so a spin clip is
					// not cut off.
					if ( !animNode.isPlaying )
					{
						animNode.CrossFade(fireAnimationName, 0.05f);
					}
				}
				
				if ( firingEffects != null )
				{
					firingEffects.TriggerAllFireEffects();
				}
			}
		}		
		else
		{
			
			if ( IsLockedOn )
			{
				Destructable hitTarget = targetLock.GetComponent<Destructable>();
				
				// check to see if we still have a target
				if ( ( hitTarget != null ) && (targetPosition != null) )
				{
					if ( prefersSheilds )
					{
						hitTarget.ProjectileDamage(FIRE_DAMAGE, SHIELD_DAMAGE, GetComponent<Character>().UnitTeam, (targetPosition.transform.position - pitchNode.transform.position).normalized);
					}
					else
					{
						hitTarget.Damage(FIRE_DAMAGE, SHIELD_DAMAGE, GetComponent<Character>().UnitTeam, pitchNode.transform.position );
					}
					timeToFire = FIRE_PERIOD;
					
					if ( !string.IsNullOrEmpty(fireAnimationName))
					{
						if ( !animNode.isPlaying )
						{
							animNode.CrossFade(fireAnimationName, 0.05f);
						}
					}
					
					if ( firingEffects != null )
					{
						firingEffects.TriggerAllFireEffects();
					}
				}
				else
				{
					Debug.LogError(targetLock.ToString() + " has no Destructable component...?");
				}
				// Keeps only the bit with value 2 in idleStep and clears every other bit.
				idleStep &= 2;
			}
		}
	}
	
	public override void FillOutStatusPanel(UnitUpgradePanel upgradePanel)
	{
		base.FillOutStatusPanel(upgradePanel);
		// normalize over all towers
		upgradePanel.damageBar.sliderValue = Mathf.Clamp((FIRE_DAMAGE / DAMAGE_INDICATOR_MAX), 0, 1f);
		upgradePanel.rateBar.sliderValue = Mathf.Clamp(((1/FIRE_PERIOD) / 5f), 0, 1f);
	}
	
	public override void ApplyUpgrades()
	{
		base.ApplyUpgrades();
		// Both damage values use damageUpgradeKey. Rate is upgraded as a frequency and then
		// inverted: FIRE_PERIOD 1 with a 20% bonus becomes 1/1.2 ≈ 0.833. Each call scales the
		// current values, so calling it twice compounds the bonus.
		FIRE_DAMAGE = PlayerProfile.Profile.Upgrades.UpgradeThisValue(damageUpgradeKey, FIRE_DAMAGE);
		SHIELD_DAMAGE = PlayerProfile.Profile.Upgrades.UpgradeThisValue(damageUpgradeKey, SHIELD_DAMAGE);
		FIRE_PERIOD = 1/PlayerProfile.Profile.Upgrades.UpgradeThisValue(rateUpgradeKey, 1/FIRE_PERIOD);
	}
}
