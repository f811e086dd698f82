/*
 * Tracks which income offers ("credits") the player has unlocked and pays out their currency on
 * unlock. Offer definitions are merged from several resource lists into one dictionary keyed by
 * offer key. Every lookup lower-cases the key first, so offer keys must be stored in lower case to
 * be found. Unlocked keys are saved as a flat group of values, and unlocks save through
 * PlayerProfile.
 */
using System.Collections.Generic;

using UnityEngine;

public class Credits {
	HashSet<string> unlockedCredits;
	Dictionary<string, OfferIncome> offerDefinitions;

	public Credits() {
		unlockedCredits = new HashSet<string>();

		offerDefinitions = new Dictionary<string, OfferIncome>();
		OfferIncomeList list = Resources.Load("EarnList") as OfferIncomeList;
		// Dictionary.Add throws on a repeated key, so each offer key must be unique across all
		// loaded lists.
		foreach (OfferIncome offer in list.offers) {
			offerDefinitions.Add(offer.key, offer);
		}

		list = Resources.Load("EarnList_InGameRewards") as OfferIncomeList;
		foreach (OfferIncome offer in list.offers) {
			offerDefinitions.Add(offer.key, offer);
		}

		// The iOS list is merged only when sku.IS_SD is set, while the Android list is always
		// merged.
		if (sku.IS_SD) {
			list = Resources.Load("EarnList_IOS") as OfferIncomeList;
			foreach (OfferIncome offer in list.offers) {
				offerDefinitions.Add(offer.key, offer);
			}
		}

		list = Resources.Load("EarnList_Android") as OfferIncomeList;
		foreach (OfferIncome offer in list.offers) {
			offerDefinitions.Add(offer.key, offer);
		}
	}

	public void InitializeNew() {
		unlockedCredits.Clear();
		unlockedCredits.Add("dummy");
	}

	public bool Read(NVStore.NGroup fromGroup) {
		// The set is replaced by the group's value names. The "c" values written by Flush are
		// ignored.
		unlockedCredits = fromGroup.GetValueKeySet();
		return true;
	}

	public bool Flush(NVStore.NGroup toGroup) {
		foreach (string credit in unlockedCredits) {
			toGroup.AddValue(credit, "c");
		}

		return true;
	}

	/// <summary>
	/// Unknown keys and always-available offers never count as owned, so those can be unlocked
	/// again and again.
	/// </summary>
	public bool IsOwned(string key) {
		OfferIncome def = null;
		offerDefinitions.TryGetValue(key.ToLower(), out def);
		if (def != null) {
			if (def.isAlwaysAvailable)
				return false;
		} else {
			return false;
		}

		// don't include "common" credits (directly sold, mostly)
		return unlockedCredits.Contains(key.ToLower());
	}
	/// <summary>
	/// Adds a credit card to the collection and performs income transaction.
	/// </summary>
	/// <returns><c>true</c>, if credit was unlocked, <c>false</c> otherwise.</returns>
	/// <param name="key">Key.</param>
	public bool UnlockCredit(string key) {
		// do nothing, return false, if we already have this card
		if (!IsOwned(key)) {
			// give player the income for this unlocked credit
			OfferIncome offer;
			if (offerDefinitions.TryGetValue(key.ToLower(), out offer)) {
				// The "goldpass" key upgrades the profile instead of granting currency and shows
				// no income toast.
				if (key.ToLower().CompareTo("goldpass")==0){
					PlayerProfile.Profile.UpgradeToGold();
				} else {
					PlayerProfile.Profile.AddVirtualCurrency(offer.virtualCurrencyValue);
					PlayerProfile.showToastQueued(string.Format("INCOME: {0} CREDITS!", offer.virtualCurrencyValue), offer.title, offer.description);
				}

				// "store" the currency addition with this unlock if it is a not "common" credit (the usual!)
				if (!offer.isAlwaysAvailable) {
					unlockedCredits.Add(key.ToLower());
					PlayerProfile.Profile.Flush();
				}
			} else {
				return false;
			}
			if (key.ToLower().CompareTo("daily25")==0) {
				PlayerProfile.Profile.BakeDailyBread();
			}
			PlugIns.Instance.LogBIEvent("CREDIT_UNLOCK", "KEY", key);
			return true;
		}
		return false;
	}

	public void RelockCredit(string key) {
		if (IsOwned(key) && unlockedCredits.Contains(key.ToLower())) {
			unlockedCredits.Remove(key.ToLower());
			// re-save
			PlayerProfile.Profile.Flush();
		}
	}

	public OfferIncome GetDefinition(string key) {
		OfferIncome retval = null;
		offerDefinitions.TryGetValue(key.ToLower(), out retval);
		return retval;
	}

	/// <summary>
	/// Picks the cheapest in-app offer that covers the need. With 150 needed and offers of 100, 200
	/// and 500, it returns 200, and it returns null when none is large enough. Only the base
	/// "EarnList" is searched.
	/// </summary>
	public OfferIncome FindOfferForCredits(int creditsNeeded) {
		OfferIncomeList list = Resources.Load("EarnList") as OfferIncomeList;
		OfferIncome retval = null;
		int currencyForOffer = 0;
		foreach (OfferIncome offer in list.offers) {
			if (offer.source == OfferIncome.PURCHASE_SOURCE.IN_APP &&
			    offer.virtualCurrencyValue >= creditsNeeded) {
				if (currencyForOffer == 0 || offer.virtualCurrencyValue < currencyForOffer){
					retval = offer;
					currencyForOffer = offer.virtualCurrencyValue;
				}
			}
		}
		return retval;
	}
}
