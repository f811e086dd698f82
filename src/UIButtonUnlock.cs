/*
 * On click, opens an UnlockDialog from the template for the panel's selected level.
 */
using UnityEngine;

public class UIButtonUnlock : MonoBehaviour
{
    public SelectPanel panel;
    public GameObject unlockDialog;
    
    void OnClick()
    {
        UnlockDialog.Create(unlockDialog, panel.selectedLevelDescription);
    }
}
