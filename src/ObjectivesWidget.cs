/*
 * HUD panel that shows a tutorial step's objective text, has an info button that opens the step's
 * title and details, and can draw a line pointing at a world object. Create parents it under the
 * HUD's attach point and stores the step, the target and the target's camera, all of which Start
 * reads. Without a target, the line renderer is removed. While the line exists, Update moves its
 * third vertex onto the target's on-screen position each frame.
 */
using UnityEngine;

public class ObjectivesWidget: MonoBehaviour {
	public UILabel textLabel;
	public UISlicedSprite background;
	public UIButtonDelegate infoButton;
	
	protected LineRenderer lineRenderer;
	protected Transform lookAt;
	protected Camera lookAtCamera;			// which camera has a viewport to the lookAt object
	protected Camera hudCamera;
	
	protected TutorialStep tutorialStep;
    
    // Use this for initialization
    void Start () {
		lineRenderer = GetComponent<LineRenderer>();
		
		if (lookAt == null) {
			GameObject.Destroy(lineRenderer);
			lineRenderer = null;
		} else {
			hudCamera = GameObject.Find("HudCamera").GetComponent<Camera>();
			// Called once here so the line already points at the target before the first regular
			// Update.
			Update ();
		}
		
		updateText(tutorialStep.objectiveText);
		infoButton.OnClickEvent += delegate {
			HudInterface.Instance.showInfoDialog(tutorialStep.title, tutorialStep.objectiveInfo);
		};
    }
	
	void Update() {
		if (lineRenderer != null && lookAt != null && lookAtCamera != null && hudCamera != null && transform.parent != null) {
			// The target is projected to viewport coordinates through its own camera, mapped back
			// to world space through the HUD camera, then expressed in the parent's local space.
			Vector3 instanceViewport = lookAtCamera.WorldToViewportPoint (lookAt.position);
			Vector3 instanceInHudWorld = hudCamera.ViewportToWorldPoint (instanceViewport);
			
			Vector3 lineLayoutPt = transform.parent.worldToLocalMatrix.MultiplyPoint(instanceInHudWorld);
			// Make sure the z position is flattened out
			lineLayoutPt.z = 0.0f; 
		
			lineRenderer.SetPosition(2, lineLayoutPt);
		}
	}
	
	public void updateText(string newText) {
		textLabel.text = newText;
	}
	
	public void updateColor(Color color) {
		textLabel.color = color;
		// Changing the color also removes the pointer line permanently.
		if (lineRenderer != null) {
			GameObject.Destroy(lineRenderer);
			lineRenderer = null;
		}
	}
	
	static public GameObject Create(TutorialStep step, GameObject template, Transform lookAt = null, Camera lookAtCamera = null) {
		GameObject go = Instantiate(template) as GameObject;
		go.transform.parent = HudInterface.Instance.attachScalpsWidget;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		
		go.GetComponent<ObjectivesWidget>().tutorialStep = step;
		
		go.GetComponent<ObjectivesWidget>().lookAt = lookAt;
		go.GetComponent<ObjectivesWidget>().lookAtCamera = lookAtCamera;

		return go;
	}
}
