/*
 * Keeps the player's supply quantities, keyed by lowercased supply key, and the set of offer keys
 * that count as owned. The constructor loads offer definitions from two resource lists into one
 * map keyed by offer key. Buying an offer adds its unlockedSupplyValue to the quantity of its
 * unlockedSupplyKey, flushes the profile, raises SuppliesChanged, shows a toast and logs the
 * purchase. Spending lowers a quantity in the same way. Read and Flush move the quantities and
 * owned set to and from a store group.
 */
using System.Collections.Generic;

public class Supplies
{
    public delegate void SuppliesChangedDelegate(string key, int supplies );

    private HashSet<string> unlockedSupplyCollectables;
    private Dictionary<string, int> ownedSupplies;
    /// <summary>
    /// Filled from both lists with Add, so a key that appears in both lists throws.
    /// </summary>
    private Dictionary<string, OfferSupply> supplyDefinitions;

    public event SuppliesChangedDelegate SuppliesChanged;

    public Supplies()
    {
        ownedSupplies = new Dictionary<string, int>();
        supplyDefinitions = new Dictionary<string, OfferSupply>();
        unlockedSupplyCollectables = new HashSet<string>();

        OfferSupplyList d = UnityEngine.Resources.Load("SuppliesList") as OfferSupplyList;
        foreach (OfferSupply def in d.offers)
        {
            supplyDefinitions.Add(def.key, def);
        }

        d = UnityEngine.Resources.Load("SuppliesList_InGameRewards") as OfferSupplyList;
        foreach (OfferSupply def in d.offers)
        {
            supplyDefinitions.Add(def.key, def);
        }
    }

    public void InitializeNew()
    {
        ownedSupplies.Clear();
        unlockedSupplyCollectables.Clear();

        // The dummy entries make the collectables set non-empty, so Flush writes a collectables
        // group even before any purchase.
        ownedSupplies.Add("dummy", 0);
        unlockedSupplyCollectables.Add("dummy");
    }

    public bool Read(NVStore.NGroup fromGroup)
    {
        // Quantities are always replaced, but the owned set is replaced only when a collectables
        // group exists; otherwise the previous set stays.
        ownedSupplies.Clear();
        NVStore.NGroup quanGroup = fromGroup.GetGroup("quantities");
        if (quanGroup != null)
        {
            HashSet<string> keys = quanGroup.GetValueKeySet();
            foreach (string key in keys)
            {
                int quan = quanGroup.GetValueInt(key, 0);
                ownedSupplies.Add(key, quan);
            }
        }

        NVStore.NGroup collGroup = fromGroup.GetGroup("collectables");
        if (collGroup != null)
        {
            // Only the keys are used; their stored values are ignored.
            unlockedSupplyCollectables = collGroup.GetValueKeySet();
        }

        return true;
    }

    public bool Flush(NVStore.NGroup toGroup)
    {
        NVStore.NGroup quanGroup = toGroup.AddGroup("quantities");
        if (quanGroup != null)
        {
            foreach (KeyValuePair<string, int> info in ownedSupplies)
            {
                quanGroup.AddValue(info.Key, info.Value);
            }
        }

        if (unlockedSupplyCollectables.Count > 0)
        {
            NVStore.NGroup collGroup = toGroup.AddGroup("collectables");
            if (collGroup != null)
            {
                foreach (string name in unlockedSupplyCollectables)
                {
                    // The value "c" is a placeholder, because Read keeps only the keys.
                    collGroup.AddValue(name, "c");
                }
            }
        }

        return true;
    }

    public int QuantityOfOfferOwned(string offer_key)
    {
        OfferSupply def = null;

        // The offer key is looked up as given, but the supply key it unlocks is lowercased.
        if (supplyDefinitions.TryGetValue(offer_key, out def) && def != null)
        {
            int quanOffer;

            if (ownedSupplies.TryGetValue(def.unlockedSupplyKey.ToLower(),out quanOffer))
            {
                return quanOffer;
            }	
        }
        return 0;
    }

