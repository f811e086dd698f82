/*
 * Holds store, package and service identifiers. The const values are fixed at build time, while
 * the static fields hold build flags and package names that other code can change at run time.
 */
using UnityEngine;

// Build and store identifiers
public class sku {
	public const string googlePlayKey1 = "YOUR_GOOGLE_PLAY_KEY_PART_1";
	public const string googlePlayKey2 = "YOUR_GOOGLE_PLAY_KEY_PART_2";
	public const string SdVersionAndroidPackage = "com.elnebex.tr3sd";
	public const string HdVersionAndroidPackage = "com.elnebex.tr3";
	public const string facebookApplicationId = "YOUR_FACEBOOK_APP_ID";
	public const string appleID = "YOUR_APPLE_APP_ID";
	public const string OtherVersionPromptText = "HD version available!\n\nInfo:\nYour device should run the HD version of Tower Raiders 3 just fine! Would you like to view the market page for the Spangly HD version of Tower Radiers 3?";

	/// <summary>
	/// IS_GOLD has no initialiser, so it starts false. IS_SD starts true.
	/// </summary>
	public static bool IS_GOLD;
	public static bool IS_SD = true;
	public static string AndroidPackage = "com.elnebex.tr3";
	public static string IPhonePackage = "com.elnebexllc.tr3";
	public static string InAppNamespace = "com.elnebexllc.tr3.free";
}
