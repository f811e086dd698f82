/*
 * Global settings: reward link addresses, constant debug and cheat switches, and a frame-time
 * clamp. Because the switches are const, code branching on them is fixed when built.
 */
using UnityEngine;

// Collection of global config setttings
public class Config {
	public static string RewardImageBaseURL = "http://www.elnebexllc.example/tr2_ios/achievements/";
	public static string RewardLinkURL = "http://m.facebook.com/towerraiders";
	
	public const string OfferUnlock = "unlockable";

	public const bool bypassFacebookImages = false;

	// Do camera spot tests
	public const bool cameraTargetLock = false;
	public const bool masterCheatEnable = false;
	private const bool masterDebugPlugin = false;
	public const bool noisyPluginLogs = false;
	public const bool enableCheats = false;
	public const bool bypassStore = false;
	public const bool disableEncryption = false;
	public const bool enableAllUpgrades = false;
	public const bool enableAllLevels = false;
	public const bool lotsOfSupplies = false;
	public const bool allowPodsOverride = false;
	public const bool disabledLoadingSavedGames = false;
	public const bool bypassLoadingAndroidBundle = false;
	
	/// <summary>
	/// Clamps a frame delta to the range 0 to 0.25 seconds. For example, a 0.6 s hitch advances by
	/// 0.25, and a negative delta gives 0.
	/// </summary>
	public static float ToTimestep (float deltaT)
	{
		return Mathf.Clamp(deltaT, 0, 0.25f);
	}
}
