/*
 * Moves a collectable item through its life: spawned free in the world, claimed and carried by a
 * civilian, placed at an attach point, dropped, and finally consumed. Each state change sets the
 * item's parent, tag and layers together. Most of them also add or remove its name from the
 * AICivilianCoordinator on the GameState object, which the jar type always skips. Selecting the
 * item swaps its configured materials and shows a name label. An action icon follows the civilian
 * selection reported by the HUD event. Saving keeps the type, value, key and owner name, and
 * PostLoad re-attaches the item to its owner by name.
 */
using UnityEngine;

public class ResourceCollectable : MonoBehaviour, IPersistent
{
	//-------------------------
	// constants
	public enum COLLECTABLE_TYPE:int {RESOURCES, SCALP, UPGRADE, SUPPLIES, CREDITS, THE_JAR};
	
	/// <summary>
	/// materialIndex indexes mesh.materials. A null material leaves that slot unchanged.
	/// </summary>
	[System.Serializable]
	public class materialToggle
	{
		public int materialIndex;
		public Material selectedMaterial = null;
		public Material unselectedMaterial = null;
	}
	
	//-------------------------
	// variables
	public float VALUE = 1f;
	public int upgradeValue = 1;
	public materialToggle[] toggles;
	public MeshRenderer mesh;
	public Transform uiSelectionCollider;
	public GameObject resourceNotificationTemplate;
	public Transform attachUI;
	public GameObject actionIconTemplate;
	[System.NonSerialized]
	public GameObject actionIcon = null;
	public COLLECTABLE_TYPE collectableType;
	public string upgradeKey = null;
	/// <summary>
	/// The name of the object holding the item. Load and PostLoad find the owner with
	/// GameObject.Find, so owner names must be unique in the scene.
	/// </summary>
	private string ownerName = null;
	
	public bool Store(NVStore.NGroup toGroup)
	{
		toGroup.AddValue("collectableType", this.collectableType.ToString());
		toGroup.AddValue("VALUE", this.VALUE);
		// Null fields are left out instead of being written empty.
		if(upgradeKey != null)
		{
			toGroup.AddValue("upgradeKey", this.upgradeKey);
		}
		if(ownerName != null)
		{
			toGroup.AddValue("owner", this.ownerName);
		}
		
		return true;
	}
	
	public bool Load(NVStore.NGroup fromGroup)
	{
		string collectableTypeString = fromGroup.GetValue("collectableType");
		// The match ignores letter case, so "scalp" and "Scalp" both load as SCALP. "RESOURCES"
		// and any unknown text fall back to RESOURCES.
		if(collectableTypeString.ToUpper().CompareTo("SCALP")==0)
		{
			collectableType = COLLECTABLE_TYPE.SCALP;
		}
		else if(collectableTypeString.ToUpper().CompareTo("THE_JAR")==0)
		{
			collectableType = COLLECTABLE_TYPE.THE_JAR;
		}
		else if(collectableTypeString.ToUpper().CompareTo("CREDITS")==0)
		{
			collectableType = COLLECTABLE_TYPE.CREDITS;
		}
		else if(collectableTypeString.ToUpper().CompareTo("SUPPLIES")==0)
		{
			collectableType = COLLECTABLE_TYPE.SUPPLIES;
		}
		else if(collectableTypeString.ToUpper().CompareTo("UPGRADE")==0)
		{
			collectableType = COLLECTABLE_TYPE.UPGRADE;
		}
		else
		{
			collectableType = COLLECTABLE_TYPE.RESOURCES;
		}

		// A missing value loads as 0.
		this.VALUE = fromGroup.GetValueFloat("VALUE", 0f);
		this.ownerName = fromGroup.GetValue("owner");
		this.upgradeKey = fromGroup.GetValue("upgradeKey");
		
		return true;
	}
	
	public void PostLoad()
	{
		// The item is re-acquired only when the named owner exists and carries an AICivilian.
		// Otherwise it stays wherever loading left it.
		if(ownerName != null)
		{
			GameObject owner = GameObject.Find(ownerName);
			if(owner != null)
			{
				AICivilian civilian = owner.GetComponent<AICivilian>();
				if(civilian != null)
				{
					civilian.AcquireCollectableResource(this.gameObject);
				}
			}
		}
	}
	
	private void OnEnable()
	{
		HudInterface hudInterface = HudInterface.Instance;
		if(hudInterface != null)
		{
			// OnDisable removes a new delegate built from the same method. C# delegate equality
			// compares the target and the method, so that removal matches this subscription.
			hudInterface.CivilianSelectedEvent += new HudInterface.CivilianSelectedDelegate(this.OnCivilianSelected);
		}
	}
	
