using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIButtonConfirm : MonoBehaviour
{
    public SelectPanel panel;
    public GameObject panelToCreate; // what shows if we hit confirm, starts the game by default

    void OnClick()
    {
        PlayerHints.Instance.reportButDontUnlockHint("mapcontinue");

        // if this is not a tutorial, the confirm panel sets everything up for us, otherwise just kick off the level
        if(panel.gameTypeDefinition.mode != GameType.MODE.TUTORIAL)
        {
            // schedule and clear out the engage button before we add the new one
            MapMenuPanel map = FindObjectOfType(typeof(MapMenuPanel)) as MapMenuPanel;
            GameObject newResume = map.panelIn(panelToCreate);
            newResume.GetComponent<ConfirmPanel>().levelDescription = panel.selectedLevelDescription;
            newResume.GetComponent<ConfirmPanel>().gameTypeDefinition = panel.gameTypeDefinition;
            newResume.GetComponent<ConfirmPanel>().gameDifficulty = panel.gameDifficulty;	   
        }
        else
        {
            // setup tutorial levels
            List<HumanIdentity> passengers = IdentityPool.Instance.getMostExperienced(10);
            GameType.SetupNewGame(panel.selectedLevelDescription.key, panel.gameTypeDefinition, panel.gameDifficulty, passengers);	
            StartCoroutine("loadLevel");
      
            // for BI Testing and analysis
            PlugIns.Instance.LogBIEvent(string.Format("{0}_LAUNCH", panel.selectedLevelDescription.levelSceneFile), 
			      "DURATION", panel.gameTypeDefinition.durationTitle,
			      "MODE", panel.gameTypeDefinition.modeTitle
			   );
            
            panel.connectingLabel.enabled = true;      
        }
        
        PlayerProfile.ActiveCampaign.SetDefaultDuration(panel.selectedLevelDescription.key, panel.gameTypeDefinition.duration);
        PlayerProfile.ActiveCampaign.SetDefaultMode(panel.selectedLevelDescription.key, panel.gameTypeDefinition.mode);
    }
    
    IEnumerator loadLevel()
    {
        Orbiter orbiter = FindObjectOfType(typeof(Orbiter)) as Orbiter;
        yield return new WaitForSeconds(orbiter.fadeOut());
        
        Application.LoadLevel(panel.selectedLevelDescription.levelSceneFile);      
    }
}
