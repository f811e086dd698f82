/*
 * The player's profile: virtual currency, in-app purchase records and gold status, upgrades,
 * supplies, credits, trophies, the daily bread, the bridge orbiter's pose and the player's identity,
 * kept in the encrypted PLAYER_DATA store (with its backup copy), plus the active campaign, which
 * keeps its own store. Built lazily on first use; a profile that cannot be read from either copy is
 * started new and written out at once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

public class PlayerProfile {

	public delegate void VirtualCurrency(int balance);

	public enum UPGRADE_SORTIE {
		NONE,
		ONE_UNIT,
		TWO_UNITS
	};

	private const string fileName = "tr3_profile";
	private const string passPhrase = "SAVE_STORE_KEY_PLACEHOLDER";
	private const string campaignListName = "CampaignDescriptionList";
	private const string goldPassKey = "goldpass";
	private const string laserPodsKey = "laser_pods";
	private const string missilePodsKey = "missile_pods";
	private const string radarPodsKey = "radar_pods";
	private const string strikeTeamsKey = "strike_teams";

	private static PlayerProfile profile = null;
	private static Identity identity = null;
	private static Campaign activeCampaign = null;

	public event VirtualCurrency VirtualCurrencyChanged;

	private NVStore nvstore;
	private int virtualCurrencyBalance;
	private Dictionary<string, int> inAppPurchases;
	private bool isGold;
	private bool autoBread;
	private DateTime lastDailyBread;
	private float orbiterTheta;
	private Quaternion orbiterOrientation;

	private Upgrades upgrades;
	private Supplies supplies;
	private Credits credits;
	private Trophies trophies;

	protected PlayerProfile() {
		inAppPurchases = new Dictionary<string, int>();
		upgrades = new Upgrades();
		supplies = new Supplies();
		credits = new Credits();
		trophies = new Trophies();
		nvstore = new NVStore(fileName, NVStore.Profile.PLAYER_DATA, passPhrase);
	}

	#region statics
	/// <summary>
	/// The profile is published before it is read, so the parts that reach back to it while loading
	/// (a remembered Facebook login unlocking a credit, say) find this same profile.
	/// </summary>
	public static PlayerProfile Profile {
		get {
			if (profile == null) {
				profile = new PlayerProfile();
				identity = new Identity();
				if (!profile.ReadProfile()) {
					profile.InitializeNew();
					profile.Flush();
				}
				CampaignDescriptionList campaigns = Resources.Load(campaignListName) as CampaignDescriptionList;
				activeCampaign = new Campaign(campaigns.campaignDescriptions[0]);
			}
			return profile;
		}
	}

	public static Identity Identity {
		get {
			if (Profile != null) { return identity; }
			return null;
		}
	}

	public static Campaign ActiveCampaign {
		get {
			if (Profile != null) { return activeCampaign; }
			return null;
		}
	}

	/// <summary>
	/// Hands the toast to whichever HUD is up: the bridge's, or the level's. With neither, it is dropped.
	/// </summary>
	public static void showToastQueued(string toastText, string title, string message, int priority = 0, float duration = 4.0f) {
		if (MainMenuHud.Instance != null) {
			MainMenuHud.Instance.showToastQueued(toastText, title, message, priority, duration);
		} else if (HudInterface.Instance != null) {
			HudInterface.Instance.showToastQueued(toastText, title, message, priority, duration);
		}
	}

	public static void showToastQueued(string toastText, string title, string message, OfferPriority priority, float duration) {
		showToastQueued(toastText, title, message, (int)priority, duration);
	}

	public static void showInfoDialog(string title, string message) {
		if (MainMenuHud.Instance != null) {
			MainMenuHud.Instance.showInfoDialog(title, message);
		} else if (HudInterface.Instance != null) {
			HudInterface.Instance.showInfoDialog(title, message);
		}
	}
	#endregion

	#region persistence
	protected void InitializeNew() {
		virtualCurrencyBalance = 0;
		inAppPurchases.Clear();
		isGold = false;
		autoBread = false;
		lastDailyBread = DateTime.MinValue;
		orbiterTheta = 0f;
		orbiterOrientation = Quaternion.identity;
		upgrades.InitializeNew();
		supplies.InitializeNew();
		credits.InitializeNew();
		trophies.InitializeNew();
		identity.InitializeNew();
	}

	/// <summary>
	/// Reads the store, falling back to its backup copy. The identity is read last: when the player
	/// had Facebook on, reading it logs in again, and that login may unlock a credit and flush.
	/// </summary>
	protected bool ReadProfile() {
		if (!nvstore.Read()) {
			return false;
		}

		NVStore.NGroup root = nvstore.Root;
		virtualCurrencyBalance = root.GetValueInt("virtualCurrency", 0);
		isGold = root.GetValueInt("gold", 0) > 0;
		autoBread = root.GetValueInt("autoBread", 0) > 0;
		string bread = root.GetValue("lastDailyBread");
		lastDailyBread = bread != null ? new DateTime(long.Parse(bread, CultureInfo.InvariantCulture)) : DateTime.MinValue;
		orbiterTheta = root.GetValueFloat("orbiterTheta", 0f);
		orbiterOrientation = new Quaternion(root.GetValueFloat("orbiterX", 0f), root.GetValueFloat("orbiterY", 0f),
		                                    root.GetValueFloat("orbiterZ", 0f), root.GetValueFloat("orbiterW", 1f));

		inAppPurchases.Clear();
		NVStore.NGroup purchases = root.GetGroup("purchases");
		if (purchases != null) {
			foreach (string key in purchases.GetValueKeySet()) {
				inAppPurchases.Add(key, purchases.GetValueInt(key, 0));
			}
		}

		NVStore.NGroup group;
		if ((group = root.GetGroup("upgrades")) != null) { upgrades.Read(group); } else { upgrades.InitializeNew(); }
		if ((group = root.GetGroup("supplies")) != null) { supplies.Read(group); } else { supplies.InitializeNew(); }
		if ((group = root.GetGroup("credits")) != null) { credits.Read(group); } else { credits.InitializeNew(); }
		if ((group = root.GetGroup("trophies")) != null) { trophies.Read(group); } else { trophies.InitializeNew(); }

		sku.IS_GOLD = isGold;

		group = root.GetGroup("identity");
		if (group != null) {
			identity.Read(group);
		} else {
			identity.InitializeNew();
		}
		return true;
	}

	public bool Flush() {
		NVStore.NGroup root = nvstore.Root;
		root.AddValue("virtualCurrency", virtualCurrencyBalance);
		root.AddValue("gold", isGold ? 1 : 0);
		root.AddValue("autoBread", autoBread ? 1 : 0);
		root.AddValue("lastDailyBread", lastDailyBread.Ticks.ToString(CultureInfo.InvariantCulture));
		root.AddValue("orbiterTheta", orbiterTheta);
		root.AddValue("orbiterX", orbiterOrientation.x);
		root.AddValue("orbiterY", orbiterOrientation.y);
		root.AddValue("orbiterZ", orbiterOrientation.z);
		root.AddValue("orbiterW", orbiterOrientation.w);

		NVStore.NGroup purchases = root.AddGroup("purchases");
		foreach (KeyValuePair<string, int> purchase in inAppPurchases) {
			purchases.AddValue(purchase.Key, purchase.Value);
		}

		upgrades.Flush(root.AddGroup("upgrades"));
		supplies.Flush(root.AddGroup("supplies"));
		credits.Flush(root.AddGroup("credits"));
		trophies.Flush(root.AddGroup("trophies"));
		identity.Flush(root.AddGroup("identity"));

		return nvstore.Commit();
	}
	#endregion

	#region parts
	public Upgrades Upgrades {
		get { return upgrades; }
	}

	public Supplies Supplies {
		get { return supplies; }
	}

	public Credits Credits {
		get { return credits; }
	}

	public Trophies TrophyCollection {
		get { return trophies; }
	}
	#endregion

	#region virtual currency
	public int VirtualCurrencyBalance {
		get { return virtualCurrencyBalance; }
	}

	public void AddVirtualCurrency(int amount) {
		virtualCurrencyBalance += amount;
		Flush();
		if (VirtualCurrencyChanged != null) {
			VirtualCurrencyChanged(virtualCurrencyBalance);
		}
	}

	/// <summary>
	/// Records a purchase the store has confirmed, delivers its credits or supplies, and tells
	/// whether it was the player's first.
	/// </summary>
	public bool AddInAppPurchase(string productIdentifier) {
		bool isFirstPurchase = inAppPurchases.Count == 0;
		string key = productIdentifier.ToLower();
		int count = 0;
		inAppPurchases.TryGetValue(key, out count);
		inAppPurchases[key] = count + 1;
		if (!credits.UnlockCredit(key)) {
			supplies.PurchaseSupplyOffer(key);
		}
		Flush();
		CheckForGoldUpgrade();
		return isFirstPurchase;
	}
	#endregion

	#region gold
	public bool IS_GOLD() {
		return isGold;
	}

	public void UpgradeToGold() {
		isGold = true;
		sku.IS_GOLD = true;
		Flush();
	}

	/// <summary>
	/// Gold comes only with a bought gold pass.
	/// </summary>
	public void CheckForGoldUpgrade() {
		if (!isGold && inAppPurchases.ContainsKey(goldPassKey)) {
			UpgradeToGold();
		}
	}
	#endregion

	#region upgrades, supplies and trophies
	public bool IsUpgradeUnlocked(string key, int level = 1) {
		return upgrades.UnlockedLevel(key) >= level;
	}

	public bool IsTrophyUnlocked(string key) {
		return trophies.IsTrophyUnlocked(key);
	}

	/// <summary>
	/// An upgrade level can be bought with credits when it is sold for credits, is not owned yet,
	/// its prerequisite offer and trophy are owned, and the balance covers the level's cost.
	/// </summary>
	public bool PlayerCanPurchaseUpgrade(string key, int level = 1) {
		Offer offer = upgrades.GetOffer(key.ToLower());
		if (offer == null || offer.source != Offer.PURCHASE_SOURCE.VIRTUAL_CURRENCY) {
			return false;
		}
		if (upgrades.UnlockedLevel(key) >= level) {
			return false;
		}
		if (!string.IsNullOrEmpty(offer.offerPrerequisite) && !IsUpgradeUnlocked(offer.offerPrerequisite)) {
			return false;
		}
		if (!string.IsNullOrEmpty(offer.trophyPrerequesite) && !IsTrophyUnlocked(offer.trophyPrerequesite)) {
			return false;
		}
		return virtualCurrencyBalance >= offer.translatedCost(level);
	}

	public bool PurchaseUpgrade(string key, int level = 1) {
		if (!PlayerCanPurchaseUpgrade(key, level)) {
			return false;
		}
		Offer offer = upgrades.GetOffer(key.ToLower());
		virtualCurrencyBalance -= offer.translatedCost(level);
		upgrades.UnlockLevel(key.ToLower(), level);
		if (VirtualCurrencyChanged != null) {
			VirtualCurrencyChanged(virtualCurrencyBalance);
		}
		return true;
	}

	/// <summary>
	/// A supply can be bought with credits when it is on sale, sold for credits, not a one-off the
	/// player already owns, and the balance covers it.
	/// </summary>
	public bool PlayerCanPurchaseSupply(string key) {
		OfferSupply offer = supplies.GetDefinition(key);
		if (offer == null || offer.source != OfferSupply.PURCHASE_SOURCE.VIRTUAL_CURRENCY) {
			return false;
		}
		if (!offer.isAlwaysAvailable && supplies.IsOwned(key)) {
			return false;
		}
		return virtualCurrencyBalance >= offer.costViaVirtualCurrency;
	}

	public bool PurchaseSupply(string key) {
		if (!PlayerCanPurchaseSupply(key)) {
			return false;
		}
		virtualCurrencyBalance -= supplies.GetDefinition(key).costViaVirtualCurrency;
		supplies.PurchaseSupplyOffer(key);
		if (VirtualCurrencyChanged != null) {
			VirtualCurrencyChanged(virtualCurrencyBalance);
		}
		return true;
	}

	public int LaserPodBalance {
		get { return supplies.QuantityOwned(laserPodsKey); }
	}

	public int MissilePodBalance {
		get { return supplies.QuantityOwned(missilePodsKey); }
	}

	public int RadarPodBalance {
		get { return supplies.QuantityOwned(radarPodsKey); }
	}

	public int StrikeTeamMissionBalance {
		get { return supplies.QuantityOwned(strikeTeamsKey); }
	}
	#endregion

	#region daily bread and bridge
	public bool AutoBread {
		get { return autoBread; }
		set {
			autoBread = value;
			Flush();
		}
	}

	/// <summary>
	/// True once a day has passed since the daily credit was last taken.
	/// </summary>
	public bool ShouldBakeDailyBread() {
		return DateTime.Now - lastDailyBread >= TimeSpan.FromDays(1);
	}

	/// <summary>
	/// The daily credit is taken: the next comes a day from now.
	/// </summary>
	public void BakeDailyBread() {
		lastDailyBread = DateTime.Now;
		Flush();
	}

	public float OrbiterTheta {
		get { return orbiterTheta; }
		set { orbiterTheta = value; }
	}

	public Quaternion OrbiterOrientation {
		get { return orbiterOrientation; }
		set { orbiterOrientation = value; }
	}

	public string CommandDescription {
		get {
			int count = 0;
			foreach (string key in trophies.GetTrophyKeys()) {
				if (trophies.IsTrophyUnlocked(key)) { count++; }
			}
			return string.Format("{0} TROPHIES", count);
		}
	}
	#endregion
}
