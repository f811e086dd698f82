/*
 * A ballistic mortar shell. Launch computes a 45-degree launch speed so the arc passes through the
 * target, then spawns the prefab and hands it velocity, team and detonation height. Each frame
 * Update moves the shell by its velocity and applies gravity. It detonates when the path segment
 * for that frame hits build-site, path or terrain colliders, or when the shell descends below the
 * target's height. Detonate damages opposing ground units inside AREA_RADIUS, removes the mesh,
 * spawns an explosion and leaves the object to a SelfDestruct.
 */
using UnityEngine;
using System;

public class MortarShot : MonoBehaviour, IPersistent
{
	// Firepower.
	[NonSerialized] public float AREA_DAMAGE = 1;
	[NonSerialized] public float AREA_RADIUS = 15;
	[NonSerialized] public float SHIELD_DAMAGE = 0;

	public Transform mesh;
	public Transform audioRoot;
	/// <summary>
	/// Shared by every shell. MortarTurret's flight-time estimate hardcodes half of this default
	/// (-16).
	/// </summary>
	public static float gravity = -32;
	private Vector3 velocity;
	private Team team;
	/// <summary>
	/// The target's height. Dropping below it while descending is a second detonation trigger,
	/// alongside the linecasts.
	/// </summary>
	private float y_detonation;
	/// <summary>
	/// Stops Update's motion and keeps Detonate from running twice.
	/// </summary>
	private bool detonated;


	// Persistence.
	public bool Store ( NVStore.NGroup toGroup ) {
		// Velocity is stored per component; the team is stored by asset name and reloaded through
		// Resources.
		toGroup.AddValue("velocity.x",velocity.x);
		toGroup.AddValue("velocity.y",velocity.y);
		toGroup.AddValue("velocity.z",velocity.z);
		toGroup.AddValue("y_detonation",y_detonation);
		toGroup.AddValue("detonated",(detonated?1:0));
		toGroup.AddValue("SHIELD_DAMAGE", SHIELD_DAMAGE);
		toGroup.AddValue("AREA_DAMAGE", AREA_DAMAGE);
		toGroup.AddValue("AREA_RADIUS", AREA_RADIUS);

		// With no team, the key is omitted and Load leaves team null.
		if(team != null) {
			toGroup.AddValue("team",team.name);
		}

		return true;
	}

	public bool Load ( NVStore.NGroup fromGroup ) {
		velocity = new Vector3(fromGroup.GetValueFloat("velocity.x",0),fromGroup.GetValueFloat("velocity.y",0),fromGroup.GetValueFloat("velocity.z",0));
		y_detonation = fromGroup.GetValueFloat("y_detonation",0);
		detonated = (fromGroup.GetValueInt("detonated",0) > 0)?true:false;
		SHIELD_DAMAGE = fromGroup.GetValueFloat("SHIELD_DAMAGE", SHIELD_DAMAGE);
		AREA_DAMAGE = fromGroup.GetValueFloat("AREA_DAMAGE", AREA_DAMAGE);
		AREA_RADIUS = fromGroup.GetValueFloat("AREA_RADIUS", AREA_RADIUS);
		string loadedTeamString = fromGroup.GetValue("team");

		if(loadedTeamString != null) {
			// Relies on Resources.Load finding the Team asset under the name that Store saved.
			team = Resources.Load(loadedTeamString) as Team;
		}

		return true;
		
	}
	
	public void PostLoad() {
	}


	void Start () {
	}
	
