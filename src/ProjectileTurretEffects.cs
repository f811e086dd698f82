/*
 * Plays the muzzle effects for each barrel of the parent ProjectileTurret: tracer lines stretched
 * to the target's distance, particles at medium or high object detail, a shot sound at a random
 * pitch, and sometimes a casing-drop clip. TriggerAllFireEffects runs every barrel and sets
 * killCount to 2. Update counts that down once per frame and disables the tracer lines on the
 * second frame after firing.
 */
using UnityEngine;

public class ProjectileTurretEffects : MonoBehaviour {
	
	public Transform[] barrels;
	private ProjectileTurret owner;
	protected int killCount = 0;
	public AudioClip[] casingDrops;
	public float audioPitchMax = 1.0f;
	public float audioPitchMin = 1.0f;
	
	// Use this for initialization
	void Awake () 
	{
		// The owner must be on the parent transform. TriggerFireEffects reads its targetPosition
		// without a null check on owner.
		owner = transform.parent.GetComponent<ProjectileTurret>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if ( killCount > 0)
		{
			if ( --killCount <= 0 )
			{
				KillAllFireEffects();
			}
		}
	}
	
	public void KillFireEffects(int barrel)
	{
		LineRenderer[] lines = barrels[barrel].GetComponentsInChildren<LineRenderer>();
		foreach ( LineRenderer aLine in lines)
		{
			aLine.enabled = false;
		}
	}
	public void TriggerFireEffects (int barrel)
	{
		LineRenderer[] lines = barrels[barrel].GetComponentsInChildren<LineRenderer>();
		if ( owner.targetPosition != null )
		{
			foreach ( LineRenderer aLine in lines )
			{
				Vector3 fromTo = owner.targetPosition.position - aLine.transform.position;
				float distToTarget = fromTo.magnitude;
				
				aLine.enabled = true;
				aLine.SetPosition(0, aLine.transform.position);
				// The line runs along the barrel's own forward axis for the distance to the
				// target, so it follows where the barrel points rather than ending exactly on the
				// target.
				aLine.SetPosition(1, aLine.transform.position + distToTarget * aLine.transform.forward);
			}
		}
		
		PlayerOptions.GraphicsObjectDetailValue detailValue = GraphicsSettingsApplicator.ObjectDetailValue();
		if ( detailValue == PlayerOptions.GraphicsObjectDetailValue.HIGH || detailValue == PlayerOptions.GraphicsObjectDetailValue.MEDIUM )			
		{
			ParticleSystem[] particles = barrels[barrel].GetComponentsInChildren<ParticleSystem>();
			foreach ( ParticleSystem aParticle in particles )
			{
				aParticle.Play();
			}
		}		
		
		AudioSource audioSource = barrels[barrel].GetComponentInChildren<AudioSource>();
		if ( audioSource != null )
		{
			audioSource.pitch = UnityEngine.Random.Range(audioPitchMin, audioPitchMax);
			audioSource.Play();		
		}
		// Random.Range on integers excludes the upper bound, so a casing clip plays on about one
		// shot in four, at half volume.
		if ( casingDrops != null && casingDrops.Length > 0 && UnityEngine.Random.Range(0, 4) == 0 )
		{
			AudioClip dropEffect = casingDrops[UnityEngine.Random.Range(0, casingDrops.Length)];
			AudioSource.PlayClipAtPoint(dropEffect, transform.position, 0.5f);
		}
	}
	public void TriggerAllFireEffects()
	{
		for ( int i = 0; i < barrels.Length; ++i )
		{
			TriggerFireEffects(i);
		}
		// Each new trigger restarts the two-frame window, so continuous fire keeps the lines
		// visible.
		killCount = 2;
	}
	public void KillAllFireEffects()
	{
		for ( int i = 0; i < barrels.Length; ++i )
		{
			KillFireEffects(i);
		}
	}
}
