using UnityEngine;

public class NameLabelPanel : MonoBehaviour
{
	// The name of the thing!
	public UILabel label;
	
	// Point to a camera, any camera!
	Camera theCamera;
	
	// Control the look of the panel
	public float minScreenHeight = 480;
	public float maxScreenHeight = 800;
	
	
	void Awake ()
	{
		theCamera = GameObject.Find ("GameCamera").camera;
	}
	
	// Always face the screen so the name is readable :)
	void LateUpdate ()
	{
		if (theCamera != null) {
			// Rotates back to identity in local space. This has the effect
			// of ignoring the attach point's rotation, which allows the
			// label to be facing the screen regardless of the attach point
			// the label is placed at.
			transform.rotation = Quaternion.identity;
			label.transform.rotation = theCamera.transform.rotation;
		}
	}
	
	
	void Start ()
	{
		float screenHeight = Screen.height;
		float dpi = Screen.dpi;
		
		if (dpi != 0) {
			screenHeight *= 163f/dpi;
		}
		
		float newScreenHeight = Mathf.Clamp (screenHeight, minScreenHeight, maxScreenHeight);
		label.transform.localScale *= newScreenHeight / Screen.height;
	}
	
	
	// Create a new name panel. You can specify the attach point
	// and a label. Positioning of the locator is all relative
	// to the attach point
	public static GameObject Create (Transform attachPoint, string labelText, Color nameColor)
	{
		GameObject go = Instantiate (Resources.Load ("NameLabelPanel")) as GameObject;
		
		if (go != null) {
			go.transform.parent = attachPoint;
			
			go.transform.localPosition = Vector3.zero;
			
			go.transform.localRotation = Quaternion.identity;
			
			// Override default shader color
			NameLabelPanel guiComponent = go.GetComponent<NameLabelPanel> () as NameLabelPanel;
			
			if (guiComponent != null) {
				guiComponent.label.text = labelText;
				guiComponent.label.color = nameColor;
			}
		}
		
		return go;
	}
}
