/*
 * ScriptableObject asset holding a serialized list of DeviceConfig entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class DeviceConfigList : ScriptableObject
{
	public List<DeviceConfig> devices;
}
