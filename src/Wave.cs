/*
 * A data asset holding one wave's list of spawn entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class Wave : ScriptableObject
{
	public List<WaveElement> waveDefinition;
}
