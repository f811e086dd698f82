/*
 * Lets the player pick a duration, mode and difficulty for a level, and shows that level's record
 * and unlock state. Create instantiates the panel and sets the level. Awake removes the picker
 * widgets for players without the "level01" trophy. Start fills the duration and mode lists,
 * preselecting the stored default pair or else the first campaign definition not yet won, then
 * refreshes the labels and unlock buttons. OnDurationChange and OnModeChange call
 * SetDurationAndModeDescriptionLabels, which resolves the selected definition and rebuilds
 * description, stars, leaderboard button and difficulty list. UIButtonConfirm reads
 * gameTypeDefinition and gameDifficulty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SelectPanel : MonoBehaviour
{
    public UIPopupList durationList;
    public UIPopupList modeList;
    public UIPopupList difficultyList;
    public UILabel titleLabel;
    public UILabel descLabel;
    public UIStarsIndicator starsIndicator;
    public UILabel starsIndicatorlabel;
    public UIButtonDelegate durationInfo;
    public UIButtonDelegate modeInfo;
    
    public UILabel connectingLabel;

    public UISprite previewImageSprite;
    
    public UIButtonDelegate exitButton;
    public GameObject continueButton;
    public GameObject unlockButton;
	
	public GameObject leaderboardButton;
    
    [NonSerialized]
    public LevelDescription selectedLevelDescription;
    /// <summary>
    /// Definition matching the current list selections, or null when they match none; the info
    /// buttons then show nothing.
    /// </summary>
    [NonSerialized]
    public GameTypeDefinition gameTypeDefinition;
    /// <summary>
    /// Reset to EASY every time the labels are rebuilt and changed only by OnDifficultyChange.
    /// </summary>
    [NonSerialized]
    public GameType.DIFFICULTY gameDifficulty;
    
    /// <summary>
    /// With no level, both buttons are off. Otherwise exactly one of continue and unlock is
    /// enabled, depending on whether the level's unlock key is owned. This also runs on every
    /// upgrade unlock, so buying the level flips the buttons in place.
    /// </summary>
    void setUnlockButton()
    {
        if(selectedLevelDescription == null)
        {
            buttonEnableDisable(continueButton, false);
            buttonEnableDisable(unlockButton, false);
            return;
        }
        
        bool unlock = PlayerProfile.Profile.IsUpgradeUnlocked(selectedLevelDescription.levelUnlockKey);
        
        if(unlock)
        {
            buttonEnableDisable(continueButton, true);
            buttonEnableDisable(unlockButton, false);
        }
        else
        {
            buttonEnableDisable(continueButton, false);
            buttonEnableDisable(unlockButton, true);
        }
    }
    
    void buttonEnableDisable(GameObject button, bool shouldEnable)
    {
        // Null buttons are ignored, which covers the unlock button after Start has destroyed it
        // and nulled the field.
        if(button != null)
        {
            // Both image-button component types are optional, but the collider, child label and
            // child sprite are toggled unconditionally.
            if(button.GetComponent<UIImageButton>() != null)
                button.GetComponent<UIImageButton>().enabled = shouldEnable;

            if(button.GetComponent<UIImageButtonExt>() != null)
                button.GetComponent<UIImageButtonExt>().enabled = shouldEnable;

            // The collider decides whether the button receives clicks; the label and sprite only
            // hide or show the visuals.
            button.GetComponent<Collider>().enabled = shouldEnable;
            button.GetComponentInChildren<UILabel>().enabled = shouldEnable;
            button.GetComponentInChildren<UISprite>().enabled = shouldEnable;
        }
    }	
    void Awake()
    {
        // first check to see if we even have the stats to show him
        if(!PlayerProfile.Profile.IsTrophyUnlocked("level01"))
        {
            // Each field is nulled after Destroy, because Destroy only takes effect at the end of
            // the frame and later code checks these fields for null to detect the missing pickers.
            Destroy(durationList.gameObject);
            durationList = null;
            Destroy(modeList.gameObject);
            modeList = null;
            Destroy(difficultyList.gameObject);
            difficultyList = null;
            Destroy(durationInfo.gameObject);
            durationInfo = null;
            Destroy(modeInfo.gameObject);
            modeInfo = null;
        }
    }
    
    void Start()
    {
        if (selectedLevelDescription != null) {
            // is this something else we need to unlock?
            if(!string.IsNullOrEmpty(selectedLevelDescription.levelUnlockKey) && !PlayerProfile.Profile.IsUpgradeUnlocked(selectedLevelDescription.levelUnlockKey))
            {
                Offer offer = PlayerProfile.Profile.Upgrades.GetOffer(selectedLevelDescription.levelUnlockKey);
                // A locked level loses its unlock button when the player has gold status, when the
                // level unlocks itself, or when its offer needs a prerequisite the player does not
                // own yet.
                if(PlayerProfile.Profile.IS_GOLD() || selectedLevelDescription.isAutoUnlocked ||
                   (offer != null && !string.IsNullOrEmpty(offer.offerPrerequisite) && !PlayerProfile.Profile.IsUpgradeUnlocked(offer.offerPrerequisite)))
                {
                    Destroy(unlockButton.gameObject);
                    unlockButton = null;
                }
            }
            
            if(!string.IsNullOrEmpty(selectedLevelDescription.previewSpriteImage))
            {
                // NOTE: This is here to workaround a bug where the scale gets reset because we changed the sprite.
                Vector3 tmpScale = previewImageSprite.transform.localScale;
                previewImageSprite.spriteName = selectedLevelDescription.previewSpriteImage;
                previewImageSprite.transform.localScale = tmpScale;
            }
            
            // Set only when both a default mode and a default duration are stored; one without the
            // other counts as no default.
            bool didFindGroup = false;
            GameType.MODE defaultMode = GameType.MODE.COLLECT_RESOURCES;
            GameType.DURATION defaultDuration = GameType.DURATION.CAMPAIGN;
            if(PlayerProfile.ActiveCampaign.TryGetDefaultMode(selectedLevelDescription.key, out defaultMode) && 
                PlayerProfile.ActiveCampaign.TryGetDefaultDuration(selectedLevelDescription.key, out defaultDuration))
            {
                didFindGroup = true;
            }
            
            List<string> modes = new List<string>();
            List<string> durations = new List<string>();
            GameTypeDefinition gameTypeDef = null;
            // One pass picks the initial definition and collects distinct mode and duration titles
            // in first-seen order; once gameTypeDef is set, later entries only add titles.
            foreach (GameTypeDefinition gameTypeDef_ in selectedLevelDescription.gameTypes.gameTypeDefinitions) 
            {
                if(gameTypeDef == null)
                {
                    if(didFindGroup)
                    {
                        if(gameTypeDef_.duration == defaultDuration &&
                           gameTypeDef_.mode == defaultMode)
                        {
                            gameTypeDef = gameTypeDef_;
                        }
                    }
                    else
                    {
                        // With no stored default, the first CAMPAIGN definition whose record is
                        // missing or has zero wins is chosen; a record that is not a
                        // CampaignRecord counts as no wins.
                        Campaign.ModeRecord mode = PlayerProfile.ActiveCampaign.getRecord(selectedLevelDescription.key, gameTypeDef_.duration, gameTypeDef_.mode);
                        Campaign.CampaignRecord winLossRecord = mode as Campaign.CampaignRecord;
                        if(gameTypeDef_.duration == GameType.DURATION.CAMPAIGN)
                        {
                            if(winLossRecord == null || winLossRecord.gameWins == 0)
                            {
                                gameTypeDef = gameTypeDef_;
                            }
                        }
                    }
                }
                
                if(!modes.Contains(gameTypeDef_.modeTitle))
                    modes.Add(gameTypeDef_.modeTitle);
                if(!durations.Contains(gameTypeDef_.durationTitle))
                    durations.Add(gameTypeDef_.durationTitle);
            }
            
            if(gameTypeDef == null)
            {
                // Fallback when every campaign entry is won or the stored pair matches no
                // definition; this needs at least one definition.
                gameTypeDef = selectedLevelDescription.gameTypes.gameTypeDefinitions[0];
            }
            
            if(modeList != null)
            {
                // The lists hold titles, not enum values, so GrokCurrentListState maps selections
                // back to definitions by title.
                modeList.items = modes;
                modeList.selection = gameTypeDef.modeTitle;
            }
            
            if(durationList != null)
            {
                durationList.items = durations;
                durationList.selection = gameTypeDef.durationTitle;
            }
            
            gameTypeDefinition = gameTypeDef;
        }
        
        // Resolves the definition from the selections just set, replacing the gameTypeDefinition
        // assigned above when both lists exist.
        SetDurationAndModeDescriptionLabels();
        setUnlockButton();
    }

    void OnEnable()
    {
        //durationInfo
        if(durationInfo != null)
        {
            durationInfo.OnClickEvent += delegate {
                // The definition is read at click time, so the dialog reflects whatever the lists
                // select then.
                if(gameTypeDefinition != null)
                {
                    MainMenuHud.Instance.showInfoDialog(gameTypeDefinition.durationTitle, gameTypeDefinition.durationDesc);
                }
            };
        }
        //modeInfo
        if(modeInfo != null)
        {
            modeInfo.OnClickEvent += delegate {
                if(gameTypeDefinition != null)
                {
                    MainMenuHud.Instance.showInfoDialog(gameTypeDefinition.modeTitle, gameTypeDefinition.modeDesc);
                }
            };
        }
        
        exitButton.OnClickEvent += delegate {
            GameObject mapRootObject = GameObject.Find("Screen_Map");
            if(mapRootObject != null)
            {
                MapMenuPanel mapPanel = mapRootObject.GetComponent<MapMenuPanel>();
                if(mapPanel != null)
                {
                    mapPanel.transitionOut();
                }
            }
        };
        
        // Paired with the removal in OnDisable, so a disabled or destroyed panel gets no unlock
        // events.
        PlayerProfile.Profile.Upgrades.UpgradeUnlockedEvent += OnUpgradePurchased;
    }

    void OnDisable()
    {
        PlayerProfile.Profile.Upgrades.UpgradeUnlockedEvent -= OnUpgradePurchased;
    }

    /// <summary>
    /// The upgrade name and level are ignored; any unlock re-evaluates the buttons.
    /// </summary>
    void OnUpgradePurchased(string upgrade, int level)
    {
        setUnlockButton();
    }

    public void  OnDurationChange( string newValue )
    {
        SetDurationAndModeDescriptionLabels();
    }
    
    public void  OnModeChange( string newValue )
    {
        SetDurationAndModeDescriptionLabels();
    }
    
    /// <summary>
    /// Without both pickers, the first definition is used. Otherwise it returns the first
    /// definition whose mode and duration titles equal the selections, ignoring case. It returns
    /// null when none does, for example a mode that has no entry for the chosen duration.
    /// </summary>
    public GameTypeDefinition GrokCurrentListState()
    {
        if(modeList == null || durationList == null)
        {
            return selectedLevelDescription.gameTypes.gameTypeDefinitions[0];
        }
        
        if (selectedLevelDescription != null)
        {
            //find the matching gameTypeDef
            foreach(GameTypeDefinition gameTypeDef in selectedLevelDescription.gameTypes.gameTypeDefinitions)
            {
                if (gameTypeDef.modeTitle.ToLower().CompareTo(modeList.selection.ToLower()) == 0 &&
                gameTypeDef.durationTitle.ToLower().CompareTo(durationList.selection.ToLower()) == 0)
                {
                    return gameTypeDef;
                }
            }
        }
        
        return null;
    }
    
    public void SetDurationAndModeDescriptionLabels()
    {
        gameTypeDefinition = GrokCurrentListState();
        
        // do nothing if we can't find the current game type definition
        if (gameTypeDefinition == null)
        {	
            return;
        }
        
        // load the save data so we can see what difficulties to show the player
        Campaign.ModeRecord modeDef = PlayerProfile.ActiveCampaign.getRecord(selectedLevelDescription.key, gameTypeDefinition.duration, gameTypeDefinition.mode);
        Campaign.ModeRecord modeDefForCampaign = PlayerProfile.ActiveCampaign.getRecord(selectedLevelDescription.key, GameType.DURATION.CAMPAIGN, gameTypeDefinition.mode);
        //populate this stuff on everyone.
        titleLabel.text = selectedLevelDescription.levelTitle;
        
        // Only a CAMPAIGN selection whose record has at least one start replaces the level
        // description.
        if (modeDef != null && modeDef.gameStarts != 0 && gameTypeDefinition.duration == GameType.DURATION.CAMPAIGN)
        {
            int wins = (modeDef is Campaign.CampaignRecord) ? (modeDef as Campaign.CampaignRecord).gameWins : 0;
            int losses = modeDef.gameLosses;
            // Ties are starts that were neither won nor lost. For example, 7 starts, 3 wins and 2
            // losses show "Campaign Record: 3-2-2".
            int ties = modeDef.gameStarts - wins - losses;
            descLabel.text = string.Format("Campaign Record: {0}-{1}-{2}", wins, losses, ties);
        }
        else
        {
            descLabel.text = selectedLevelDescription.levelDesc;
        }

        // Only when PlugIns reports a leaderboard for this definition is the button enabled and
        // handed the definition.
        bool secondaryLeaderboardsSetup = PlugIns.Instance.canShowLeaderboard(gameTypeDefinition);
        buttonEnableDisable(leaderboardButton, secondaryLeaderboardsSetup);
        if(secondaryLeaderboardsSetup)
        {
            leaderboardButton.GetComponent<UIButtonShowLeaders>().gameTypeDefinition = gameTypeDefinition;
        }

        // Stars start hidden on every rebuild and are shown below only when the pickers exist and
        // the record has a positive best.
        starsIndicator.enabled = false;
        starsIndicatorlabel.enabled = false;
        gameDifficulty = GameType.DIFFICULTY.EASY;

        if(difficultyList != null)
        {
            int bestDiffIndex = 0;
            if (modeDef != null && modeDef.bestStarsTimesTwo > 0)
            {
                // Dividing by 10 maps the stored value onto the indicator; for example, 7 sets
                // Value to 0.7.
                starsIndicator.Value = modeDef.bestStarsTimesTwo/10.0f;
                starsIndicator.enabled = true;
                starsIndicatorlabel.text = GameType.DifficultyString(modeDef.bestStarsDifficulty);
                starsIndicatorlabel.enabled = true;
            }
            
            if (modeDefForCampaign != null)
            {
                // bestDiffIndex is the index of the highest difficulty offered. No campaign record
                // gives 0, which is EASY only. A best win at EASY allows up to TOUGH, a win at
                // TOUGH allows up to HARD, and any other value allows up to IMPOSSIBLE.
                switch (modeDefForCampaign.bestDifficultyWon)
                {
                case GameType.DIFFICULTY.EASY:
                    bestDiffIndex = 1;
                    break;
                case GameType.DIFFICULTY.TOUGH:
                    bestDiffIndex = 2;
                    break;
                default:
                    bestDiffIndex = 3;
                    break;
                }
            }
            
            GameType.DIFFICULTY[] diffs = { GameType.DIFFICULTY.EASY,
                GameType.DIFFICULTY.TOUGH,
                GameType.DIFFICULTY.HARD,
                GameType.DIFFICULTY.IMPOSSIBLE
            };

            List<string> difficultyTitles = new List<string>();
            // The offered count is the smallest of the definition's factor count, four, and
            // bestDiffIndex+1. For example, 3 factors and a best win at TOUGH give min(3, 4, 3) =
            // 3: EASY, TOUGH, HARD.
            int xwinDiff = Mathf.Min(gameTypeDefinition.baseDifficultyFactors.Length, diffs.Length);
            xwinDiff = Mathf.Min(xwinDiff, bestDiffIndex+1);
            for (int i = 0; i < xwinDiff; i++) {
                difficultyTitles.Add(GameType.DifficultyString(diffs[i]));
            }
            
            difficultyList.items = difficultyTitles;
            
            // Keeps the default pick inside the offered list; for example, index 3 with only 2
            // entries becomes 1.
            bestDiffIndex = Mathf.Clamp(bestDiffIndex, 0, xwinDiff-1);
            
            // With no record or a best of exactly 10, the highest offered difficulty is
            // preselected; otherwise the difficulty of the best-star run is.
            difficultyList.selection = (modeDef == null || modeDef.bestStarsTimesTwo == 10) ? GameType.DifficultyString(diffs [bestDiffIndex]) : GameType.DifficultyString(modeDef.bestStarsDifficulty);
        }
    }
    
    public void OnDifficultyChange( string newValue )
    {
        // Maps the selected title back to a difficulty.
        gameDifficulty = GameType.DifficultyValue(newValue);
    }
    
    public static GameObject Create(LevelDescription level, GameObject templateObject, Transform attachTo) 
    {       
        // Same setup as ResumePanel.Create: the local transform is reset after parenting, and the
        // level is assigned before Start reads it.
        GameObject obj = Instantiate(templateObject) as GameObject;
        obj.transform.parent = attachTo;
        obj.transform.localScale = Vector3.one;
        obj.transform.localRotation = Quaternion.identity;
        obj.transform.localPosition = Vector3.zero;
        
        obj.GetComponent<SelectPanel>().selectedLevelDescription  = level;
        
        return obj;
    }
}
