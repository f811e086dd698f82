/*
 * A dialog for buying a locked level with virtual currency. Create clears every child of the HUD's
 * dialog anchor, instantiates the template there and assigns the level. Start, and every currency
 * change, call refreshPurchaseState. It colours the cost and balance, enables the unlock button
 * only when the balance covers the offer cost, and removes the get-more button once it does.
 * Unlock purchases the level's unlock key and closes the dialog on success; cancel always closes
 * it.
 */
using UnityEngine;

public class UnlockDialog : MonoBehaviour
{
    public UIButtonDelegate getMoreButton;
    public UIButtonDelegate unlockButton;
    public UIImageButtonExt unlockImageButton;
    public UIButtonDelegate cancelButton;
    
    public UILabel balanceText;
    public UILabel costText;
    public UILabel levelTitle;
    
    /// <summary>
    /// Assigned by Create after OnEnable has run, so the button handlers read it at click time;
    /// null means nothing to unlock and a cost of 0.
    /// </summary>
    private LevelDescription levelToUnlockDesc;
    
    // Use this for initialization
    void Start()
    {
        refreshPurchaseState();
        
        if(levelToUnlockDesc != null && !string.IsNullOrEmpty(levelToUnlockDesc.levelTitle))
        {
            levelTitle.text = levelToUnlockDesc.levelTitle;
        }
    }

    void refreshPurchaseState()
    {
        int cost = getCost();
        
        // With no offer, the cost is 0, so any non-negative balance can afford it.
        bool canAfford = PlayerProfile.Profile.VirtualCurrencyBalance >= cost;
        // The bracketed hex codes are NGUI colour tags and [-] closes them; one colour marks an
        // affordable cost or a positive balance, the other the rest.
        costText.text = string.Format("Cost: {0}{1} C[-]", (canAfford ? "[FFB33F]" : "[C0C0C0]"), cost);
        balanceText.text = string.Format("Balance:\n{0}{1} C[-]",
                                         (PlayerProfile.Profile.VirtualCurrencyBalance > 0 ? "[FFB33F]" : "[C0C0C0]"), 
                                         PlayerProfile.Profile.VirtualCurrencyBalance);
        
        // Removed once the balance covers the cost; it is not recreated if the balance later
        // drops.
        if(canAfford && getMoreButton != null)
        {
            Destroy(getMoreButton.gameObject);
            getMoreButton = null;
        }
        
        unlockImageButton.EnabledState = canAfford;
    }
    
    void OnEnable()
    {
        PlayerProfile.Profile.VirtualCurrencyChanged += OnVirtualCurrencyBalanceChanged;
        // Without in-app purchases, the get-more button is destroyed immediately instead of being
        // wired.
        if(AppStoreInterface.Instance.InAppPurchasesEnabled)
        {
            getMoreButton.OnClickEvent += delegate {
                AppStoreInterface.Instance.Purchase("credits_100", "UnlockDialog"); // hard-coded for now because the 100 option explains it is the smallest. make sure price stays 0.9.
            };
        }
        else
        {
            Destroy(getMoreButton.gameObject);
        }
        
        unlockButton.OnClickEvent += delegate {
            // The dialog closes only when PurchaseUpgrade reports success; otherwise it stays
            // open.
            if(levelToUnlockDesc != null && !string.IsNullOrEmpty(levelToUnlockDesc.levelUnlockKey) 
                && PlayerProfile.Profile.PurchaseUpgrade(levelToUnlockDesc.levelUnlockKey))
            {
                // destroy ourselves and we'll return to whatever panel called us. better way to reshow the select panel?
                Destroy(gameObject);
            }
        };
        
        cancelButton.OnClickEvent += delegate {
            Destroy(gameObject);
        };
    }
    
    void OnDisable()
    {
        // Paired with the subscription in OnEnable, so a destroyed dialog stops receiving currency
        // changes.
        PlayerProfile.Profile.VirtualCurrencyChanged -= OnVirtualCurrencyBalanceChanged;
    }

    void OnVirtualCurrencyBalanceChanged(int newAmount)
    {
        // toggle the button
        refreshPurchaseState();
    }
    
    /// <summary>
    /// Returns the offer cost for the level's unlock key, or 0 when the level, its key or its offer
    /// is missing.
    /// </summary>
    private int getCost()
    {
        int cost = 0;
        
        if (levelToUnlockDesc != null && !string.IsNullOrEmpty(levelToUnlockDesc.levelUnlockKey))
        {
            Offer offer = PlayerProfile.Profile.Upgrades.GetOffer(levelToUnlockDesc.levelUnlockKey);
            if (offer != null)
            {
                cost = offer.cost;
            }
        }
        
        return cost;
    }
    
    public static GameObject Create(GameObject template, LevelDescription levelDesc)
    {
        // close any open dialogs first
        foreach(Transform child in MainMenuHud.Instance.anchorDialog)
        {
            // Destroy is deferred to the end of the frame, so the old dialogs and the new one
            // briefly coexist.
            Destroy(child.gameObject);
        }
        
        GameObject obj = Instantiate(template) as GameObject;
        obj.transform.parent = MainMenuHud.Instance.anchorDialog;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localRotation = Quaternion.identity;
        obj.transform.localScale = Vector3.one;
        // Set after Instantiate has run Awake and OnEnable but before Start, where the title and
        // purchase state are first drawn.
        obj.GetComponent<UnlockDialog>().levelToUnlockDesc = levelDesc;
        
        return obj;
    }
}
