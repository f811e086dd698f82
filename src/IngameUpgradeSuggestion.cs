/*
 * On start, creates an in-game upsell for the configured upgrade key and level when that upgrade
 * is locked and IS_GOLD is false, then destroys its game object either way.
 */
using UnityEngine;


public class IngameUpgradeSuggestion : MonoBehaviour
{    
    // Text messages defined in Inspector
    public string description;
    public string title = "Kick More Ass!";
    
    public string upgradeKey;
    public int upgradeLevel = 1;
    
    void Start()
    {
        if (!PlayerProfile.Profile.IsUpgradeUnlocked(upgradeKey, upgradeLevel) && !PlayerProfile.Profile.IS_GOLD()) {
            InGameUpsell.Create(upgradeKey, upgradeLevel, title, description);
        }
        Destroy(gameObject);
    }
}
