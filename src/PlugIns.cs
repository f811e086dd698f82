/*
 * Wraps Android-side Java classes and the Heyzap leaderboard library behind one lazily created
 * singleton. Each native call builds an AndroidJavaClass whose name is sku.AndroidPackage plus a
 * class name, calls one static method on it and lets it go, so nothing native is kept between
 * calls. Analytics go through the Flurry bridge class, save files through PersistentData,
 * expansion checks through the downloader interface and Wi-Fi checks through the plugin activity.
 * Every leaderboard feature needs both storeIsAmazon() to be false and HeyzapLib.isSupported();
 * when either fails, the player sees an info dialog instead.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

public class PlugIns : IDisposable
{
	/// <summary>
	/// Only Instance calls this constructor. When storeIsAmazon() is true, HeyzapLib.load() never
	/// runs, which is why every Heyzap call below checks the store first.
	/// </summary>
	private PlugIns()
	{
		if(!storeIsAmazon())
		{
			HeyzapLib.load();
		}
		
		
		Screen.sleepTimeout = -1; // Do not turn off the phone screen
	}
	
	private static PlugIns instance = null;
	
	void IDisposable.Dispose()
	{
	}
	
	/// <summary>
	/// The first access runs the constructor, so the Heyzap load and the screen-sleep setting
	/// happen on whichever call reaches the singleton first.
	/// </summary>
	public static PlugIns Instance
	{
		get 
		{
			if( instance == null )
			{
				instance = new PlugIns();
			}
			return instance;
		}
	}
	
	public void RedeemOfferCurrency()
	{
	}
	
	/// <summary>
	/// The credit is granted as soon as the store page opens, whatever the player then does there.
	/// UpdateMe does the same with its own credit key.
	/// </summary>
	public void RateMe()
	{
		Application.OpenURL("market://details?id="+sku.AndroidPackage);
		PlayerProfile.Profile.Credits.UnlockCredit("rateme120");
	}
	
	/// <summary>
	/// These two open fixed package listings instead of sku.AndroidPackage, so they show the same
	/// pages from any build.
	/// </summary>
	public void ShowSDMarketPage()
	{
		Application.OpenURL("market://details?id="+sku.SdVersionAndroidPackage);
	}
	
	public void ShowHDMarketPage()
	{
		Application.OpenURL("market://details?id="+sku.HdVersionAndroidPackage);
	}
	
	public void UpdateMe()
	{
		Application.OpenURL("market://details?id="+sku.AndroidPackage);
		PlayerProfile.Profile.Credits.UnlockCredit("updateme80");
	}
	
	/// <summary>
	/// Every overload passes LogEvent one flat string array: the event name first, then name/value
	/// pairs in order. The array length is therefore always odd (1, 3, 5 or 7 entries).
	/// </summary>
	public void LogBIEvent(string eventName)
	{
		using(AndroidJavaClass androidFlurry = new AndroidJavaClass(sku.AndroidPackage+".Flurry"))
		{
			androidFlurry.CallStatic("LogEvent", new string[]{eventName});
		}
	}

	public void LogBIEvent(string eventName, string param1Name, string param1Value)
	{
		using(AndroidJavaClass androidFlurry = new AndroidJavaClass(sku.AndroidPackage+".Flurry"))
		{
			androidFlurry.CallStatic("LogEvent", new string[]{eventName, param1Name, param1Value});
		}
	}

	public void LogBIEvent(string eventName, string param1Name, string param1Value, string param2Name, string param2Value)
	{
		using(AndroidJavaClass androidFlurry = new AndroidJavaClass(sku.AndroidPackage+".Flurry"))
		{
			androidFlurry.CallStatic("LogEvent", new string[]{eventName, param1Name, param1Value, param2Name, param2Value});
		}
	}

	public void LogBIEvent(string eventName, string param1Name, string param1Value, string param2Name, string param2Value, string param3Name, string param3Value)
	{
		using(AndroidJavaClass androidFlurry = new AndroidJavaClass(sku.AndroidPackage+".Flurry"))
		{
			androidFlurry.CallStatic("LogEvent", new string[]{eventName, param1Name, param1Value, param2Name, param2Value, param3Name, param3Value});
		}
	}

	/// <summary>
	/// Asks the native side again on every read; nothing is cached here.
	/// </summary>
	public string DeviceId
	{
		get 
		{
			string devId = null;
		
			using(AndroidJavaClass persistentData = new AndroidJavaClass(sku.AndroidPackage+".PersistentData"))
			{
				devId = persistentData.CallStatic<string>("getAndroidID");
			}
			
			return devId;
		}
	}
	
	
	/// <summary>
	/// All four file methods append ".bin" to the name, so callers pass the bare name and save,
	/// read, exists and delete agree on the same file. Returns the native success flag.
	/// </summary>
	public bool SaveEncryptedTextFile(string filename, string passPhrase, string fileText, bool isExternalFile)
	{
		using(AndroidJavaClass persistentData = new AndroidJavaClass(sku.AndroidPackage+".PersistentData"))
		{
			if(isExternalFile)
			{
				return persistentData.CallStatic<bool>("saveEncryptedTextFileExternal", new string[]{filename+".bin", passPhrase, fileText});
			}
			
			return persistentData.CallStatic<bool>("saveEncryptedTextFileInternal", new string[]{filename+".bin", passPhrase, fileText});
		}
	}
	
	public string GetEncryptedTextFile(string filename, string passPhrase, bool isExternalFile)
	{
		using(AndroidJavaClass persistentData = new AndroidJavaClass(sku.AndroidPackage+".PersistentData"))
		{
			if(isExternalFile)
			{
				// Only the external read also passes Unity's persistentDataPath, as a third
				// argument.
				return persistentData.CallStatic<string>("getEncryptedTextFileExternal", new string[]{filename+".bin", passPhrase, UnityEngine.Application.persistentDataPath});
			}
			
			return persistentData.CallStatic<string>("getEncryptedTextFileInternal", new string[]{filename+".bin", passPhrase});
		}
	}
	
	public bool EncryptedTextFileExists(string filename, bool isExternalFile)
	{
		using(AndroidJavaClass persistentData = new AndroidJavaClass(sku.AndroidPackage+".PersistentData"))
		{
			if(isExternalFile)
			{
				return persistentData.CallStatic<bool>("encryptedTextFileExistsExternal", new string[]{filename+".bin"});
			}
			
			return persistentData.CallStatic<bool>("encryptedTextFileExistsInternal", new string[]{filename+".bin"});
		}
	}
	
	public void EncryptedTextFileDelete(string filename, bool isExternalFile)
	{
		using(AndroidJavaClass persistentData = new AndroidJavaClass(sku.AndroidPackage+".PersistentData"))
		{
			if(isExternalFile)
			{
				persistentData.CallStatic("encryptedTextFileDeleteExternal", new string[]{filename+".bin"});
			}
			else
			{
				persistentData.CallStatic("encryptedTextFileDeleteInternal", new string[]{filename+".bin"});
			}
		}
	}
	
	public bool CheckDownloadRequired()
	{
		bool isDownloadRequired = false;
			
		using(AndroidJavaClass androidClass = new AndroidJavaClass(sku.AndroidPackage+".TR3DownloaderUnityInterface"))
		{
			isDownloadRequired = androidClass.CallStatic<bool>("CheckDownloadRequired");
			// Every call also logs its result as an analytics event, with the value "true" or
			// "false".
			LogBIEvent("Plugins.CheckDownloadRequired", "result", isDownloadRequired ? "true":"false");
		}
		
		return isDownloadRequired;
	}
	
	public string GetMainExpansionFileName()
	{
		using(AndroidJavaClass androidClass = new AndroidJavaClass(sku.AndroidPackage+".TR3DownloaderUnityInterface"))
		{
			return androidClass.CallStatic<string>("GetMainExpansionFileName");
		}
	}

	public void showOfferWall()
	{
	}
	
	public void showFeaturedOffer()
	{
	}
	
	/// <summary>
	/// Submits to the first game type of this level whose mode matches and whose duration is HORDE.
	/// It does nothing when the level key is unknown or no game type matches.
	/// </summary>
	public void submitHordeScore(string levelKey, GameType.MODE mode, GameType.DIFFICULTY difficulty, int score, string scoreText)
	{
		if(!storeIsAmazon() && HeyzapLib.isSupported())
		{
			LevelDescription levelDescription = PlayerProfile.ActiveCampaign.LevelDescriptions.Get(levelKey);
			if(levelDescription != null)
			{
				GameTypeDefinitionList gameTypes = levelDescription.gameTypes;
				foreach(GameTypeDefinition gameType in gameTypes.gameTypeDefinitions)
				{
					if(gameType.mode == mode && gameType.duration == GameType.DURATION.HORDE)
					{
						// Gold builds and free builds keep separate leaderboard IDs.
						string leaderBoardId = sku.IS_GOLD ? gameType.androidGoldLeaderboardID : gameType.androidFreeLeaderboardID;
						HeyzapLib.submitScore(score.ToString(),scoreText,leaderBoardId);
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Also needs a non-empty leaderboard ID for the current build flavour, so a level with no
	/// board for this flavour hides its button.
	/// </summary>
	public bool canShowLeaderboard(GameTypeDefinition gameTypeDefinition)
	{
		string leaderBoardId = sku.IS_GOLD ? gameTypeDefinition.androidGoldLeaderboardID : gameTypeDefinition.androidFreeLeaderboardID;
		return !storeIsAmazon() && HeyzapLib.isSupported() && !String.IsNullOrEmpty(leaderBoardId);
	}

	public void showLeaderboard(GameTypeDefinition gameTypeDefinition)
	{
		string leaderBoardId = sku.IS_GOLD ? gameTypeDefinition.androidGoldLeaderboardID : gameTypeDefinition.androidFreeLeaderboardID;
		
		if(!storeIsAmazon() && canShowLeaderboard(gameTypeDefinition))
		{
			HeyzapLib.showLeaderboards(leaderBoardId);
		}
		else
		{
			// One dialog covers every case: an unsupported library, the store check, and a missing
			// leaderboard ID.
			PlayerProfile.showInfoDialog("HeyZap","Unable to connect to Heyzap");
		}
	}

	public void showLeaderboards()
	{
		if(!storeIsAmazon() && HeyzapLib.isSupported())
		{
			HeyzapLib.showLeaderboards();
		}
		else
		{
			PlayerProfile.showInfoDialog("HeyZap","Unable to connect to Heyzap");
		}
	}
	
	public bool leaderboardsSupported()
	{
		return !storeIsAmazon() && HeyzapLib.isSupported();
	}
	
	public void showLeaderboardCheckin()
	{
		if(HeyzapLib.isSupported() && !storeIsAmazon() ) 
		{
			string storeName="Android";
			// The label stays "Android" only when STORE_NAME is "google", in any letter case. Any
			// other value switches it.
			if(AppStoreInterface.STORE_NAME.ToLower().CompareTo("google")!=0)
			{
				storeName = "Kindle Fire";
			}
			HeyzapLib.checkin(string.Format("ZOMG check it out now!! I'm playing Tower Raiders 3!!  Try it for free on {0}!", storeName));
		}
		else
		{
			PlayerProfile.showInfoDialog("HeyZap","Unable to connect to Heyzap");
		}
	}

	bool storeIsAmazon()
	{
		// A case-insensitive exact match: "Amazon" or "AMAZON" counts, and "amazon-eu" does not.
		return (AppStoreInterface.STORE_NAME.ToLower().CompareTo("amazon")==0)  ;
	}
	
	public bool checkWifiConnected()
	{
		bool isWifiConnected = false;
			
		using(AndroidJavaClass androidClass = new AndroidJavaClass(sku.AndroidPackage+".TR3PluginActivity"))
		{
			isWifiConnected = androidClass.CallStatic<bool>("CheckWifiConnected");
		}
		
		return isWifiConnected;
	}
	
	public void showForums()
	{
		// Opens the forum page in the device browser.
		Application.OpenURL("http://www.elnebexllc.example/forums/viewforum.php?f=3");
	}
}
