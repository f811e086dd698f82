/*
 * On click, reports the "mapengage" hint, then asks the confirm panel to launch the level.
 */
using UnityEngine;

public class UIButtonEngage : MonoBehaviour
{
    public ConfirmPanel confirmPanel;

    void OnClick()
    {
        PlayerHints.Instance.reportButDontUnlockHint("mapengage");
        confirmPanel.LaunchLevel();
    }
}
