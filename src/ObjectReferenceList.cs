/*
 * Asset listing the prefabs that ObjectSerializer.Deserialize indexes by basePrefab.
 */
using UnityEngine;
using System.Collections.Generic;
public class ObjectReferenceList : ScriptableObject
{
  public List<GameObject> objects;
}