    public int QuantityOwned( string supply_key )
    {
        int q;
        // A missing key leaves q at 0, so unknown supplies read as zero.
        ownedSupplies.TryGetValue( supply_key.ToLower(), out q );
        return q;
    }

    public bool PurchaseSupplyOffer(string offer_key)
    {
        OfferSupply def = null;
        supplyDefinitions.TryGetValue(offer_key, out def);

        if (def != null)
        {
            // Always-available offers are never recorded as owned, so IsOwned stays false for them
            // and UnlockOffer can buy them again and again.
            if (!def.isAlwaysAvailable && !string.IsNullOrEmpty(offer_key))
            {
                unlockedSupplyCollectables.Add(offer_key);
            }

            int quanOffer;
            //Note - if key doesn't exist it will be set to 0.
            if (!ownedSupplies.TryGetValue(def.unlockedSupplyKey.ToLower(), out quanOffer))
            {
                quanOffer = 0;
            }
            
            // Example: 3 owned plus an offer value of 5 stores 8.
            quanOffer += def.unlockedSupplyValue;
            ownedSupplies[def.unlockedSupplyKey.ToLower()] = quanOffer;
            // The profile is saved before listeners and the toast see the change.
            PlayerProfile.Profile.Flush();
            if (SuppliesChanged != null)
            {
                SuppliesChanged(def.unlockedSupplyKey, quanOffer);
            }
            PlayerProfile.showToastQueued(string.Format("ADDED: {0}", def.title), def.title, def.description, OfferPriority.NONE, 4f);
        }
        else
        {
            return false;
        }

        // Logged only for offers that were found.
        PlugIns.Instance.LogBIEvent("SUPPLY_PURCHASE", "OFFER_KEY", offer_key);

        return true;
    }

    /// <summary>
    /// Fails and changes nothing when the key is absent or the quantity is too small: 8 owned less
    /// 5 leaves 3, while spending 9 returns false. Spending 0 succeeds on any key that is present.
    /// </summary>
    public bool SpendSupplies( string supply_key, int quantityToSpend )
    {
        int q;
        if (ownedSupplies.TryGetValue( supply_key.ToLower(), out q ) )
        {
            if (q >= quantityToSpend)
            {
                q -= quantityToSpend;

                ownedSupplies[supply_key.ToLower()] = q;
                PlayerProfile.Profile.Flush();
                if ( SuppliesChanged != null )
                {
                    SuppliesChanged( supply_key, q );
                }
                PlugIns.Instance.LogBIEvent("SUPPLY_SPEND", "SUPPLY_KEY", supply_key, "QUANTITY", quantityToSpend.ToString());
                return true;
            }
        }
        return false;
    }

    public bool IsOwned(string offer_key)
    {
        OfferSupply def = null;
        // Here the offer key is lowercased before both lookups.
        supplyDefinitions.TryGetValue(offer_key.ToLower(), out def);
        if ( def == null || def.isAlwaysAvailable)
        {
            return false;
        }

        return unlockedSupplyCollectables.Contains(offer_key.ToLower()) ;
    }

    public bool UnlockOffer(string offer_key)
    {
        // Returns false for offers already owned; otherwise it returns the result of a purchase.
        if (IsOwned(offer_key))
            return false;

    return PurchaseSupplyOffer(offer_key);
    }

    public OfferSupply GetDefinition(string key)
    {
        OfferSupply def = null;
        supplyDefinitions.TryGetValue(key, out def);

        // Returns null while the offer's unlock upgrade is locked, except on the pod tutorial
        // level in tutorial mode.
        if (def != null && !string.IsNullOrEmpty(def.unlockUpgradeKey))
        {
            if(!PlayerProfile.Profile.IsUpgradeUnlocked(def.unlockUpgradeKey, (int)PlayerProfile.UPGRADE_SORTIE.TWO_UNITS)){
                //Special case.  for pod wave it doesn't count
                if(GameState.Instance == null || !GameState.Instance.LevelIsPodTutorial || GameType.Instance.Mode != GameType.MODE.TUTORIAL){
                    return null;
                }
            }
        }

        return def;
    }
}