	private void OnDisable()
	{
		HudInterface hudInterface = HudInterface.InstanceOrNull;
		if(hudInterface != null)
		{
			hudInterface.CivilianSelectedEvent -= new HudInterface.CivilianSelectedDelegate(this.OnCivilianSelected);
		}
	}
	
	private void Start()
	{
	    // Applies the unselected materials and removes any leftover label. It then shows the icon
	    // at once if a civilian is already selected.
	    OnDeselected();
	    ShowActionIcon(HudInterface.Instance.SelectedCivilian);
	}

	private void Update()
	{
		// Keeps a Rigidbody only while the item has no parent. Free items fall under physics,
		// while carried or placed items follow their parent. This is checked every frame because
		// the parent changes in several methods.
		if(transform.parent == null && GetComponent<Rigidbody>()==null)
		{
			this.gameObject.AddComponent<Rigidbody>();
		}
		if(transform.parent != null && GetComponent<Rigidbody>()!=null)
		{
			Destroy(GetComponent<Rigidbody>());
		}
	}
	
	// triggered when a civilian claims the resource to carry it
	public void PickUp(GameObject collector, Transform attachPoint)
	{
		// Moving the item and its selection collider to the DEFAULT layer makes OnSelected reject
		// it and takes it off the RESOURCE layer that free items use.
		ownerName = collector.name;
		transform.parent = attachPoint;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		this.gameObject.tag = (collectableType==COLLECTABLE_TYPE.THE_JAR) ? "Jar" : "Untagged";
		this.gameObject.layer = Layers.DEFAULT;
		this.uiSelectionCollider.gameObject.layer = Layers.DEFAULT;
		this.RemoveResourceFromConsideration();
		
		if(actionIcon != null)
		{
			UnityEngine.Object.Destroy(actionIcon);
			actionIcon = null;
		}
		
		// no one else needs to keep worrying about it
		HudInterface.Instance.ClearResourceSelection(this.gameObject);
		
		if(actionIcon != null)
		{
			UnityEngine.Object.Destroy(actionIcon);
			actionIcon = null;
		}
	}
	
	/// <summary>
	/// Unlike SetFree, this leaves the tag and layers unchanged. The owner can be the item itself,
	/// which SpawnResource passes.
	/// </summary>
	public void Place(GameObject owner, Transform attachPoint)
	{
		this.ownerName = owner.name;
		transform.parent = attachPoint;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		this.AddResourceForConsideration();
	}
	
	public void SetFree()
	{
		ownerName = null;
		transform.parent = null;
		// The "Resource" tag and the RESOURCE and UI3D layers make the item selectable and a
		// pickup candidate again.
		this.gameObject.tag = (collectableType==COLLECTABLE_TYPE.THE_JAR) ? "Jar" : "Resource";
		this.gameObject.layer = Layers.RESOURCE;
		this.uiSelectionCollider.gameObject.layer = Layers.UI3D;
		this.AddResourceForConsideration();
	}
		
	/// <summary>
	/// Unparents the item but keeps it Untagged on the DEFAULT layer, and does not offer it to the
	/// coordinator. OnSelected therefore still returns false for it.
	/// </summary>
	public void DropItLikeItsHot()
	{
		ownerName = null;
		transform.parent = null;
		this.gameObject.tag = (collectableType==COLLECTABLE_TYPE.THE_JAR) ? "Jar" : "Untagged";
		this.gameObject.layer = Layers.DEFAULT;
		this.uiSelectionCollider.gameObject.layer = Layers.UI3D;
	}
	
	public void ConsumeMe()
	{
		// Removes the name before destroying the object, so the coordinator does not keep the name
		// of an object that no longer exists.
		this.RemoveResourceFromConsideration();
		Destroy(this.gameObject);
	}
	
	protected void AddResourceForConsideration()
	{
		// Finds GameState by name on every call. Nothing happens if GameState or its coordinator
		// is absent.
		GameObject gameState = GameObject.Find("GameState");
		if(gameState != null && collectableType != COLLECTABLE_TYPE.THE_JAR)
		{
			AICivilianCoordinator coordinator = gameState.GetComponent<AICivilianCoordinator>();
			if(coordinator != null)
			{
				coordinator.AddResourceForConsideration(this.gameObject.name);
			}
		}
	}

