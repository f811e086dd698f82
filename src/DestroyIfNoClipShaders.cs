/*
 * Destroys its object unless clip shaders are allowed. When they are ENABLED, it waits ten seconds
 * and logs that the level ran fine on this device before removing itself; for any other allowed
 * value, it removes only itself at once.
 */
using UnityEngine;
using System.Collections;

public class DestroyIfNoClipShaders : MonoBehaviour {

	// Use this for initialization
	void Start () {
		var setting = PlayerOptions.Options.AllowClipShaders;
		if (setting == PlayerOptions.ClipShaderValue.UNKNOWN ||
		    setting == PlayerOptions.ClipShaderValue. KNOWN_CLIP_SHADERS_NOT_ALLOWED ||
		    setting == PlayerOptions.ClipShaderValue.DISABLED) {
			Destroy(gameObject);
		} else {
			if (setting == PlayerOptions.ClipShaderValue.ENABLED) {
				// start JIT test
				StartCoroutine("LevelRunsOkayTest");
			} else {
				Destroy(this);
			}
		}
	}
	
	/// <summary>
	/// Unity stops coroutines when the object is destroyed or deactivated, so the event is logged
	/// only if the level has kept running for the full ten seconds.
	/// </summary>
	IEnumerator LevelRunsOkayTest () {
		yield return new WaitForSeconds(10.0f);
		PlugIns.Instance.LogBIEvent("CONFIG.CLIP_SHADERS_OK", "DeviceKey", PlayerOptions.Options.Device);
		Destroy(this);
	}
}
