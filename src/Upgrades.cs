/*
 * Tracks the player's unlocked upgrade levels by lowercase offer key, against definitions loaded
 * from three OfferList resources when the object is constructed. UnlockLevel raises a level, saves
 * the profile, shows a toast, raises UpgradeUnlockedEvent and logs the unlock. UnlockLevelQuietly
 * changes only the dictionary. UpgradeThisValue turns a level into a percentage multiplier, and
 * GetBillOfMaterials walks prerequisite chains. Read and Flush copy the level dictionary to and
 * from a store group.
 */
using UnityEngine;

using System.Collections.Generic;

public class Upgrades 
{
	#region DELEGATE
	public delegate void UpgradeUnlockedDelegate(string key, int level);
	
	public event UpgradeUnlockedDelegate UpgradeUnlockedEvent;
	#endregion

	Dictionary<string, int> unlockedUpgrades;
	
	Dictionary<string, Offer> upgradeDefinitions;
	
	public Upgrades()
	{
		unlockedUpgrades = new Dictionary<string, int>();
		upgradeDefinitions = new Dictionary<string, Offer>();
		
		OfferList list = Resources.Load("UpgradeList") as OfferList;
		foreach (Offer of in list.offers)
		{
			// Keys must be unique across all three lists, ignoring case, because Dictionary.Add
			// throws on a duplicate key.
			upgradeDefinitions.Add(of.key.ToLower(), of);
		}
		
		list = Resources.Load("CorpsList") as OfferList;
		foreach (Offer of in list.offers)
		{
			upgradeDefinitions.Add(of.key.ToLower(), of);
		}
		
		list = Resources.Load("FacilitiesList") as OfferList;
		foreach (Offer of in list.offers)
		{
			upgradeDefinitions.Add(of.key.ToLower(), of);
		}
	}
	
	public void InitializeNew()
	{
		unlockedUpgrades.Clear();
			
			// A new profile starts with a single entry, "dummy" at level 1.
			unlockedUpgrades.Add("dummy", 1);
	}
	#region PERSISTENCE
	public bool Read(NVStore.NGroup fromGroup)
	{		
		unlockedUpgrades.Clear();
		HashSet<string> keys = fromGroup.GetValueKeySet();
		foreach (string key in keys)
		{
			int level = fromGroup.GetValueInt( key, 0);
			// Keys are stored as read, without lowercasing. Lookups lowercase the key, so only
			// entries saved in lowercase, as Flush writes them, can be found again.
			unlockedUpgrades.Add(key, level);
		}
		
		return true;
	}
	
	public bool Flush(NVStore.NGroup toGroup)
	{
		foreach ( KeyValuePair<string, int> upgradePair in unlockedUpgrades)
		{
			toGroup.AddValue(upgradePair.Key, upgradePair.Value);
		}
		
		return true;
	}
	#endregion
	
	public int UnlockedLevel(string key)
	{
		int value = 0;
		// TryGetValue sets the result to 0 when the key is missing, so locked and unknown keys
		// both report level 0.
		unlockedUpgrades.TryGetValue(key.ToLower(), out value);
		return value;
	}
	
	public bool UnlockLevel(string key, int level)
	{
		// UnlockLevel requires a strictly higher level, so re-unlocking the current level returns
		// false with no toast. UnlockLevelQuietly uses <= and rewrites an equal level, returning
		// true.
		if ( UnlockedLevel(key) < level )
		{
			
			Offer offer = null;
			upgradeDefinitions.TryGetValue(key.ToLower(), out offer);
			if ( offer != null )
			{
				if ( unlockedUpgrades.ContainsKey(offer.key.ToLower()) )
				{
					unlockedUpgrades.Remove(offer.key.ToLower());
				}

				unlockedUpgrades.Add(offer.key.ToLower(), level);
				
				PlayerProfile.Profile.Flush();
				PlayerProfile.showToastQueued( string.Format("SECURED: {0}", offer.translatedTitle(level)), offer.translatedTitle(level),offer.translatedDescription(level), 0, 4f );
				if ( UpgradeUnlockedEvent != null )
				{
					// Listeners receive the key as passed in, not lowercased.
					UpgradeUnlockedEvent(key, level);
				}
			}
			else
			{
				return false;
			}
			// The analytics event is logged only when the offer exists and the level was raised.
			PlugIns.Instance.LogBIEvent("UPGRADE_UNLOCK","KEY", key, "LEVEL", level.ToString());
			return true;
		}
		return false;
	}
	
	public bool UnlockLevelQuietly(string key, int level)
	{
		if ( UnlockedLevel(key) <= level )
		{
			Offer offer = null;
			upgradeDefinitions.TryGetValue(key.ToLower(), out offer);
			if ( offer != null )
			{
				if ( unlockedUpgrades.ContainsKey(offer.key.ToLower()) )
				{
					unlockedUpgrades.Remove(offer.key.ToLower());
				}

				unlockedUpgrades.Add(offer.key.ToLower(), level);
			}
			else
			{
				return false;
			}
			
			return true;
		}
		return false;
	}
	
	public Offer GetOffer(string key)
	{
		Offer offer = null;
		upgradeDefinitions.TryGetValue(key.ToLower(), out offer);
		return offer;
	}
	
	public float UpgradeThisValue( string key, float originalValue )
	{
		float mult = 1.0f;
		if ( !string.IsNullOrEmpty(key) )
		{
			int level = UnlockedLevel(key);
			// Level 0 returns the value unchanged. A positive level whose offer is missing also
			// returns it unchanged, because mult stays 1.
			if ( level > 0 )
			{
				Offer offer = GetOffer(key);
				if ( offer != null )
				{
					int totalBonus = offer.subOfferMultiplier * level;
					// subOfferMultiplier is a percentage per level: 10 at level 3 gives 30, so the
					// multiplier is 1.3 and a value of 2 becomes 2.6.
					mult = 1.0f + totalBonus * 0.01f;
				}
				return mult * originalValue;
			}
		}
		
		return originalValue;
	}
	
	public void GetBillOfMaterials(string rootOfferKey, ref List<Offer> billOfMaterials)
	{
		Offer offer = GetOffer(rootOfferKey);
		
		// Recursion adds prerequisites before the offer itself, so the list reads from the
		// earliest missing prerequisite to the root. The walk stops at the first offer already
		// unlocked. The list is appended to and never cleared.
		if (offer != null && UnlockedLevel(rootOfferKey) <= 0 )
		{
			if (!string.IsNullOrEmpty(offer.offerPrerequisite))
			{
				GetBillOfMaterials(offer.offerPrerequisite, ref billOfMaterials);
			}
			
			billOfMaterials.Add(offer);
		}
	}
}
