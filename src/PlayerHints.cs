/*
 * Keeps a per-player count of how often each hint has been unlocked, saved to tr3_hints.xml, and
 * shows hints through MainMenuHintWidget. The lazily built singleton loads definitions from the
 * HintList resource under lower-cased keys, then reads saved counts or writes a fresh profile. A
 * hint stays locked until its count reaches the definition's maxCount, and each unlock saves to
 * disk immediately. Only one hint is shown at a time, tracked through lastHint and lastHintKey.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PlayerHints {

    protected PlayerHints() {
        unlockedHints = new Dictionary<string, int>();
        hintDefinitions = new Dictionary<string, HintDefinition>();

        HintList hintCatalogue = Resources.Load("HintList") as HintList;
        foreach (var hint in hintCatalogue.hints) {
            // Two catalogue keys that differ only in case make Dictionary.Add throw.
            hintDefinitions.Add(hint.key.ToLower(), hint);
        }

        nvstore = new NVStore(fileName);
        // If the profile cannot be read, counts start fresh and are written out at once.
        if (!ReadProfile()) {
            InitializeNew();
            Flush();
        }
    }

    public static PlayerHints Instance {
        get { 
            if (instance == null) {
                instance = new PlayerHints();
            }
            return instance;
        }
    }

    protected void InitializeNew()
    {
        unlockedHints.Clear();
        // Flush writes this placeholder like any other entry, so a new file always holds one value
        // under "unlocked".
        unlockedHints.Add("dummy", 0);
        hintsDirty = true;
    }


    #region saveLoadISystemPersistable 

    /// <summary>
    /// Returns false without loading anything if the file read fails; otherwise every value under
    /// "unlocked" becomes a count.
    /// </summary>
    protected bool ReadProfile()
    {
        bool success = nvstore.Read();
        if (!success)
            return success;

        hintsDirty = false;
        NVStore.NGroup unlockedGroup = nvstore.Root.GetGroup("unlocked");
        HashSet<string> keyset = unlockedGroup.GetValueKeySet();

        foreach (string key in keyset)
        {
            int count = unlockedGroup.GetValueInt(key, 0);
            unlockedHints.Add(key, count);
        }

        return success;
    }

    /// <summary>
    /// Does nothing while no count has changed; otherwise it rewrites every count under "unlocked"
    /// and returns the result of the commit.
    /// </summary>
    public bool Flush()
    {
        if (hintsDirty == false)
            return true;

        NVStore.NGroup unlockedGroup = nvstore.Root.AddGroup("unlocked");
        foreach (var item in unlockedHints)
        {
            unlockedGroup.AddValue(item.Key, item.Value);
        }
      
        hintsDirty = false;
        return nvstore.Commit();
    }
    #endregion


    /// <summary>
    /// The unlock is counted even when display fails, for example when the look-at object is
    /// missing, so each attempt uses up one of the definition's maxCount showings.
    /// </summary>
    public bool showHintAndUnlock(string key) {
        if (lastHint != null) {
            return false; //don't show too many hints at once
        }
        if (unlockHintInternal(key)) {

            HintDefinition hintDef = getDefinition(key);
            if (hintDef != null) {
                lastHint = displayHint(hintDef);
                lastHintKey = key;
                return (lastHint != null);
            }
        }
        return false;
    }

    public bool showHintAndUnlock(string key, string altLookAt) {
        if (lastHint != null) {
            return false; //don't show too many hints at once
        }
        if (unlockHintInternal(key)) {

            HintDefinition hintDef = getDefinition(key);
            if (hintDef != null) {

                // The name is set on a new HintDefinition built from the catalogue entry, so the
                // stored definition's field is left unchanged.
                HintDefinition alteredDef = new HintDefinition(hintDef);
                alteredDef.hintLookAtGameObjectName = altLookAt;

                lastHint = displayHint(alteredDef);
                lastHintKey = key;
                return (lastHint != null);
            }
        }
        return false;
    }

    /// <summary>
    /// Shows the hint without raising its count, so it can reappear until something else unlocks it
    /// up to maxCount.
    /// </summary>
    public bool showHintIfLocked(string key) {
        if (lastHint != null) {
            return false; //don't show too many hints at a time.
        }
        if (isHintLocked(key)) {
            HintDefinition hintDef = getDefinition(key);
            if (hintDef != null) {
                lastHint = displayHint(hintDef);
                lastHintKey = key;
                return (lastHint != null);
            }
        }
        return false;
    }

    //unlock the hint w/o displaying a tip.
    protected bool unlockHintInternal(string key) {
        int count = 0;
        unlockedHints.TryGetValue(key, out count);

        HintDefinition hintDef = getDefinition(key);

        if (hintDef != null && count < hintDef.maxCount) {
            count++;
            if (unlockedHints.ContainsKey(key)) {
                unlockedHints.Remove(key);
            }
            unlockedHints.Add(key, count);
            hintsDirty = true;
            Flush();
            return true;
        }

        return false;

    }

    //unlock the hint w/o displaying a tip.
    public bool unlockHint(string key) {
        int count = 0;
        unlockedHints.TryGetValue(key, out count);

        HintDefinition hintDef = getDefinition(key);

        if (hintDef != null && count < hintDef.maxCount) {
            count++;
            if (unlockedHints.ContainsKey(key)) {
                unlockedHints.Remove(key);
            }
            unlockedHints.Add(key, count);
            hintsDirty = true;
            Flush();

            if (count >= hintDef.maxCount && lastHint != null && string.IsNullOrEmpty(lastHintKey) == false && key.CompareTo(lastHintKey) == 0) {
                //undisable me.
                lastHint.GetComponent<MainMenuHintWidget>().updateColor(Color.blue);
                lastHint.GetComponent<MainMenuHintWidget>().updateKill(4f);
            }
            return true;
        }

        return false;
    }

    public void reportButDontUnlockHint(string key) {
        //check on state of existing hint (if player powers-up multiple times in a row)
        if (lastHint != null
        && string.IsNullOrEmpty(lastHintKey) == false && key.CompareTo(lastHintKey) == 0) {
            //undisable me.
            lastHint.GetComponent<MainMenuHintWidget>().updateColor(Color.blue);
            // The count is not touched; the hint keyed playbutton (compared in lower case) gets a
            // kill of 1, and every other hint gets 4.
            lastHint.GetComponent<MainMenuHintWidget>().updateKill((lastHintKey.ToLower().CompareTo("playbutton") == 0) ? 1 : 4);
        }
    }

    /// <summary>
    /// An unknown key has no definition and reports unlocked.
    /// </summary>
    public bool isHintLocked(string key) {
        int count = 0;
        unlockedHints.TryGetValue(key, out count);

        HintDefinition hintDef = getDefinition(key);

        if (hintDef != null && count < hintDef.maxCount) {
            return true;
        }
        return false;
    }

    public HintDefinition getDefinition(string key) {
        HintDefinition hintDef = null;
        // Lookups ignore case, while counts in unlockedHints use the key exactly as passed, so
        // "PlayButton" and "playbutton" share one definition but keep separate counts.
        hintDefinitions.TryGetValue(key.ToLower(), out hintDef);
        return hintDef;
    }

    /// <summary>
    /// Returns null when there is no HUD, or when the named look-at object is missing or has a
    /// disabled UIWidget; a definition with no look-at name gets a widget with no target.
    /// </summary>
    protected GameObject displayHint(HintDefinition hintDefinition) {
        if (hintDefinition == null || MainMenuHud.Instance == null)
            return null;
        GameObject hint = null;
        GameObject lookatTransform = null;
        if (string.IsNullOrEmpty(hintDefinition.hintLookAtGameObjectName) == false) {
            lookatTransform = GameObject.Find(hintDefinition.hintLookAtGameObjectName);
            if (lookatTransform == null || (lookatTransform.GetComponent<UIWidget>() != null && lookatTransform.GetComponent<UIWidget>().enabled == false)) {
                return null;
            }
        }
        hint = MainMenuHintWidget.Create(hintDefinition.hintText, hintDefinition.hintInfoTitle, hintDefinition.hintInfoDesc, hintDefinition.killTimer,
            (lookatTransform != null) ? lookatTransform.transform : null);

        return hint;
    }

    private static string fileName = "tr3_hints.xml";

    private NVStore nvstore = null;
    private bool hintsDirty = false;
    /// <summary>
    /// Maps each key, exactly as passed, to the number of times it has been unlocked.
    /// </summary>
    private Dictionary<string, int> unlockedHints;

    
    private Dictionary<string, HintDefinition> hintDefinitions;
    private static PlayerHints instance = null;

    /// <summary>
    /// A non-null widget blocks further hints; Unity's == null is also true for a destroyed object,
    /// so new hints can show once the widget is gone.
    /// </summary>
    private GameObject lastHint = null;
    private string lastHintKey = null;
}
