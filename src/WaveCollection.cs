/*
 * A data asset grouping several waves into one list.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaveCollection : ScriptableObject
{
	public List<Wave> waveCollection;
}