	public void RemoveResourceFromConsideration()
	{
		GameObject gameState = GameObject.Find("GameState");
		if(gameState != null && collectableType != COLLECTABLE_TYPE.THE_JAR)
		{
			AICivilianCoordinator coordinator = gameState.GetComponent<AICivilianCoordinator>();
			if(coordinator != null)
			{
				coordinator.RemoveResourceFromConsideration(this.gameObject.name);
			}
		}
	}
	public bool IsScheduledForPickup
	{
		// Reads the coordinator's schedule. Setting true adds the name and setting false removes
		// it.
		get{return AICivilianCoordinator.IsResourceScheduled(this.gameObject);}
		set
		{
			if(value)
			{
				AddResourceForConsideration();
			}
			else
			{
				RemoveResourceFromConsideration();
			}
		}
	}

	public bool OnSelected()
	{
		// don't bother if not a free resource
		if(this.gameObject.layer != Layers.RESOURCE)
		{
			return false;
		}
		
		// Unity's Renderer.materials returns a copy of the array, so the edited array has to be
		// assigned back.
		Material[] materials = mesh.materials.Clone() as Material[];
		foreach(var toggle in toggles)
		{
			if(toggle.selectedMaterial!=null)
			{
				materials[toggle.materialIndex] = toggle.selectedMaterial;
			}
		}
		mesh.materials = materials;
		NameLabelPanel.Create(transform, GetTitle(true), Color.white);

		return true;
	}
	
	public void OnCivilianSelected(GameObject civilian)
	{
		// Clears the icon only when the selection becomes empty. A new selection is handled by
		// ShowActionIcon.
		if(civilian == null && actionIcon != null)
		{
			UnityEngine.Object.Destroy(actionIcon);
			actionIcon = null;
		}
	}
	
	public void ShowActionIcon(GameObject selectedCivilian)
	{
		// if civilian selected and there is no action icon
		if(selectedCivilian != null && actionIcon==null)
		{
			// Resource collectable, or spawner care
			bool showCivilianActionIcon = (this.gameObject.tag.CompareTo("Jar")==0) || (this.gameObject.tag.CompareTo("Resource")==0) || 
				(this.gameObject.tag.CompareTo("InactiveResource")==0 && (this.transform.parent==null || (this.transform.parent.GetComponent<ResourceSpawner>()!=null)));
						
			if(showCivilianActionIcon)
			{
				actionIcon = ActionIcon.Create(actionIconTemplate, this.gameObject, attachUI);
			}
		}
		
		// if there is a icon and a selected civilian... update it
		if(selectedCivilian != null && actionIcon!=null)
		{
			// This runs on every call, so an existing icon is re-aimed at the newly selected
			// civilian.
			actionIcon.GetComponent<ResourceActionIcon>().civilianActionTarget = selectedCivilian;
		}
	}
	
	public string GetTitle(bool keepSecretsASecret)
	{
		switch(collectableType)
		{
		case COLLECTABLE_TYPE.CREDITS:
			OfferIncome credits = PlayerProfile.Profile.Credits.GetDefinition(upgradeKey);
			// With keepSecretsASecret set, a non-empty secretTitle replaces the real title.
			return keepSecretsASecret && !string.IsNullOrEmpty(credits.secretTitle) ? credits.secretTitle : credits.title;
			
		case COLLECTABLE_TYPE.SCALP:		return "Skull";
		case COLLECTABLE_TYPE.THE_JAR:		return "The Jar";
		
		case COLLECTABLE_TYPE.SUPPLIES:
			OfferSupply supplies = PlayerProfile.Profile.Supplies.GetDefinition(upgradeKey);
			if(supplies == null)
				return "Secret";
			return keepSecretsASecret && !string.IsNullOrEmpty(supplies.secretTitle) ? supplies.secretTitle : supplies.title;
			
		case COLLECTABLE_TYPE.UPGRADE:
			Offer upgrade = PlayerProfile.Profile.Upgrades.GetOffer(upgradeKey);
			return keepSecretsASecret && !string.IsNullOrEmpty(upgrade.secretTitle) ? upgrade.secretTitle : upgrade.title;

		// RESOURCES shows its amount, for example a VALUE of 25 reads "25".
		default:		return VALUE.ToString();
		}
	}
	
	public void OnDeselected()
	{
		Material[] materials = mesh.materials.Clone() as Material[];
		foreach(var toggle in toggles)
		{
			if(toggle.unselectedMaterial!=null)
			{
				materials[toggle.materialIndex] = toggle.unselectedMaterial;
			}
		}
		mesh.materials = materials;

		NameLabelPanel labelPanel = this.GetComponentInChildren<NameLabelPanel>();
		if(labelPanel != null)
		{
			Destroy(labelPanel.gameObject);
		}
	}
	
