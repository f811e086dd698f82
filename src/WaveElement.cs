/*
 * Serializable settings for one spawn entry in a wave: prefab, count, timing and per-spawn
 * overrides.
 */
using System;
using UnityEngine;

[Serializable]
public class WaveElement
{
	public float time;

	public GameObject spawn;

	public int count;

	public float timeDelta;

	public ResourceCollectableDefinition resourceOverride;

	public int stunsBeforeDeath;

	public bool isNonCharacter;
}
