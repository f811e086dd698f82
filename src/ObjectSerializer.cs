/*
 * Saves and restores the scene objects that carry this component, using NVStore groups. Serialize
 * gives each such object a child group named "ID" plus its instance id; SaveToStore fills it with
 * name, tag, layer, the object's local transform, and one subgroup for each listed component type
 * that implements IPersistent. Deserialize maps prefabs by basePrefab, instantiates one prefab for
 * each saved group, and loads the transform and component data. A second pass then runs PostLoad,
 * which re-parents objects by name, so every restored parent already exists before any child looks
 * for it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ObjectSerializer : MonoBehaviour, IPersistent {
  // the base prefab for this game object.
  public string basePrefab;
  
  /// <summary>
  /// When true, parent names are neither saved nor restored, and the saved local position and
  /// rotation are applied under whatever parent the object has.
  /// </summary>
  public bool selfAttach;
  
  /// <summary>
  /// Names of the saved parent and grandparent; PostLoad looks them up in the scene by name.
  /// </summary>
  private string parent;
  private string parentparent;
  private Vector3 localPosition;
  private Vector3 localRotation;
  
  // Componenets we can serialize.  Must be explicit.
  private static Type[] componentTypes = new Type[] 
  {
	typeof(Character),
	typeof(PathFollower),
	typeof(Destructable),
	typeof(MortarShot),
	typeof(ProjectileTurret),
	typeof(LaserTurret),
	typeof(FlameTurret),
	typeof(AntiAirTurret),
	typeof(SlowTurret),
	typeof(MissileTurret),
	typeof(MortarTurret),
	typeof(Missile),
	typeof(AICivilian),
	typeof(AIRaider),
	typeof(AIBug),
	typeof(AIDropship),
	typeof(AICivDropship),
    typeof(AISoldier),
	typeof(ResourceCollectable),
	typeof(ResourceSpawner),
	typeof(TutorialLevel01),
	typeof(TutorialLevel14),
	typeof(TutorialLevel15),
	typeof(LaserPod),
	typeof(MissilePod),
	typeof(RadarPod)
  };
    
  /// <summary>
  /// Must run after every object is created, because GameObject.Find only finds parents that
  /// already exist in the scene.
  /// </summary>
  public void PostLoad() {
    if (!selfAttach) {
      Transform parentTransform = null;
      // search up to two levels to find the transform we need
      if (!string.IsNullOrEmpty(parentparent) && !string.IsNullOrEmpty(parent)) {
	GameObject parentOfParentGameObject = GameObject.Find(parentparent);
	if (parentOfParentGameObject != null) {
	  Transform parentOfParentTransform = parentOfParentGameObject.transform;
	  // With both names saved, the search is scoped to the grandparent's children, which tells
	  // apart parents that share a name under different grandparents.
	  parentTransform = parentOfParentTransform.FindChild(parent);
	}
      }
      else if (!string.IsNullOrEmpty(parent)) {
	GameObject parentGameObject = GameObject.Find(parent);
	if (parentGameObject != null) {
	  parentTransform = parentGameObject.transform;
	}
      }
      if (parentTransform != null) {
	transform.parent = parentTransform;
      }
    }
    // Local values are applied after re-parenting, so they are relative to the restored parent.
    transform.localPosition = localPosition;
    transform.localEulerAngles = localRotation;
  }
  
  /// <summary>
  /// Only copies values into fields; nothing in the scene changes until PostLoad. Missing keys
  /// default to zero.
  /// </summary>
  public bool Load(NVStore.NGroup fromGroup) {
    if (!selfAttach) {
      parent = fromGroup.GetValue("parent");
      parentparent = fromGroup.GetValue("parent.parent");
    }
    localPosition = new Vector3(fromGroup.GetValueFloat("localX", 0.0f),
				fromGroup.GetValueFloat("localY", 0.0f),
				fromGroup.GetValueFloat("localZ", 0.0f));
    localRotation = new Vector3(fromGroup.GetValueFloat("localXRot", 0.0f),
				fromGroup.GetValueFloat("localYRot", 0.0f),
				fromGroup.GetValueFloat("localZRot", 0.0f));
    return true;
  }
  
  public bool Store(NVStore.NGroup toGroup) {
    // The prefab key goes into the group type, and CreateFromStore uses it to pick which prefab to
    // instantiate.
    toGroup.GroupType = basePrefab;
    if (!selfAttach && transform.parent != null) 
      toGroup.AddValue("parent", transform.parent.name);
    // The grandparent name is saved only when a grandparent exists, so PostLoad falls back to a
    // global search by parent name alone.
    if (!selfAttach && transform.parent != null && transform.parent.parent != null)
      toGroup.AddValue("parent.parent", transform.parent.parent.name);
    
    toGroup.AddValue("localX", transform.localPosition.x);
    toGroup.AddValue("localY", transform.localPosition.y);
    toGroup.AddValue("localZ", transform.localPosition.z);
    toGroup.AddValue("localXRot", transform.localEulerAngles.x);
    toGroup.AddValue("localYRot", transform.localEulerAngles.y);
    toGroup.AddValue("localZRot", transform.localEulerAngles.z);
    
    return true;
  }
  
  // -----------------------------------------------------------------------
  // continuous-time and eventually-consistent state save/restore
  // -----------------------------------------------------------------------
  
  // extract data from NVStore
  private static void LoadComponent(Type componentType, GameObject obj, 
				    NVStore.NGroup fromGroup, string subGroupName) {
    // Data is applied only when both the subgroup and the component exist; the component must
    // already be on the prefab, because none is added here.
    NVStore.NGroup componentGroup = fromGroup.GetGroup(subGroupName);
    if (componentGroup != null) {
      IPersistent pcomponent = obj.GetComponent(componentType) as IPersistent;
      if (pcomponent != null) {
	pcomponent.Load(componentGroup);
      }
    }
  }
    
  // call post-load function, if it exists
  private static void PostLoadComponent(Type componentType, GameObject obj) {
    IPersistent pcomponent = obj.GetComponent(componentType) as IPersistent;
    if (pcomponent != null) {
      pcomponent.PostLoad();
    }
  }

  // This will create one object from the database
  public static GameObject CreateFromStore(NVStore.NGroup fromGroup, Dictionary<string, GameObject> objectPallet) {
    // GroupType must be a key in the pallet; the dictionary indexer throws KeyNotFoundException
    // otherwise.
    GameObject newObject = UnityEngine.Object.Instantiate(objectPallet[fromGroup.GroupType], 
        Vector3.zero, Quaternion.identity) as GameObject;

    ObjectSerializer serializer = newObject.GetComponent<ObjectSerializer>();
    if (serializer != null) {
      serializer.Load(fromGroup);
    }
    
    // load state
    newObject.name = fromGroup.GetValue("name");
    // A missing tag becomes "Untagged", and a missing layer becomes layer 0.
    newObject.tag = fromGroup.GetValue("tag") ?? "Untagged";
    newObject.layer = fromGroup.GetValueInt("layer", 0);
    
    foreach (Type componentType in componentTypes) {
      // Type.ToString returns the full type name, which is the same subgroup name StoreComponent
      // used.
      LoadComponent(componentType, newObject, fromGroup, componentType.ToString());
    }
    
    return newObject;
  }

  private void StoreComponent(Type componentType, NVStore.NGroup toGroup, string subGroupName) {
    IPersistent pcomponent = GetComponent(componentType) as IPersistent;
    if (pcomponent != null) {
      NVStore.NGroup componentGroup = toGroup.AddGroup(subGroupName);
      pcomponent.Store(componentGroup);
    }
  }

  // This method populates a database with object info.
  public bool SaveToStore(NVStore.NGroup toGroup) {
    toGroup.AddValue("name", gameObject.name);
    toGroup.AddValue("tag", gameObject.tag);
    toGroup.AddValue("layer", gameObject.layer);
    
    Store(toGroup);
    foreach (Type componentType in componentTypes) {
      StoreComponent(componentType, toGroup, componentType.ToString());
    }

    return true;
  }

  // This method populates a database with data about each ObjectSerializer instance in the game
  public static bool Serialize(NVStore.NGroup toGroup) {
    // Every active ObjectSerializer in the scene is saved, each under its own ID group.
    ObjectSerializer[] foundObjects = FindObjectsOfType(typeof(ObjectSerializer)) as ObjectSerializer[];
    foreach (var foundObject in foundObjects) {
      // Instance ids are unique within a run, so each object gets its own group and AddGroup
      // replaces nothing.
      NVStore.NGroup thisObjectDataGroup = toGroup.AddGroup("ID"+foundObject.gameObject.GetInstanceID().ToString());
      foundObject.SaveToStore(thisObjectDataGroup);
    }
    return true;
  }
    
  // Create an object from data in the database.
  public static bool Deserialize(NVStore.NGroup fromGroup, ObjectReferenceList objectReferenceList) {
    Dictionary<string, GameObject> objectPallet = new Dictionary<string, GameObject>();
    foreach (GameObject prefab in objectReferenceList.objects) {
      ObjectSerializer objectSerializer = prefab.GetComponent<ObjectSerializer>();
      // Each listed prefab needs an ObjectSerializer with a distinct basePrefab; Dictionary.Add
      // throws on a duplicate key.
      objectPallet.Add(objectSerializer.basePrefab, prefab);
    }
    
    HashSet<string> paths = fromGroup.GetChildKeySet();
    List<GameObject> newObjects = new List<GameObject>();

    foreach (string path in paths) {
      Debug.Log(path);
      NVStore.NGroup thisGroup = fromGroup.GetGroup(path);
      // All objects are created and loaded first; PostLoad waits for the loop below.
      newObjects.Add(CreateFromStore(thisGroup, objectPallet));
    }

    // Second pass: re-parenting and each component's PostLoad run only after every object exists.
    foreach (GameObject obj in newObjects) {
      ObjectSerializer serializer = obj.GetComponent<ObjectSerializer>();
      if (serializer != null) {
	serializer.PostLoad();
      }

      foreach (Type componentType in componentTypes) {
	PostLoadComponent(componentType, obj);
      }
    }
    
    return true;
  }

  void Start() {
  }
  
  void Update() {
  }
  
}
