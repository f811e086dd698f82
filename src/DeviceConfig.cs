/*
 * Serializable record of per-device graphics defaults keyed by a string, with object detail
 * defaulting to MEDIUM.
 */
using UnityEngine;

[System.Serializable]
public class DeviceConfig
{
	public string key;
	public string commonName;
	public PlayerOptions.GraphicsRenderQualityValue defaultQuality;
	public PlayerOptions.GraphicsObjectDetailValue defaultDetail = PlayerOptions.GraphicsObjectDetailValue.MEDIUM;
	public PlayerOptions.ClipShaderValue supportsClipShaderInstruction;
}
