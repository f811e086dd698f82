/*
 * Shows a summary panel for a level that has a saved game, with exit, resume and restart buttons.
 * Create clones a template, parents it and hands it the level description, and Start reads that
 * description and the level's saved store to fill the title, description, duration, mode and
 * difficulty labels. OnEnable wires the buttons. Exit asks the map screen's MapMenuPanel to
 * transition out. Restart clears the save, asks the map to show the selection panel and destroys
 * this panel. Resume shows the connecting label and runs loadLevel, which waits on the orbiter's
 * fade before loading the level scene.
 */
using System;
using System.Collections;
using UnityEngine;

public class ResumePanel : MonoBehaviour
{
    public UILabel durationLabel;
    public UILabel modeLabel;
    public UILabel difficultyLabel;
    public UILabel titleLabel;
    public UILabel descLabel;
    public UILabel connectingLabel;

    public UISprite previewImageSprite;
    
    public UIButtonDelegate exitButton;
    public UIButtonDelegate resumeButton;
    public UIButtonDelegate restartButton;
    
    [NonSerialized]
    public LevelDescription selectedLevelDescription;

    void Start()
    {
        // With no preview image named, the template's own sprite stays.
        if(!string.IsNullOrEmpty(selectedLevelDescription.previewSpriteImage))
        {
            // NOTE: This is here to workaround a bug where the scale gets reset because we changed the sprite.
            Vector3 tmpScale = previewImageSprite.transform.localScale;
            previewImageSprite.spriteName = selectedLevelDescription.previewSpriteImage;
            previewImageSprite.transform.localScale = tmpScale;
        }

        titleLabel.text = selectedLevelDescription.levelTitle;
        descLabel.text = selectedLevelDescription.levelDesc;

        // load the store up so we can populate the labels
        NVStore store = GameState.getSavedGameStore( GameType.GetSavedGameName(selectedLevelDescription.key) );
        // If no store is returned or Read fails, the duration, mode and difficulty labels keep
        // their template text.
        if (store != null)
        {
            if (store.Read())
            {
                NVStore.NGroup gameTypeSection = store.Root.GetGroup("GameType");
                if (gameTypeSection != null)
                {
    		        // Defaults used when a saved value is missing or unrecognised.
    		        GameType.DURATION duration = GameType.DURATION.CAMPAIGN;
    		        GameType.MODE mode = GameType.MODE.COLLECT_RESOURCES;
                    GameType.DIFFICULTY difficulty;
                    
    		        string gameType_DURATION = gameTypeSection.GetValue("duration");
    		        // Comparisons are exact and case-sensitive, so a value like "campaign" falls
    		        // back to the default.
    		        if(!string.IsNullOrEmpty(gameType_DURATION) && gameType_DURATION.CompareTo("CAMPAIGN") == 0)
    		        {
						duration = GameType.DURATION.CAMPAIGN;		
    		        }
    		        else if(!string.IsNullOrEmpty(gameType_DURATION) && gameType_DURATION.CompareTo("HORDE") == 0)
    		        {
						duration = GameType.DURATION.HORDE;		
    		        }

    		        string gameType_MODE = gameTypeSection.GetValue("mode");
		            if(!string.IsNullOrEmpty(gameType_MODE) && gameType_MODE.CompareTo("COLLECT_ITEM") == 0)
		            {
			            mode = GameType.MODE.COLLECT_ITEM;
		            }
    		        else if(!string.IsNullOrEmpty(gameType_MODE) && gameType_MODE.CompareTo("COLLECT_RESOURCES") == 0)
    		        {
    			        mode = GameType.MODE.COLLECT_RESOURCES;
    		        }
    		        else if(!string.IsNullOrEmpty(gameType_MODE) && gameType_MODE.CompareTo("DEFEND_ITEM") == 0)
    		        {
    			        mode = GameType.MODE.DEFEND_ITEM;
    		        }
    		        else if(!string.IsNullOrEmpty(gameType_MODE) && gameType_MODE.CompareTo("DEFEND_PEOPLE") == 0)
    		        {
    			        mode = GameType.MODE.DEFEND_PEOPLE;
    		        }
    		        else if(!string.IsNullOrEmpty(gameType_MODE) && gameType_MODE.CompareTo("TUTORIAL") == 0)
    		        {
    			        mode = GameType.MODE.TUTORIAL;
    		        }
                
                    // Only the first definition matching both the saved duration and mode sets the
                    // two labels; if none matches, they stay unchanged.
                    GameTypeDefinitionList gameTypeDefinitions = selectedLevelDescription.gameTypes;
            	    foreach (GameTypeDefinition gameTypeDef in gameTypeDefinitions.gameTypeDefinitions) 
            	    {
            	        if(gameTypeDef.duration == duration && gameTypeDef.mode == mode)
            	        {
            	            durationLabel.text = gameTypeDef.durationTitle;
            	            modeLabel.text = gameTypeDef.modeTitle;
            	            break;
            	        }
            	    }
            	    
            	    string gameType_DIFFICULTY = gameTypeSection.GetValue("difficulty");
                    difficulty = GameType.DifficultyValue(gameType_DIFFICULTY); //we may have more logic for difficulty with the engine
            	    difficultyLabel.text = GameType.DifficultyString(difficulty);
                }
            }
        }
    }

    void OnEnable()
    {
        exitButton.OnClickEvent += delegate {
	        // The map screen is looked up by object name at click time; nothing happens if the
	        // object or its MapMenuPanel is absent.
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

        // The save is cleared before the map is asked to show the selection panel.
        restartButton.OnClickEvent += delegate {
	        // clear out any saved game for this level
            GameType.ClearSavedGame(selectedLevelDescription.key);
            
            // brings us back to the main menu and re-shows the select panel
	        GameObject mapRootObject = GameObject.Find("Screen_Map");
	        // The panel destroys itself even when the map screen is not found.
	        if(mapRootObject != null)
	        {
		        MapMenuPanel mapPanel = mapRootObject.GetComponent<MapMenuPanel>();
		        if(mapPanel != null)
		        {
		            mapPanel.ShowSelectionPanel(selectedLevelDescription);
		        }
	        }
	        
		    // destroy oursleves
		    GameObject.Destroy(gameObject);
        };
	    
        resumeButton.OnClickEvent += delegate {
            connectingLabel.enabled = true;
            // Started by name, so the coroutine method must keep the name loadLevel.
            StartCoroutine("loadLevel");
        };
    }

    void OnDisable()
    {
    }
    
    IEnumerator loadLevel()
    {
        Orbiter orbiter = FindObjectOfType(typeof(Orbiter)) as Orbiter;
        // The scene load is delayed by the number of seconds that fadeOut returns.
        yield return new WaitForSeconds( orbiter.fadeOut() );

        Application.LoadLevel(selectedLevelDescription.levelSceneFile);
    }
    
    public static GameObject Create(LevelDescription level, GameObject templateObject, Transform attachTo) 
    {
        GameObject obj = Instantiate(templateObject) as GameObject;
        // Setting the parent keeps the world pose, so the local values are reset afterwards to
        // place the clone at the parent's origin with unit scale.
        obj.transform.parent = attachTo;
        obj.transform.localScale = Vector3.one;
        obj.transform.localRotation = Quaternion.identity;
        obj.transform.localPosition = Vector3.zero;

        // Instantiate has already run Awake and OnEnable, but Start, which reads the level, runs
        // later, so the level is set in time.
        obj.GetComponent<ResumePanel>().selectedLevelDescription  = level;
        
        return obj;
    }
}
