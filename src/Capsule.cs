/*
 * Moves a spawned capsule along its forward axis while an upward speed grows, rolls it, shrinks it
 * slightly each frame and destroys it once it rises above y = -400. Create spawns one from a
 * Resources prefab, sets its cargo and registers it on the radar. A click opens the single capsule
 * HUD panel.
 */
using UnityEngine;

public class Capsule : MonoBehaviour
{
	private float vY;
	public ParticleSystem reentry;
	
	public float gravityFactor = 0.01f;
	public float reentryStart = -510;
	
	public string capsuleName;
	public string capsuleCargo;
	public string capsuleDestination;
	
	// Use this for initialization
	void Start ()
	{
		vY = 0.0f;
	}
	
	// Update is called once per frame
	void Update ()
	{
		transform.position += transform.forward * Time.deltaTime;
		transform.position += Vector3.up * vY * Time.deltaTime;
		
		transform.RotateAround(Vector3.forward, Time.deltaTime * 0.1f);
		
		// With the default gravityFactor of 0.01, the upward speed rises by 0.01 units per second
		// every second.
		vY += gravityFactor * Time.deltaTime;
		
		if (reentry != null)
		{
			reentry.transform.forward = Vector3.back;
			
			if (reentry.isPlaying == false)
			{
				// The effect starts once the capsule is above reentryStart (default -510), which
				// is below the -400 removal height.
				if (transform.position.y > reentryStart)
					reentry.Play();
			}
		}
		
		transform.localScale *= 0.9999f;
		
		if (transform.position.y > -400)
			Destroy(gameObject);
	}
	
	public static GameObject Create (string prefabTemplate, string cargoDescription, Transform launchPosition)
	{
		GameObject g = Instantiate(Resources.Load(prefabTemplate), 
			launchPosition.position, launchPosition.rotation) as GameObject;

		Capsule capsule = g.GetComponent<Capsule>();
		
		if (capsule != null)
			capsule.capsuleCargo = cargoDescription;
			
		RadarCapsuleItem.Create(g);

		return g;
	}
	
	private void OnClick()
	{
		CapsuleHudItem.Create("CapsuleHudItem", transform, capsuleName, capsuleCargo, capsuleDestination);
	}
}
