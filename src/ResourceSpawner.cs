/*
 * Spawns one collectable at its spawn point on a timer, and saves the period and the remaining
 * countdown.
 */
using UnityEngine;

public class ResourceSpawner : MonoBehaviour, IPersistent
{
	public ResourceCollectableDefinition type;
	public Transform spawnLocation;
	public float SPAWN_PERIOD = 20;	
	private float timeUntilSpawn = 0;
	public bool spawnScheduledForPickup = true;
	public bool forceSpawn;
	
	
	public bool Store(NVStore.NGroup toGroup)
	{
		toGroup.AddValue("SPAWN_PERIOD", this.SPAWN_PERIOD);
		toGroup.AddValue("timeUntilSpawn", this.timeUntilSpawn);
		return true;
	}
	
	public bool Load(NVStore.NGroup fromGroup)
	{
		SPAWN_PERIOD = fromGroup.GetValueFloat("SPAWN_PERIOD", 50f);
		timeUntilSpawn = fromGroup.GetValueFloat("timeUntilSpawn", 0f);
		
		return true;
	}
	
	public void PostLoad()
	{
	}
	
	private void Start()
	{
		
	}
	
	private void Update()
	{
		// The countdown runs only while the spawn point is empty, so an item waiting there pauses
		// it.
		if(spawnLocation.childCount == 0)
		{
			float myDeltaT = Config.ToTimestep(Time.deltaTime);
			timeUntilSpawn -= myDeltaT;
			if(timeUntilSpawn < 0)
			{
				
				GameObject obj = ResourceCollectable.SpawnResource(type,spawnLocation, forceSpawn);
				ResourceCollectable resource = (obj != null) ? obj.GetComponent<ResourceCollectable>() : null;
				if(resource != null)
				{
					// Items are never scheduled for pickup in DEFEND_ITEM mode.
					resource.IsScheduledForPickup = (spawnScheduledForPickup && !(GameType.Instance.Mode==GameType.MODE.DEFEND_ITEM));
				}
				
				
				// Adding the period keeps any overshoot: a timer at -0.3 with a 20-second period
				// becomes 19.7. A refused spawn, which returns null, also waits a full period.
				timeUntilSpawn += SPAWN_PERIOD;
			}
		}
	}
	
	private void OnDrawGizmos()
	{
		Gizmos.color = new Color(0f,1f,0f,0.25f);
		Gizmos.DrawCube(transform.position + new Vector3(0,transform.localScale.y*0.5f*3.0f,0), transform.localScale*3f);
	}

}
