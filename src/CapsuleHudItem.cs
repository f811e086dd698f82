/*
 * A world-space info panel attached to a capsule. Each LateUpdate draws a three-point leader line
 * from the panel's origin through lineMidpoint to the panel. It also copies the BridgeCamera's
 * rotation and scales with distance to that camera. Create replaces any existing panel, parents
 * the new one at the target's origin and fills its labels. DockCapsule forwards to the linked
 * floating capsule, if any, then removes the panel.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CapsuleHudItem : MonoBehaviour
{
	public UILabel labelName;
	public UILabel labelCargo;
	public UILabel labelDestination;
	
	public LineRenderer lineRenderer;
	public Transform panelTransform;
	private Transform cameraPosition;
	public Transform lineMidpoint;
	
	public FloatingCapsule floatingCapsule;

	// Use this for initialization
	void Start ()
	{
		cameraPosition = GameObject.Find("BridgeCamera").transform;
		
		LateUpdate();
	}
	
	// Update is called once per frame
	void LateUpdate ()
	{
		lineRenderer.SetPosition(0, transform.position);
		lineRenderer.SetPosition(1, lineMidpoint.position);
		lineRenderer.SetPosition(2, panelTransform.position);

		Vector3 diff = (cameraPosition.position - transform.position);

		float diffMag = diff.magnitude;
		// Scale is a tenth of the camera distance, e.g. 30 units away gives scale 3, so the
		// panel's on-screen size stays roughly constant.
		diffMag *= 0.1f;

		transform.localScale = new Vector3(diffMag, diffMag, diffMag);
		transform.rotation = cameraPosition.rotation;
	}
	
	public void SetIdentString(string name, string cargo, string destination)
	{
		labelName.text = name;
		labelCargo.text = string.Format("Cargo: {0}", cargo);
		labelDestination.text = string.Format("Destination: {0}", destination);
	}
	
	public static GameObject Create(string template, Transform whom, string capsuleName, string capsuleCargo, string capsuleDestination)
	{
		CapsuleHudItem existing = FindObjectOfType(typeof(CapsuleHudItem)) as CapsuleHudItem;

		// Make sure there's only 1 of these
		if (existing != null)
			Destroy(existing.gameObject);
			
		GameObject gameObject = Instantiate(Resources.Load(template)) as GameObject;		
		existing = gameObject.GetComponent<CapsuleHudItem>();
		
		if (gameObject != null)
		{
			gameObject.transform.parent = whom;
			gameObject.transform.localPosition = Vector3.zero;
		}
		
		if (existing != null)
		{
			existing.SetIdentString(capsuleName, capsuleCargo, capsuleDestination);
			// The link is cleared here; FloatingCapsule.OnClick sets it after Create returns,
			// while the other callers in these files leave it null.
			existing.floatingCapsule = null;
		}

		return gameObject;
	}

	public void DockCapsule()
	{
		if (floatingCapsule != null)
			floatingCapsule.DockCapsule();	
		
		// The panel removes itself after a dock click whether or not a capsule was linked.
		Destroy(gameObject);
	}
}
