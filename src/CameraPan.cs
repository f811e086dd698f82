/*
 * Rotates this transform from touch drags and sets the first child's camera field of view from a
 * two-finger pinch. Both are measured against a baseline that is taken again whenever the touch
 * count changes. After each touch update, the rotation angle is capped by a limit that narrows as
 * the view widens. neutralize() starts an eased return to identity in LateUpdate, which then
 * disables the component; neutralizeImmediate() does the same in one step.
 */
using UnityEngine;

public class CameraPan : MonoBehaviour
{
	private bool neutralizeRunning = false;
	
	public float MinFOV = 20.0f;
	public float MaxFOV = 60.0f;
	public float MaxAxisAngle = 10.0f;

	public float MaxAxisAngleAtMaxFOV = 9.0f;
	public float MaxAxisAngleAtMinFOV = 18.5f;

	/// <summary>
	/// Touch count from the previous frame; any difference makes updateTouch take a new gesture
	/// baseline.
	/// </summary>
	private int touchesDown = 0;
	private Vector2 initialMidpoint;
	private Quaternion initialLookDirection;

	private float initialFOV;
	private float initialTouchSpread;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void LateUpdate ()
	{
		updateTouch();

		if (neutralizeRunning == true)
		{
			// Each frame covers 8 * deltaTime of the remaining arc, so the motion slows as it
			// nears identity; once within 0.2 degrees it snaps and switches the component off.
			transform.localRotation = Quaternion.Slerp(transform.localRotation, Quaternion.identity, 8.0f * Time.deltaTime);
			if (Quaternion.Angle(Quaternion.identity, transform.localRotation) < 0.2f)
			{
				transform.localRotation = Quaternion.identity;
				neutralizeRunning = false;
				enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Resetting to zero makes the first touch after enabling count as a change, so a fresh
	/// baseline is always taken.
	/// </summary>
	private void OnEnable()
	{
		touchesDown = 0;
	}
	
	private void updateTouch()
	{
		if (MainMenuHud.Instance.anchorDialog.childCount > 0)
			return;
			
		int touchCount = Input.touchCount;

		if (touchCount > 0)
		{
			// Compute current touch midpoint
			Vector2 currentTouchMidpoint = Vector2.zero;
			foreach (Touch t in Input.touches)
				currentTouchMidpoint += t.position;
			currentTouchMidpoint *= (1.0f / Input.touches.Length);

			// Adding or lifting a finger restarts the gesture from the current midpoint and
			// rotation, so the view does not jump to the new midpoint.
			if (touchCount != touchesDown)
			{
				initialMidpoint = currentTouchMidpoint;
				initialLookDirection = transform.localRotation;
				
				if (touchCount > 1)
				{
					initialTouchSpread = Vector2.Distance(Input.touches[0].position, Input.touches[1].position);
					initialFOV = transform.GetChild(0).GetComponent<Camera>().fov;
				}
			}

			Vector2 touchOffset = initialMidpoint - currentTouchMidpoint;
			
			// A drag across the full screen height turns 25 degrees; on a 1000-pixel-tall screen,
			// 200 pixels gives 5 degrees.
			touchOffset *= 25.0f / (float)Screen.height;
			
			Quaternion newLookRotation = Quaternion.Euler(new Vector3(-touchOffset.y, touchOffset.x, 0.0f));
			transform.localRotation = initialLookDirection * newLookRotation;
			
			if (touchCount > 1)
			{
				float touchSpread = Vector2.Distance(Input.touches[0].position, Input.touches[1].position);
				
				// Spreading the fingers to twice their starting gap halves the FOV, e.g. 60
				// becomes 30, before clamping to MinFOV..MaxFOV.
				float newFOV = (initialTouchSpread / touchSpread) * initialFOV;

				newFOV = Mathf.Clamp(newFOV, MinFOV, MaxFOV);
				
				transform.GetChild(0).GetComponent<Camera>().fov = newFOV;
			}

			applyLookContraints();
		}

		touchesDown = touchCount;
	}

	private void applyLookContraints()
	{
		Vector3 axis;
		float angle;

		// The limit runs from MaxAxisAngleAtMinFOV at MinFOV to MaxAxisAngleAtMaxFOV at MaxFOV;
		// with the defaults, FOV 40 gives t = 0.5 and 13.75 degrees.
		float maxAngle = Mathf.Lerp(MaxAxisAngleAtMinFOV, MaxAxisAngleAtMaxFOV, (transform.GetChild(0).GetComponent<Camera>().fov - MinFOV) / (MaxFOV - MinFOV));
	
		transform.localRotation.ToAngleAxis(out angle, out axis);
	
		if (angle > maxAngle)
		{
			angle = maxAngle;
			
			transform.localRotation = Quaternion.AngleAxis(angle, axis);
		}
	}
	
	public void neutralize()
	{
		neutralizeRunning = true;
	}

	public void neutralizeImmediate()
	{
		transform.localRotation = Quaternion.identity;
		neutralizeRunning = false;
		enabled = false;
	}
}