	void Update () {
		if(detonated) {
			return;
		}

		Vector3 origin = transform.position;

		float deltaT = Config.ToTimestep(Time.deltaTime);

		transform.position += velocity*deltaT;
		transform.forward = velocity.normalized;
		Vector3 eulers = transform.localEulerAngles;
		// Sets the roll angle from absolute time, which gives one full spin per second.
		eulers.z = Time.time*360f;
		transform.localEulerAngles = eulers;

		// Check if we're going down so we trigger the "incoming" sound only once
		bool isFalling = velocity.y > 0;

		// isFalling was captured before gravity was applied. The test below is therefore true only
		// on the single frame when vertical speed goes from positive to zero or below, which is
		// the top of the arc.
		velocity += new Vector3(0, gravity*deltaT , 0);

		// Play one random sound at the top of the arc.
		if(isFalling && velocity.y <= 0 && audioRoot != null) {
			Transform randomSound = audioRoot.GetChild(UnityEngine.Random.Range(0,audioRoot.childCount));
			AudioSource source = randomSound.GetComponent<AudioSource>();
			if(source != null) {
				source.Play();
			}
		}


    RaycastHit hit;
		// Linecasting the frame's segment in both directions also reports colliders the forward
		// cast misses, such as one the segment starts inside.
		if(Physics.Linecast(origin,transform.position,out hit,Layers.MASK_BUILDSITE|Layers.MASK_PATH|Layers.MASK_TERRAIN) ||
		   Physics.Linecast(transform.position,origin,out hit,Layers.MASK_BUILDSITE|Layers.MASK_PATH|Layers.MASK_TERRAIN)) {
			Detonate();
		}
		// This catches shells that pass the target's height without touching a masked collider.
		if(transform.position.y < y_detonation && velocity.y < 0) {
			Detonate();
		}
	}

	public static GameObject Launch(string mortarType,  Transform initialOrientation, Vector3 targetPosition, Team teamDef) {
		GameObject shotInstance = null;

		Vector3 targetVector = (targetPosition-initialOrientation.position);

		// Naiive model
		float dxSq = (targetVector.x*targetVector.x + targetVector.z*targetVector.z);
		float dx = Mathf.Sqrt(dxSq);
		
		// Solves h = dx + gravity·dx²/(2v²) for a 45° shot, where h is the height difference.
		// Example: dx 32, h 0 gives vSq = 0.5·-32·1024/-32 = 512, so v ≈ 22.6. With gravity
		// negative, vSq is positive only when h < dx.
		float vSq = 0.5f*gravity*dx*dx/(targetPosition.y-initialOrientation.position.y-dx);
		// No shot is spawned and null is returned when no such arc exists. That includes a zero
		// horizontal distance, which yields 0 or NaN.
		if(vSq > 0) {
			float v = Mathf.Sqrt(vSq);
			
			// Horizontal speed equals vertical speed (both v), which is the 45° elevation.
			Vector3 shotVelocity = new Vector3(v*targetVector.x/dx,v,v*targetVector.z/dx);
			
			shotInstance = Instantiate(Resources.Load(mortarType),initialOrientation.position, initialOrientation.rotation) as GameObject;
			
			if(shotInstance != null) {
				MortarShot mortarShot = shotInstance.GetComponent<MortarShot>();
				if(mortarShot != null) {
					mortarShot.velocity = shotVelocity;
					mortarShot.team = teamDef;
					// The target's y becomes the fallback detonation height.
					mortarShot.y_detonation = targetPosition.y;
				}
				mortarShot.detonated = false;
			}
		}

		return shotInstance;
	}

	private void Detonate() {
		if(detonated) return;

		// Deal AOE.
		areaDamage(transform.position,AREA_RADIUS,AREA_DAMAGE,SHIELD_DAMAGE);

    // Cleanup
		Destroy(mesh.gameObject);
		ParticleSystem[] currentPS = GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem p in currentPS) {
			p.Stop();
		}

    detonated = true;
    
		SelfDestruct f_death = gameObject.AddComponent<SelfDestruct>();
		f_death.TimeUntilDestruction = 5f;

		// Explosion.		
		GameObject explosion = Instantiate(Resources.Load("MortarExplosion")) as GameObject;
		
		explosion.transform.position = transform.position;
		explosion.transform.localScale = Vector3.one;
		explosion.transform.localRotation = Quaternion.identity;
	}

	void areaDamage(Vector3 position, float areaDamageRange, float areaDamage, float shieldDamage) {
		// Get only the opposing units.
		Collider[] nearbyColliders = Physics.OverlapSphere( position, areaDamageRange, (int)team.teamDefinition.layerMaskOpponentGroundUnits);
		foreach(Collider col in nearbyColliders) {
			Destructable hitDestructable = col.GetComponent<Destructable>();


			if(hitDestructable != null) {
				// Damage it.
				hitDestructable.Damage(areaDamage,shieldDamage,team,position);
			} else {
				Debug.LogError(col.gameObject.ToString() + " has no Destructable component...?");
			}
		}
	}
}
