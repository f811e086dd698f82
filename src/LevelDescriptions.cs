/*
 * Defines serialized campaign and level records kept in ScriptableObject lists; LevelDescriptions
 * loads one level list from Resources into a lookup keyed by lower-cased level key.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

[Serializable]
public class CampaignDescription
{
    public string key;
    public string name;
    public string saveFileName;
    public string levelDescriptionList;
    public string firstLevelKey;
}

public class CampaignDescriptionList : ScriptableObject
{
    public List<CampaignDescription> campaignDescriptions;
}

[Serializable]
public class LevelDescription
{
    public string key;
    public string levelTitle;
    public string levelDesc;
    public string levelSceneFile;

    public string levelUnlockKey;
    public string[] nextLevelKeys;
    public string nextLevelUnlockKey;
    public string goldOnlyUnlockKey;
    public string previewSpriteImage;

    public bool isAutoUnlocked;

    public GameTypeDefinitionList gameTypes;
}

public class LevelDescriptionList : ScriptableObject
{
    public List<LevelDescription> levelDescriptions;
}

public class LevelDescriptions
{
    private Dictionary<string, LevelDescription> levels;

    public LevelDescriptions(string campaignLevelFile)
    {
        this.levels = new Dictionary<string, LevelDescription>();

        // A missing resource is logged and leaves the lookup empty, so every Get returns null.
        LevelDescriptionList list = Resources.Load(campaignLevelFile) as LevelDescriptionList;
        if (list == null) {
            Debug.LogError("Level description list not found: " + campaignLevelFile);
            return;
        }
        foreach (var level in list.levelDescriptions) {
            // Keys are lower-cased on load, so two levels whose keys differ only by case make Add
            // throw.
            this.levels.Add(level.key.ToLower(), level);
        }
    }

    /// <summary>
    /// The argument is not lower-cased here: a level keyed Level1 is found with level1 but not with
    /// Level1. Unknown keys return null.
    /// </summary>
    public LevelDescription Get(string key)
    {
        LevelDescription retval = null;
        this.levels.TryGetValue(key, out retval);
        return retval;
    }

    /// <summary>
    /// Builds a new set on each read, so changes made to it do not affect the lookup.
    /// </summary>
    public HashSet<string> keys
    {
        get
        {
            HashSet<string> all = new HashSet<string>();
            foreach (var kvp in this.levels) {
                all.Add(kvp.Key);
            }
            return all;
        }
    }
}
