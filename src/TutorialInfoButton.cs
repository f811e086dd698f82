/*
 * Tutorial info button. Create places the template under the HUD's UI anchor with an identity
 * local transform. Clicking shows an info dialog and destroys the button.
 */
using UnityEngine;

public class TutorialInfoButton : MonoBehaviour
{
	
	public UIButtonDelegate infoButton;
	
	private void Start()
	{
        // The click handler is attached in Start, so a button is clickable only after its first
        // frame.
        infoButton.OnClickEvent += () =>
        {
			HudInterface.Instance.showInfoDialog("Info Button", "Info buttons are useful to view additional information necessary to complete a task, etc.");
			Destroy(gameObject);
		};
    }
	
	public static GameObject Create(GameObject template)
	{
		GameObject newInfoButton = Object.Instantiate(template) as GameObject;
		newInfoButton.transform.parent = HudInterface.Instance.uiAnchor;
		newInfoButton.transform.localScale = Vector3.one;
		newInfoButton.transform.localPosition = Vector3.zero;
		newInfoButton.transform.localRotation = Quaternion.identity;
		return newInfoButton;
	}
}
