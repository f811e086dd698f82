#region USINGS
using UnityEngine;
#endregion USINGS

public class Missile : MonoBehaviour, IPersistent {
	
	#region VARIABLES
	public float MAX_SPEED = 100f;
	public float explosionRadius = 4f;
	public float FIRE_DAMAGE = 5f;
	public float SHIELD_DAMAGE = 1f;
	public float TIME_TO_LIVE = 5f; // seconds
	public float trackingGain = 1f;
	
	// stuff
	private float currentSpeed;
	private Transform target;
	private Transform targetAimPoint;
	private string targetName;
	private float timeToLive;
	private Team team; // DO NOT EDIT--THIS WILL BE NULL WHEN MISSILE IS BACK FROM THE DEAD >:O
	public AudioClip[] explosionClips;
	#endregion VARIABLES
	
	#region IPERSISTENT IMPLEMENTATION
	
	// IPersistent must be done by hand code this shit
	// under the assumption that others are alive around us while we init

	public bool Store(NVStore.NGroup toGroup)
	{
		// store these guys
		toGroup.AddValue("currentSpeed", currentSpeed);
		toGroup.AddValue("timeToLive", timeToLive);
		toGroup.AddValue("trackingGain", trackingGain);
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
		currentSpeed = fromGroup.GetValueFloat("currentSpeed");
		timeToLive = fromGroup.GetValueFloat("timeToLive");
		trackingGain = fromGroup.GetValueFloat("trackingGain", 1f);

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

	public static void Launch(string missileType, Transform fromWhere, Transform toWhom, Team teamDef, float fireDamage, float shieldDamage)
	{
		GameObject newObj = GameObject.Instantiate( Resources.Load(missileType), fromWhere.position, fromWhere.rotation ) as GameObject;
		Missile m = newObj.GetComponent<Missile>();
		m.SetTarget(toWhom);
		m.team = teamDef;
		m.FIRE_DAMAGE = fireDamage;
		m.SHIELD_DAMAGE = shieldDamage;
	}

	#region UNITY CALLBACKS
	private void Start ()
	{	
		if(target != null)
		{
			targetAimPoint = target;

			AIRaider vr = target.GetComponent<AIRaider>();
			if(vr != null && vr.attach_aimPoint != null) {
				targetAimPoint = vr.attach_aimPoint;
			}
			else {
				AIPilot vp = target.GetComponent<AIPilot>();
				if(vp != null && vp.attach_aimPoint != null) {
					targetAimPoint = vp.attach_aimPoint;
				}
			}
		}
	}

	private void Update () {
		
		float deltaT = Config.ToTimestep( Time.deltaTime );

		float deltaTClamped = Mathf.Clamp(deltaT * 4f, 0f, 1f);

		Vector3 prevPosition = transform.position; // see if we fly through stuff, then blow up
		
		currentSpeed += (MAX_SPEED - currentSpeed) * deltaTClamped;

		if(targetAimPoint != null)
		{
			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(targetAimPoint.position - transform.position), trackingGain * deltaT);
		}
		
		transform.position += transform.forward * currentSpeed * deltaT;
		
		// boom?
		bool shouldShowHitEffects = false;
		if(target != null && targetAimPoint != null && Vector3.Distance(transform.position, targetAimPoint.position) < explosionRadius)
		{
			Destructable d = target.GetComponent<Destructable>();
			if(d != null)
			{
				d.ProjectileDamage(FIRE_DAMAGE, SHIELD_DAMAGE, team, transform.forward);
			}

			shouldShowHitEffects = true;
		}
		
		RaycastHit hit;
		if(Physics.Linecast(prevPosition, transform.position, out hit, (Layers.MASK_BUILDSITE | Layers.MASK_PATH | Layers.MASK_TERRAIN)) ||
			Physics.Linecast(transform.position, prevPosition, out hit, (Layers.MASK_BUILDSITE | Layers.MASK_PATH | Layers.MASK_TERRAIN)) )
		{
			shouldShowHitEffects = true;
		}
		
		if(shouldShowHitEffects)
		{
			GameObject.Destroy(gameObject);
			
			// play hit sound, if any
			if(explosionClips != null && explosionClips.Length > 0)
			{
				AudioSource.PlayClipAtPoint(explosionClips[Random.Range(0, explosionClips.Length)], transform.position);
			}
		}
		
		timeToLive -= deltaT;
		if(timeToLive <= 0f)
		{
			GameObject.Destroy(gameObject);
		}

		trackingGain += 2f * deltaT;
	}
	#endregion UNITY CALLBACKS

	#region PUBLIC METHODS
	public void SetTarget(Transform newTarget)
	{
		target = newTarget;
		timeToLive = TIME_TO_LIVE;
	}
	#endregion PUBLIC METHODS
}
