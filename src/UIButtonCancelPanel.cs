/*
 * On click, cancels the current panel through the scene's MapMenuPanel.
 */
using UnityEngine;

public class UIButtonCancelPanel : MonoBehaviour
{
    void OnClick()
    {
        MapMenuPanel map = FindObjectOfType(typeof(MapMenuPanel)) as MapMenuPanel;
        map.cancelPanel();
    }
}