	/// <summary>
	/// Jars spawn only in DEFEND_ITEM mode. In that mode, every other type spawns only when
	/// forceSpawn is set.
	/// </summary>
	public static GameObject SpawnResource(ResourceCollectableDefinition collectable, Transform _spawnLocation, bool forceSpawn)
	{
		// don't spawn special
		if(collectable.collectableType == COLLECTABLE_TYPE.THE_JAR && GameType.Instance.Mode != GameType.MODE.DEFEND_ITEM)
		{
			return null;
		}
		
		// don't spawn non-special
		if(GameType.Instance.Mode == GameType.MODE.DEFEND_ITEM && collectable.collectableType != COLLECTABLE_TYPE.THE_JAR && !forceSpawn)
		{
			return null;			
		}
		
		GameObject obj = SpawnResource(collectable, _spawnLocation.position, _spawnLocation.rotation);
		if(null == obj) return obj;
		
		ResourceCollectable resource = obj.GetComponent<ResourceCollectable>();
		if(resource != null)
		{
			// Parents the item under the spawn point. This stops physics in Update and makes the
			// spawner's childCount non-zero.
			resource.Place(obj, _spawnLocation);
			resource.AddResourceForConsideration();
		}
		return obj;
	}
	public static GameObject SpawnResource(ResourceCollectableDefinition collectable, Vector3 postion, Quaternion rotation)
	{
		switch(collectable.collectableType)
		{
		case COLLECTABLE_TYPE.CREDITS:
			// Returns null for credits or supplies already owned, for supplies with no definition,
			// and for upgrades whose unlocked level already reaches upgradeValue.
			if(PlayerProfile.Profile.Credits.IsOwned(collectable.upgradeKey))
			{
				return null;
			}
			break;
			
		case COLLECTABLE_TYPE.RESOURCES:
			break;
		
		case COLLECTABLE_TYPE.SCALP:
			break;
			
		case COLLECTABLE_TYPE.THE_JAR:
			break;
			
		case COLLECTABLE_TYPE.SUPPLIES:
			if(PlayerProfile.Profile.Supplies.IsOwned(collectable.upgradeKey))
			{
				return null;
			}
			else if(PlayerProfile.Profile.Supplies.GetDefinition(collectable.upgradeKey)==null)
			{
				return null; // this is a "no" placeholder;
			}
			break;
			
		case COLLECTABLE_TYPE.UPGRADE:
			if(PlayerProfile.Profile.Upgrades.UnlockedLevel(collectable.upgradeKey) >= collectable.upgradeValue)
			{
				return null;
			}
			break;
		}
		
		// get a good position
		float heightAdjustment = 1.6f;
		BoxCollider boxCollider = collectable.prefabTemplate.GetComponent<BoxCollider>();
		if(boxCollider != null)
		{
			heightAdjustment = Mathf.Max(heightAdjustment, boxCollider.bounds.extents.y);
		}

		// Steps upward by the radius until no resource-layer collider overlaps. For example, with
		// a 1.6 radius and two items stacked at the spawn point, it ends 3.2 higher.
		while(Physics.CheckSphere(postion, heightAdjustment, Layers.MASK_RESOURCE))
		{
			postion += new Vector3(0,heightAdjustment,0);
		}
		
		GameObject spawn = (GameObject)UnityEngine.Object.Instantiate(collectable.prefabTemplate, postion, rotation);
		// The ID makes the name unique. The coordinator and the owner lookup both work by name.
		spawn.name = "ResourceCollectable_"+GameState.Instance.GetNextID();
		ResourceCollectable resourceCollectable = spawn.GetComponent<ResourceCollectable>();
		resourceCollectable.collectableType = collectable.collectableType;
		resourceCollectable.VALUE = collectable.VALUE;
		resourceCollectable.upgradeKey = collectable.upgradeKey;
		resourceCollectable.upgradeValue = collectable.upgradeValue;
		
		// to prevent an invisible endless loop, don't send possible upgrades to be collected
		if(collectable.collectableType == COLLECTABLE_TYPE.UPGRADE)
		{
			// This caps the shared definition asset, not the new item, which already copied the
			// uncapped value. For example, unlocked level 2 and upgradeValue 5 become 3 for later
			// spawns.
			collectable.upgradeValue = Mathf.Min(collectable.upgradeValue, PlayerProfile.Profile.Upgrades.UnlockedLevel(collectable.upgradeKey)+1);
		}
		
		spawn.transform.localScale = Vector3.zero;
		// The item grows from zero to full size over one second.
		TweenScale.Begin(spawn, 1f, Vector3.one);
		return spawn;
	}

}
