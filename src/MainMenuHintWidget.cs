/*
 * Shows one hint at a time under the HUD's top-left anchor, with an info button that opens an info
 * dialog and an optional self-destruct timer. Create replaces any existing hint and fills the
 * protected fields before Start uses them. Given a world target, the LineRenderer's third point
 * follows that target each frame; otherwise, or after updateColor, the line component is removed.
 */
using UnityEngine;
using System.Collections;

public class MainMenuHintWidget : MonoBehaviour {
	
	public UILabel textLabel;
	public UISlicedSprite background;
	public UIButtonDelegate infoButton;
	
	protected LineRenderer lineRenderer;
	protected Transform lookAt;
	protected Camera lookAtCamera;
	protected Camera hudCamera;
	
	protected string hintText;
	protected string infoTitle;
	protected string infoDesc;
	
	protected float killTime;
	
	private void Start() {
		lineRenderer = GetComponent<LineRenderer>();
		if (lookAt == null) {
			// No line
			GameObject.Destroy(lineRenderer);
			lineRenderer = null;
		} else {
			// Do the line thing
			hudCamera = GameObject.Find("HudCamera").GetComponent<Camera>();
			// Called once here so the line endpoint is placed before the first frame renders.
			Update();
		}
		
		updateText(hintText);
		// Subscribe to info button
		infoButton.OnClickEvent += delegate() {
			MainMenuHud.Instance.showInfoDialog(infoTitle, infoDesc);
		};
		// Kill timer
		if (killTime > 0) {
			// A killTime of zero or less leaves the hint up until it is replaced or destroyed.
			StartCoroutine("killTimer");
		}
	}

	void Update () {
		if (lineRenderer != null && lookAt != null && lookAtCamera != null && hudCamera != null && transform.parent != null) {
			// Projects the target through lookAtCamera into viewport coordinates, then back out
			// through the HUD camera, then into the parent's local space; z is zeroed so the point
			// lies on the HUD plane.
			Vector3 ptInCameraViewport = lookAtCamera.WorldToViewportPoint(lookAt.position);
			Vector3 ptInHudCameraWorld = hudCamera.ViewportToWorldPoint(ptInCameraViewport);
			Vector3 ptInLocalSpace = transform.parent.worldToLocalMatrix.MultiplyPoint(ptInHudCameraWorld);
			ptInLocalSpace.z = 0;
			lineRenderer.SetPosition(2, ptInLocalSpace);
		}
	}

	IEnumerator killTimer () {
		yield return new WaitForSeconds(killTime);
		GameObject.Destroy(this.gameObject);
	}
	
	public void updateText (string newText) {
		textLabel.text = newText;
	}
	
	public void updateColor (Color color) {
		textLabel.color = color;
		if (lineRenderer != null) {
			GameObject.Destroy(lineRenderer);
			lineRenderer = null;
		}
	}
	
	public void updateKill (float _killTime) {
		killTime = _killTime;
		if (killTime > 0) {
			StartCoroutine("killTimer");
		}
	}
	
	public static GameObject Create (string hintText, string infoTitle, string infoDesc, float killTime = 0, Transform lookAt = null, Camera lookAtCamera = null) {
		GameObject newWidget = Instantiate(MainMenuHud.Instance.hintTemplate) as GameObject;
		// ONLY ONE HINT AT A TIME
		foreach(Transform child in MainMenuHud.Instance.anchorTopLeft) {
			GameObject.Destroy(child.gameObject);
		}
		newWidget.transform.parent = MainMenuHud.Instance.anchorTopLeft;
		newWidget.transform.localScale = Vector3.one;
		newWidget.transform.localPosition = Vector3.zero;
		newWidget.transform.localRotation = Quaternion.identity;
		newWidget.GetComponent<MainMenuHintWidget>().lookAt = lookAt;
		// BridgeCamera is the default camera for a target when none is passed.
		if (lookAt != null && lookAtCamera == null) {
			lookAtCamera = GameObject.Find("BridgeCamera").GetComponent<Camera>();
		}
		newWidget.GetComponent<MainMenuHintWidget>().lookAtCamera = lookAtCamera;
		newWidget.GetComponent<MainMenuHintWidget>().hintText = hintText;
		newWidget.GetComponent<MainMenuHintWidget>().infoTitle = infoTitle;
		newWidget.GetComponent<MainMenuHintWidget>().infoDesc = infoDesc;
		newWidget.GetComponent<MainMenuHintWidget>().killTime = killTime;
		return newWidget;
	}
}
