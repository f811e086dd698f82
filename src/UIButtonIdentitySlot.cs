/*
 * On click, offers the cell's identity to the scene's ConfirmPanel; if Place accepts it, the cell
 * is removed immediately, so the Reposition call in the same frame lays out the list without it.
 */
using UnityEngine;

public class UIButtonIdentitySlot : MonoBehaviour
{
    public IdentityCell cell;
    
    void OnClick()
    {
        PlayerHints.Instance.reportButDontUnlockHint("mappassengers");
        ConfirmPanel panel = FindObjectOfType(typeof(ConfirmPanel)) as ConfirmPanel;
        if(panel != null && panel.Place(cell.identity) == true)
        {
            DestroyImmediate(cell.gameObject);
            panel.identitiesRoot.Reposition();
        }
    }
}
