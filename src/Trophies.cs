/*
 * Records which trophies are unlocked, mapping each key to its unlock date string in datePatt
 * format. The constructor loads the trophy definitions from the TrophyList resource into a map
 * keyed by trophy key. UnlockTrophy stamps the current date, shows a toast and logs the unlock.
 * Read and Flush move the key-to-date pairs to and from a store group.
 */
using System.Collections.Generic;

public class Trophies
{
    private Dictionary<string, string> unlockedTrophies;
    private Dictionary<string, TrophyDefinition> trophyDefinitions;

    public Trophies()
    {
        unlockedTrophies = new Dictionary<string, string>();
        trophyDefinitions = new Dictionary<string, TrophyDefinition>();
        TrophyList d = UnityEngine.Resources.Load("TrophyList") as TrophyList;
        foreach (TrophyDefinition def in d.trophies)
        {
            trophyDefinitions.Add(def.key, def);
        }
    }
    /// <summary>
    /// Month and day without leading zeros and a two-digit year, always formatted with the
    /// invariant culture.
    /// </summary>
    public static string datePatt = "M/d/yy";

    public void InitializeNew()
    {
        unlockedTrophies.Clear();
        // Gives a new profile one placeholder entry, so it is never empty.
        unlockedTrophies.Add("dummy","dummyvalue");
    }

    public bool Read(NVStore.NGroup fromGroup)
    {
        // Adds to the existing entries without clearing them, and any value left empty is given
        // today's date.
        HashSet<string> keys = fromGroup.GetValueKeySet();
        foreach (string key in keys)
        {
            string value = fromGroup.GetValue(key);
            if (string.IsNullOrEmpty(value))
            {
                value = System.DateTime.Now.ToString(datePatt, System.Globalization.CultureInfo.InvariantCulture);
            }
            unlockedTrophies.Add(key, value);
        }
        return true;
    }

    public bool Flush(NVStore.NGroup toGroup)
    {
        // Each trophy key is written as a value named after it, holding its date, which is the
        // form Read expects.
        foreach (KeyValuePair<string, string> info in unlockedTrophies)
        {
            toGroup.AddValue(info.Key, info.Value);
        }
        return true;
    }


    public bool IsTrophyUnlocked(string key)
    {
        return unlockedTrophies.ContainsKey(key);
    }

    //DateTime in a format of M/d/yy 
    public string DateTrophyUnlocked(string key)
    {
        string date = null;
        unlockedTrophies.TryGetValue(key, out date);
        return date;
    }

    public bool UnlockTrophy(string key)
    {
        // Returns false if the trophy is already unlocked or has no definition; only a real unlock
        // is logged.
        if (!IsTrophyUnlocked(key))
        {
            TrophyDefinition def = null;
            if (trophyDefinitions.TryGetValue(key, out def))
            {
                // Stored under the definition's lowercased key.
                unlockedTrophies.Add(def.key.ToLower(), System.DateTime.Now.ToString(datePatt, System.Globalization.CultureInfo.InvariantCulture));
                PlayerProfile.showToastQueued(string.Format("UNLOCKED: {0}", def.toastText), def.title, def.description, OfferPriority.NONE, 4f);
            }
            else
            {
                return false;
            }
            PlugIns.Instance.LogBIEvent("TROPHY_UNLOCK", "KEY", key);
            return true;
        }
        else
        {
            return false;
        }
    }

    public void PostTrophyToSocialNetworks(string key)
    {
        TrophyDefinition def = null;
        if (trophyDefinitions.TryGetValue(key, out def))
        {
            // Only logs the event, and only for a trophy with a definition.
            PlugIns.Instance.LogBIEvent("TROPHY_POST_SOCIAL", "KEY", key);
        }
    }

    public TrophyDefinition GetDefinition(string key)
    {
        TrophyDefinition def = null;
        trophyDefinitions.TryGetValue(key, out def);

        return def;
    }

    public TrophyDefinition[] GetTrophies()
    {
        var list = new List<TrophyDefinition>();
        // Order follows the dictionary's enumeration, not the order of the asset list.
        foreach (KeyValuePair<string, TrophyDefinition> info in trophyDefinitions)
        {
            list.Add(info.Value);
        }
        return list.ToArray();
    }

    public string[] GetTrophyKeys()
    {
        var list = new List<string>();
        foreach (KeyValuePair<string, TrophyDefinition> info in trophyDefinitions)
        {
            list.Add(info.Value.key);
        }
        return list.ToArray();
    }
}
