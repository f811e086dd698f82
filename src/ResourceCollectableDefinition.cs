/*
 * Asset describing one collectable kind, whose fields SpawnResource copies onto each spawned item.
 */
using UnityEngine;

public class ResourceCollectableDefinition : ScriptableObject 
{
	public GameObject prefabTemplate;
	public ResourceCollectable.COLLECTABLE_TYPE collectableType;
	public string upgradeKey = null; // upgrades, supplies, income
	
	// no random
	public float VALUE = 1f;
	public int upgradeValue = 1; // UpgradeType to upgrade

}
