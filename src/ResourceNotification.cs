using UnityEngine;

[ExecuteInEditMode]
public class ResourceNotification : MonoBehaviour
{
	// The name of the thing!
	public UILabel label;
	
	// Point to a camera, any camera!
	Camera theCamera;
	
	
	void Awake ()
	{
		theCamera = GameObject.Find ("GameCamera").camera;
	}
	
	// Always face the screen so the name is readable :)
	void LateUpdate ()
	{
		if (theCamera != null) {
			transform.rotation = theCamera.transform.rotation;
		}
	}
	
	
	void Start ()
	{
	}
	
	
	// Create a new notification with a label at the given position
	public static GameObject Create (GameObject template, string labelText, Vector3 position)
	{
		GameObject go = Instantiate (template) as GameObject;
		
		if (go != null) {
			go.transform.localPosition = position;
			go.transform.localRotation = Quaternion.identity;
			
			ResourceNotification guiComponent = go.GetComponent<ResourceNotification> () as ResourceNotification;
			if (guiComponent != null) {
				guiComponent.label.text = labelText;
			}
		}
		
		return go;
	}
}
