/*
 * Tracks a unit's hitpoints, shields, slow meter, stuns and targetting priority, and turns
 * incoming hits into death, stun, slowdown and on-screen feedback. ProjectileDamage and
 * FlameDamage play effects and then pass the hit to Damage. LaserDamage subtracts hitpoints itself
 * and opens a two-frame window in which shields are skipped. Update counts that window down,
 * refills the slow meter, ends slowdowns and hides the health bar when its timer runs out. A
 * lethal hit goes through KillMe, which raises DestructableKilledEvent, then either spends a stun
 * or starts the dying coroutine, reporting each outcome to GameState.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(Character))]
public class Destructable : MonoBehaviour, IPersistent 
{
	public delegate void DestructableDelegate();
	/// <summary>
	/// How long the health bar stays up after the last hit, counted down in Config.ToTimestep units
	/// in Update.
	/// </summary>
	private const float HEALTH_BAR_DISPLAY_TIME = 4f;
	
	/// <summary>
	/// Cap of the slow meter; Update refills slowHealth by the frame's timestep delta, so an
	/// emptied meter is full again after 0.75 units of time.
	/// </summary>
	[NonSerialized]
	public const float MAX_SLOW_HEALTH = 0.75f;
	/// <summary>
	/// PathFollower speed scale while slowed, e.g. 0.35 makes a unit cover 35% of its normal
	/// distance.
	/// </summary>
	public const float SLOW_SPEED_FACTOR = 0.35f;
	/// <summary>
	/// Raised by KillMe on every lethal outcome, including hits that only consume a stun.
	/// </summary>
	public DestructableDelegate DestructableKilledEvent;
	public ParticleSystem blood;

	public ParticleSystem[] fireDamageEffects;
	public ParticleSystem[] laserDamageEffects;
	public ParticleSystem[] projectileDamageEffects;
	/// <summary>
	/// Damage above this value, after any desperation scaling, makes a raider act hurt for
	/// projectileDamageHurtTime times a random 0.75 to 1.5, e.g. 2 gives 1.5 to 3.
	/// </summary>
	public float projectileDamageHurtThreshold = 12f;
	public float projectileDamageHurtTime = 2f;
	
	/// <summary>
	/// Divisor for the health bar and the blood rate; normalizeHitpoints scales it.
	/// </summary>
	public float MAX_HITPOINTS = 1f;
	/// <summary>
	/// Zero selects the single-bar health panel and skips the shield slider.
	/// </summary>
	public float MAX_SHIELDS = 0f;
	private float hitpoints;
	private float shields;
	/// <summary>
	/// Number of Update frames during which shields are bypassed; LaserDamage sets it to 2 and
	/// Update lowers it by one per frame while alive.
	/// </summary>
	private int shieldsDownRefCount = 0;

	private float timeRemainingSlow;
	/// <summary>
	/// Slow meter: SlowDamage drains it, and reaching zero starts a slowdown lasting
	/// timeRemainingSlow.
	/// </summary>
	private float slowHealth;

	/// <summary>
	/// Each lethal hit that finds a stun left spends one and stuns the unit instead of killing it.
	/// </summary>
	[NonSerialized]
	public int stunsRemaining = 0;

	/// <summary>
	/// The increase and decrease methods clamp this to 0..2; see the table above
	/// IncreaseTargettingPriority.
	/// </summary>
	public int targettingPriority = 1;

	public float Shields { get { return shields; } }
	private int targettingPriorityBump;
	/// <summary>
	/// Cached sum of priority and bump, recomputed by every method that changes either part and by
	/// Load.
	/// </summary>
	private int totalPriority = 1;

	public bool TargettingPriorityIsMaximum { get { return targettingPriority >= 2; } }
	public bool TargettingPriorityIsMinimum { get { return targettingPriority <= 0; } }
	public int TargetingPriority { get { return targettingPriority; } }
	public int TotalTargetingPriority { get { return totalPriority; } }
	public bool IsDead { get { return hitpoints <= 0f; } }
	
	/// <summary>
	/// Created on demand by showDamageVisualization and destroyed by hideDamageVisualization; null
	/// while no bar is shown.
	/// </summary>
	private GameObject healthBarPanel;
	private float healthBarTimer;
	
	private GameState gameState;
	
	/// <summary>
	/// The optional keys are written only when positive; Load reads missing ones as 0, so the round
	/// trip restores them.
	/// </summary>
	public bool Store(NVStore.NGroup toGroup)
	{
		toGroup.AddValue("MAX_HITPOINTS",		MAX_HITPOINTS);
		toGroup.AddValue("MAX_SHIELDS",			MAX_SHIELDS);
		toGroup.AddValue("hitpoints",			hitpoints);
		toGroup.AddValue("shields",				shields);
		toGroup.AddValue("shieldsDownRefCount",	shieldsDownRefCount);
		
		toGroup.AddValue("timeRemainingSlow",	timeRemainingSlow);
		toGroup.AddValue("slowHealth",			slowHealth);
		
		toGroup.AddValue("targettingPriority",	targettingPriority);
		if (targettingPriorityBump > 0)
			toGroup.AddValue("targettingPriorityBump", targettingPriorityBump);

		if (stunsRemaining > 0)
			toGroup.AddValue("stunsRemaining",	stunsRemaining);
			
		return true;
	}
	
	public bool Load(NVStore.NGroup fromGroup)
	{
		MAX_HITPOINTS			= fromGroup.GetValueFloat("MAX_HITPOINTS", 0f);
		MAX_SHIELDS				= fromGroup.GetValueFloat("MAX_SHIELDS", 0f);
		hitpoints				= fromGroup.GetValueFloat("hitpoints", 0f);
		shields					= fromGroup.GetValueFloat("shields", 0f);
		shieldsDownRefCount		= fromGroup.GetValueInt("shieldsDownRefCount", 0);
		
		timeRemainingSlow		= fromGroup.GetValueFloat("timeRemainingSlow", 0f);
		slowHealth				= fromGroup.GetValueFloat("slowHealth", 0f);
		
		stunsRemaining			= fromGroup.GetValueInt("stunsRemaining", 0);

		// Missing priority falls back to the default of 1; the total is not stored and is rebuilt
		// from its parts here.
		targettingPriority		= fromGroup.GetValueInt("targettingPriority", 1);
		targettingPriorityBump	= fromGroup.GetValueInt("targettingPriorityBump", 0);
		totalPriority = targettingPriority + targettingPriorityBump;
		
		return true;
	}
	
	public void PostLoad() {}

	/// <summary>
	/// gameState stays null when no object named GameState exists, and the damage methods then skip
	/// desperation scaling.
	/// </summary>
	private void Start()
	{
		GameObject gameStateObj = GameObject.Find("GameState");
		if (gameStateObj != null)
			gameState = gameStateObj.GetComponent<GameState>();
	}
	
	private void LateUpdate()
	{
		if (healthBarPanel != null)
		{
			// Pitches the bar 45 degrees and copies the camera's yaw, so the bar faces the camera
			// whichever way the unit turns.
			healthBarPanel.transform.eulerAngles = new Vector3(45, CameraController.Instance.gameCamera.transform.eulerAngles.y, 0);
		}
	}

	private void Update()
	{
		// Every timer below uses this converted delta, so they run in timestep units rather than
		// raw seconds.
		float tsDelta = Config.ToTimestep(Time.deltaTime);
		
		if (healthBarTimer > 0f)
		{
			healthBarTimer -= tsDelta;
			if (healthBarTimer < 0f)
			{
				hideDamageVisualization();
			}
		}

		// While shields are bypassed, the bar is redrawn each frame so the shield slider reads
		// zero.
		if (shieldsDownRefCount > 0 && !IsDead)
		{
			shieldsDownRefCount--;
			showDamageVisualization();
		}

		// Refills the slow meter every frame, even during a slowdown.
		slowHealth += tsDelta;
		if (slowHealth > MAX_SLOW_HEALTH)
			slowHealth = MAX_SLOW_HEALTH;
		
		if (timeRemainingSlow > 0f)
		{
			timeRemainingSlow -= tsDelta;
			
			// The slow has run out: restore full path speed and let the raider recompute its
			// animation speed.
			if (timeRemainingSlow <= 0f)
			{
				timeRemainingSlow = 0f;

				PathFollower path = GetComponent<PathFollower>();
				if (path != null)
				{
					path.speedScale = 1f;
					stopSlowVisualization();
				}
				
				AIRaider raider = GetComponent<AIRaider>();
				if (raider != null)
				{
					raider.setAnimSpeedFactor();
				}
			}
		}
	}
	
	/*
		TARGETTING PRIORITY
		
		0: prioritize NON UNITS - gopher_spice, spice_tank, humans
		1: no priority - default - raiders
		2: prioritize This type - units (for now)
	*/
	public void IncreaseTargettingPriority()
	{
		targettingPriority++;
		targettingPriority = Mathf.Clamp(targettingPriority, 0, 2);
		totalPriority = targettingPriority + targettingPriorityBump;
	}
	
	public void DecreaseTargettingPriority()
	{
		targettingPriority--;
		targettingPriority = Mathf.Clamp(targettingPriority, 0, 2);
		totalPriority = targettingPriority + targettingPriorityBump;
	}
	
	public void AddPriorityBump()
	{
		targettingPriorityBump = 1;
		totalPriority = targettingPriority + targettingPriorityBump;
	}
	
	public void RemovePriorityBump()
	{
		targettingPriorityBump = 0;
		totalPriority = targettingPriority + targettingPriorityBump;
	}


	
	/// <summary>
	/// Applies scaled damage to shields first, then to hitpoints once shields are gone or bypassed,
	/// and returns true only for the hit that drops hitpoints to zero. E.g. with a desperation
	/// factor of 1.5, hitDamage 10 becomes 15. Shields 5 minus shieldDamage 8 leaves -3, so the
	/// full 15 comes off hitpoints, with nothing carried over from the shield excess.
	/// </summary>
	public bool Damage(float hitDamage, float shieldDamage, Team otherTeam, Vector3 damagerPosition)
	{
		if(gameState != null && gameState.humanDesperationFactor > 1.0f)
		{
			hitDamage *= gameState.humanDesperationFactor;
			shieldDamage *= gameState.humanDesperationFactor;
		}
		
		// Hits on an already dead unit return false, so only one caller sees the killing blow.
		if (hitpoints <= 0f)
			return false;
		
		if (hitDamage > projectileDamageHurtThreshold)
		{
			AIRaider raider = GetComponent<AIRaider>();
			if (raider != null)
				raider.actHurt(damagerPosition, projectileDamageHurtTime * UnityEngine.Random.Range(0.75f, 1.5f));
		}
		
		shields -= shieldDamage;
		if (shields <= 0f || shieldsDownRefCount > 0)
		{
			hitpoints -= hitDamage;
			if (blood != null)
			{
				blood.Emit((int) hitDamage);
				// Bleeding grows with missing health: 25 of 100 hitpoints left gives (1 - 0.25) *
				// 10 = 7.5 particles per second.
				blood.emissionRate = ((1f - hitpoints / MAX_HITPOINTS) * 10f);
			}
		}

		if (hitpoints <= 0f)
		{
			hitpoints = 0f;
			KillMe(otherTeam);
			return true;
		}
		else
		{
			showDamageVisualization();
		}
		return false;
		
	}

	/// <summary>
	/// Plays impact particles when the hit is expected to reach hitpoints and jolts the unit's yaw
	/// by up to 10 degrees. It reports the damage source as a point behind the unit along the
	/// travel direction.
	/// </summary>
	public bool ProjectileDamage(float hitDamage, float shieldDamage, Team otherTeam, Vector3 projectileTravelDirection)
	{
		// Compares current shields with this hit's unscaled shield damage, since Damage applies
		// desperation scaling later.
		if (shields <= shieldDamage || shieldsDownRefCount > 0)
		{
			if (projectileDamageEffects != null && GraphicsSettingsApplicator.ObjectDetailValue() == PlayerOptions.GraphicsObjectDetailValue.HIGH)
			{
				foreach (ParticleSystem ps in projectileDamageEffects)
				{
					if (ps == null)
						continue;
					
					ps.transform.forward = projectileTravelDirection;
					ps.Emit(3);
				}
			}
		}
		
		transform.localRotation = transform.localRotation * Quaternion.AngleAxis(UnityEngine.Random.Range(-10f, 10f), Vector3.up);
		return Damage(hitDamage, shieldDamage, otherTeam, transform.position - projectileTravelDirection);
	}
	
	public bool FlameDamage(float hitDamage, float shieldDamage, Team otherTeam, Vector3 flameOrigin)
	{
		if (shields <= shieldDamage || shieldsDownRefCount > 0)
		{
			if (fireDamageEffects != null && GraphicsSettingsApplicator.ObjectDetailValue() == PlayerOptions.GraphicsObjectDetailValue.HIGH)
			{
				foreach (ParticleSystem ps in fireDamageEffects)
				{
					if (ps == null)
						continue;

					if (!ps.isPlaying)
						ps.Play();
				}
			}
		}

		// The raider reacts for a random 2 to 4 after every call, whatever Damage returned.
		bool rv = Damage(hitDamage, shieldDamage, otherTeam, flameOrigin);
		AIRaider raider = GetComponent<AIRaider>();
		if (raider != null)
			raider.actHurt(flameOrigin, UnityEngine.Random.Range(2f, 4f));
		return rv;
	}

	/// <summary>
	/// Lasers ignore shields: hitpoints take the full scaled damage, and setting the bypass count
	/// lets other damage skip shields for the next two frames. Effects and the hurt reaction run
	/// before the death check, so they also play on a dead unit.
	/// </summary>
	public bool LaserDamage(float laserDamage, Team otherTeam, Vector3 laserOrigin)
	{
		if(gameState != null && gameState.humanDesperationFactor > 1.0f)
		{
			laserDamage *= gameState.humanDesperationFactor;
		}
		
		if (laserDamageEffects != null && GraphicsSettingsApplicator.ObjectDetailValue() == PlayerOptions.GraphicsObjectDetailValue.HIGH)
		{
			foreach (ParticleSystem ps in laserDamageEffects)
			{
				if (ps == null)
					continue;
				
				if (!ps.isPlaying)
					ps.Play();				
			}
		}

		AIRaider raider = GetComponent<AIRaider>();
		if (raider != null)
			raider.actHurt(laserOrigin, UnityEngine.Random.Range(1f, 2f));
		
		if (hitpoints <= 0f)
			return false;
		
	    shieldsDownRefCount = 2;
		hitpoints -= laserDamage;

		if (hitpoints <= 0f)
		{
			hitpoints = 0f;
			KillMe(otherTeam);
			return true;
		}
		else
		{
			showDamageVisualization();
		}
		
		return false;
		
	}

	/// <summary>
	/// E.g. from a full meter of 0.75, a 0.5 hit leaves 0.25. A second 0.5 hit goes to -0.25, which
	/// clamps to 0, cuts path speed to 0.35 and starts the slow timer.
	/// </summary>
	public void SlowDamage(float damage, float timeToStaySlow)
	{
		if (hitpoints <= 0f)
			return;
		
		slowHealth -= damage;
		if (slowHealth <= 0f)
		{
			timeRemainingSlow = timeToStaySlow;
			slowHealth = 0f;
			
			PathFollower path = GetComponent<PathFollower>();
			if (path != null)
			{
				path.speedScale = SLOW_SPEED_FACTOR;
				showSlowVisualization();
			}
			
			AIRaider raider = GetComponent<AIRaider>();
			if (raider != null)
			{
				raider.setAnimSpeedFactor();
			}
		}
	}
	
	/// <summary>
	/// Hitpoints stay at zero in both branches, so IsDead remains true after a stun until Resurrect
	/// restores them.
	/// </summary>
	public void KillMe(Team killingTeam)
	{
		if (DestructableKilledEvent != null)
			DestructableKilledEvent();
		
		if (stunsRemaining <= 0)
		{
			Die(killingTeam);	
		}
		else
		{
			--stunsRemaining;
			Stun();
		}
	}

	public void Resurrect()
	{
		hitpoints = MAX_HITPOINTS;
		slowHealth = 0f;
		// A one-unit slow timer makes Update take its expiry path soon after, restoring speedScale
		// to 1 and the raider's animation speed.
		timeRemainingSlow = 1f;
	    showDamageVisualization();
		
		GameState.Instance.resurrectUnit(this.gameObject);
	}

	private void Stun()
	{
		hideDamageVisualization();
		
		GameState.Instance.stunUnit(this.gameObject);
	}

	private void Die(Team killingTeam)
	{
		hideDamageVisualization();
		
		// Started by name, so it can also be stopped by name.
		StartCoroutine("FinishDying");
		GameState.Instance.preKillUnit(this.gameObject, killingTeam);
	}
	
	/// <summary>
	/// Waits one second, then flattens the unit to a tenth of its height over four seconds, then
	/// tells GameState to finish the kill about five seconds after death.
	/// </summary>
	IEnumerator FinishDying()
	{
		yield return new WaitForSeconds(1);
		TweenScale.Begin(this.gameObject, 4f, new Vector3(1, 0.1f, 1));
		yield return new WaitForSeconds(4);
		GameState.Instance.postKillUnit(this.gameObject);
	}
	
	protected void showSlowVisualization()
	{
	}
	
	protected void stopSlowVisualization()
	{
		
	}
	
	/// <summary>
	/// Restarts the display timer, builds the panel under Attach_HealthPanel if needed, and sets
	/// the sliders, e.g. 30 of 120 hitpoints gives 0.25.
	/// </summary>
	protected void showDamageVisualization()
	{
		healthBarTimer = HEALTH_BAR_DISPLAY_TIME;
		if (healthBarPanel == null)
		{
	        Transform hpAttach = transform.FindChild("Attach_HealthPanel");
	        if (hpAttach != null)
			{
	            healthBarPanel = Instantiate(Resources.Load((MAX_SHIELDS == 0f) ? "HealthBarPanel1" : "HealthBarPanel2")) as GameObject;
		        healthBarPanel.transform.parent = transform.FindChild("Attach_HealthPanel");
			    healthBarPanel.transform.localPosition = Vector3.zero;
			    healthBarPanel.transform.localEulerAngles = Vector3.zero;
			}
			else
			{
				Debug.LogError(gameObject.ToString() + " could not find Health Panel attach point");
				// The timer is already reset, but without an attach point no bar is built and the
				// sliders are left alone.
				return;
			}
		}
		if (MAX_HITPOINTS > 0f)
		{
			GameObject healthBarSlider = healthBarPanel.transform.FindChild("HealthBar").gameObject;
			UISlider healthBar = (UISlider)healthBarSlider.GetComponent("UISlider");
			healthBar.sliderValue = hitpoints / MAX_HITPOINTS;
		}
		if(MAX_SHIELDS > 0f)
		{
			GameObject shieldBarSlider = healthBarPanel.transform.FindChild("ShieldsBar").gameObject;
			UISlider shieldBar = (UISlider)shieldBarSlider.GetComponent("UISlider");
			// The shield slider reads zero while the bypass count is positive, matching how Damage
			// treats shields in that window.
			shieldBar.sliderValue = (this.shieldsDownRefCount > 0 ? 0f : this.shields)/MAX_SHIELDS;
		}
	}
	
	public void hideDamageVisualization()
	{
		Destroy(healthBarPanel);
		healthBarPanel = null;
		healthBarTimer = 0f;
	}

	/// <summary>
	/// Scales both maxima and refills every meter; calls compound, so a factor of 1.2 applied twice
	/// turns 100 into 144.
	/// </summary>
	public void normalizeHitpoints(float factor)
	{
		MAX_HITPOINTS *= factor;
		MAX_SHIELDS *= factor;
		hitpoints = MAX_HITPOINTS;
		shields = MAX_SHIELDS;
		slowHealth = MAX_SLOW_HEALTH;
	}	
}
