#region USINGS
using System;
using UnityEngine;
#endregion USINGS

public class MissileLauncher : MonoBehaviour, IPersistent {
	
	#region VARIABLES
	public string missileType;
	public Team team;
	private float timeToFire;
	private Transform target;
	private string targetName;

    [NonSerialized]
    private float FIRE_DAMAGE = 5f;

    [NonSerialized]
    private float SHIELD_DAMAGE = 1f;
	#endregion VARIABLES
	
	#region IPERSISTENT IMPLEMENTATION
	
	// IPersistent must be done by hand code this shit
	// under the assumption that others are alive around us while we init

	public bool Store(NVStore.NGroup toGroup)
	{
		// store these guys
		toGroup.AddValue("timeToFire", timeToFire);
		toGroup.AddValue("FIRE_DAMAGE", FIRE_DAMAGE);
		toGroup.AddValue("SHIELD_DAMAGE", SHIELD_DAMAGE);
		
		// store target for reload
		if(target != null)
		{
			toGroup.AddValue("target", target.name);
		}
		
		if(team != null)
		{
			toGroup.AddValue("team", team.name);
		}

		return true;
	}

	public bool Load(NVStore.NGroup fromGroup)
	{
		// read the class's variables
		timeToFire = fromGroup.GetValueFloat("timeToFire");
		FIRE_DAMAGE = fromGroup.GetValueFloat("FIRE_DAMAGE", FIRE_DAMAGE);
		SHIELD_DAMAGE = fromGroup.GetValueFloat("SHIELD_DAMAGE", SHIELD_DAMAGE);
		
		// read my target
		targetName = fromGroup.GetValue("target");
		
		// read team
		string teamName = fromGroup.GetValue("team");
		if(teamName != null)
		{
			team = Resources.Load(teamName) as Team;
		}
		
		return true;
	}

	public void PostLoad()
	{
		// reconnect on post-load
		if(targetName != null)
		{
			GameObject tt = GameObject.Find(targetName);
			
			if(tt != null)
			{
				// target is still alive and well. yay
				target = tt.transform;
			}
		}
		targetName = null; // not needed any more
	}
	
	#endregion IPERSISTENT IMPLEMENTATION

	#region UNITY CALLBACKS
	private void Start ()
	{
		// destroy particle emitters if our player wants it really fast
		var artDetail = GraphicsSettingsApplicator.ObjectDetailValue();

		if(artDetail == PlayerOptions.GraphicsObjectDetailValue.NAKED || 
			artDetail == PlayerOptions.GraphicsObjectDetailValue.LOW)
		{
			ParticleSystem ps = GetComponent<ParticleSystem>();
			GameObject.Destroy(ps);
		}
	}

	private void Update () {
		if(timeToFire > 0f)
		{
			float deltaT = Config.ToTimestep( Time.deltaTime );
			timeToFire -= deltaT;
			if(timeToFire < 0f)
			{
				// particles
				var artDetail = GraphicsSettingsApplicator.ObjectDetailValue();
				bool hasLargeParticles = (artDetail == PlayerOptions.GraphicsObjectDetailValue.HIGH) || (artDetail == PlayerOptions.GraphicsObjectDetailValue.MEDIUM);

				ParticleSystem ps = GetComponent<ParticleSystem>();
				if(ps != null && hasLargeParticles)
				{
					ps.Play();
				}
				
				// fire
				Missile.Launch(missileType, transform, target, team, FIRE_DAMAGE, SHIELD_DAMAGE);

				// sound
				AudioSource src = GetComponent<AudioSource>();
				if(src != null)
				{
					src.Play();
				}
				
				timeToFire = 0f;
				target = null;
			}
		}
	}
	#endregion UNITY CALLBACKS
	
	#region PUBLIC METHODS
	public void Fire(Transform atWhom, float deltaDelayTime, Team teamDef, float fireDamage, float shieldDamage)
	{
		target = atWhom;
		timeToFire = deltaDelayTime;
		team = teamDef;
		FIRE_DAMAGE = fireDamage;
		SHIELD_DAMAGE = shieldDamage;
	}
	#endregion PUBLIC METHODS
}
