/*
 * ScriptableObject asset holding a serialized list of float difficulty factors.
 */
using UnityEngine;
using System.Collections.Generic;

public class DifficultyFactorCollection : ScriptableObject
{
	public List<float> difficultyCollection;
}
