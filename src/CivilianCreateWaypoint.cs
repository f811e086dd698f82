/*
 * Waits for the player to choose a destination for a civilian. Create instantiates the HUD
 * template, sets focus, then calls Bind, which subscribes to camera clicks on paths and build
 * sites and to the civilian's FocusLostEvent. Any of these ends the object. OnDestroy removes the
 * same subscriptions.
 */
using UnityEngine;

public class CivilianCreateWaypoint : MonoBehaviour
{
	[System.NonSerialized] public GameObject	focus = null;
	
	void Bind ()
	{
		// Assumes a CameraController exists in the scene; FindObjectOfType returns null otherwise.
		CameraController cameraController =
			FindObjectOfType (typeof(CameraController)) as CameraController;
		cameraController.PathClickedEvent +=
			new CameraController.PositionClickedDelegate (OnClick_Path);
		cameraController.BuildSiteClickedEvent +=
			new CameraController.ObjectClickedDelegate (OnClick_BuildSite);
		
		if (focus != null) {
			Character character = focus.GetComponent<Character>();
			if (character != null) {
				character.FocusLostEvent += new Character.CharacterDelegate(OnCancelFocus);
			}
		}
	}
	
	void OnDestroy ()
	{
		CameraController cameraController =
			FindObjectOfType (typeof(CameraController)) as CameraController;
		// Removing a newly built delegate works because delegate removal matches on target and
		// method.
		cameraController.PathClickedEvent -=
			new CameraController.PositionClickedDelegate (OnClick_Path);
		cameraController.BuildSiteClickedEvent -=
			new CameraController.ObjectClickedDelegate (OnClick_BuildSite);
		
		if (focus != null) {
			Character character = focus.GetComponent<Character>();
			if (character != null) {
				character.FocusLostEvent -= new Character.CharacterDelegate(OnCancelFocus);
			}
		}
	}
	
	public void OnClick_Path (Vector3 position)
	{
		if (focus != null) {
			AICivilian civilian = focus.GetComponent<AICivilian>();
			if (civilian != null) {
				civilian.GotoLocation(position);
				Instantiate(Resources.Load("NavigationArrow"), position, Quaternion.identity);
			}
		}
		
		// The waypoint picker is one-shot: it closes after any path click, even when the focus is
		// not a civilian.
		Destroy(gameObject);
	}
	
	public void OnClick_BuildSite (GameObject buildSite)
	{
		if (focus != null) {
			AICivilian civilian = focus.GetComponent<AICivilian>();
			if (civilian != null) {
				civilian.GotoLocation(buildSite.transform.position);
				Instantiate(Resources.Load("NavigationArrow"), buildSite.transform.position, Quaternion.identity);
			}
		}
		
		Destroy(gameObject);
	}

	public void OnCancelFocus()
	{
		Destroy(gameObject);
	}

	public static GameObject Create (GameObject focusCivilian)
	{
		GameObject go = Instantiate (HudInterface.Instance.civilianCreateWaypointAnchor) as GameObject;
		
		CivilianCreateWaypoint script = go.GetComponent<CivilianCreateWaypoint> ();
		if (script != null) {
			// Focus must be set before Bind, which reads it to find the Character to watch.
			script.focus = focusCivilian;
			script.Bind ();
		}
		
		go.transform.parent = HudInterface.Instance.radialMenuAnchor;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		
		return go;
	}
}
