using UnityEngine;

public class CameraController : IgnoreTimeScale, IPersistent 
{
	// Definition of "Mode" is different for this controller than it is for AdaptableMenu
	// Here is it used to limit what the camera or hudcamera raycasting allows the player to select
	public enum MODE {NORMAL, BLOCK_INPUT, BLOCK_SELECTION, BLOCK_BUILDSITES};
	public delegate void ObjectClickedDelegate(GameObject gameObject);
	public delegate void PositionClickedDelegate(Vector3 worldPosition);
	
	public event ObjectClickedDelegate WaypointClickedEvent;
	
    public event ObjectClickedDelegate ResourceClickedEvent;
	
	public event ObjectClickedDelegate BuildSiteClickedEvent;
	
	public event ObjectClickedDelegate CivilianClickedEvent;
	
	public event ObjectClickedDelegate RaiderClickedEvent;
	
	public event ObjectClickedDelegate GoalClickedEvent;
	
	public event ObjectClickedDelegate ExitClickedEvent;

	public event PositionClickedDelegate KillPlaneClickedEvent;
	
	public event PositionClickedDelegate PathClickedEvent;

	
	protected const float DOUBLE_TAP_TIME = 0.6f;

	protected float touchSpread0 = 0;
	protected float zoomLerp0 = 0;
	protected float angleLerp0 = 0;

	public Camera gameCamera;
	public CameraBounds cameraBounds;
	
	/*
	 * overall scale factor for the camera zoom
	 */
	public float zoomLerpActual = 0;

	/*
	 * FROM-CONFIG
	 * max distance from target = 400 and min distance from target = 100
	 */
	public float backTranslate_M = 300.0f;

	/*
	 * FROM-CONFIG
	 */
	public float backTranslate_B = -400.0f;

	/*
	 * FROM-CONFIG
	 * max pitch = 30 and min pitch = 60
	 */
	public float phi_M = -30.0f;

	/*
	 * FROM-CONFIG
	 */
	public float phi_B = 60.0f;

	/*
	 * FROM-CONFIG
	 * modify the ratio between swiping across the screen and moving forty
	 * units is pretty slow
	 */
	public float movementFudgeFactorX = 0.4f;

	/*
	 * FROM-CONFIG
	 * modify the ratio between swiping across the screen and moving forty
	 * units is pretty fast
	 */
	public float movementFudgeFactorY = 0.9f;

	/*
	 * overall scale zoom factor, lerp between NORMAL and ZOOMED_IN
	 */
	public float zoomLerp = 0;

	/*
	 * lerp between min and max pitch
	 */
	public float angleLerp = 0;

	public Transform theta;
	public Transform phi;
	public Transform backTranslate;

	protected int lastTouchCount = 0;

	/*
	 * theta rotation - rotation about the Y axis
	 */
	public float thetaRot = 0;

	/*
	 * FROM-CONFIG
	 */
	public float maxThetaRot = 0;

	/*
	 * FROM-CONFIG
	 */
	public float minThetaRot = 0;

	/*
	 * theta rotation at the touch start
	 */
	protected float thetaRot0 = 0;

	/*
	 * FROM-CONFIG
	 */
	public float fovBoundsFudge = 50.0f;
	protected float touchAngle0 = 0;
	protected bool deadzoneBroken = false;
	protected float deadzone = 0;

	/*
	 * FROM-CONFIG
	 */
	public float doubleTapZoomedIn = 0.8f;

	/*
	 * FROM-CONFIG
	 */
	public float doubleTapZoomedOut = 0;

	/*
	 * FROM-CONFIG
	 */
	public float DOUBLE_TAP_ZOOM_SPEED = 3.0f;

	protected Vector3 lastTargetPosition = Vector3.zero;

	protected Transform target = null;
	protected bool igorningSwipe = false;
	
	/*
	 * FROM-CONFIG
	 */
	public float doubleTapMaxMoveSpeed = 250;
	
	protected Vector3 screenPosition0 = Vector3.zero;
	protected Vector3 worldPosition0 = Vector3.zero;
	
	protected Vector3 transform0 = Vector3.zero;

	protected int doubleTapCount = 0;

	protected float doubleTapTime = 0;

	public Vector3 doubleTapMovement = Vector3.zero;

	public MODE mode = MODE.NORMAL;

	private static CameraController instance = null;

	public static CameraController Instance {
		get 
		{
			if (instance == null)
			{
				// Done this way, so that the overall codebase does not change!
				GameObject go = GameObject.Find("CameraLookAt");
				if (null != go)
				{
					instance = go.GetComponent<CameraController>();
				}
			}
			return instance;}
	}

	public Transform TargetLock {
		get {
			return this.target;
		}
		set {
			if (value != null)
			{
				BeginTargetLock(value);
			}
			else
			{
				EndTargetLock();
			}
		}
	}

	protected void BeginTargetLock(Transform newTarget)
	{
		if (this.target != null) EndTargetLock();
		
		lastTargetPosition = newTarget.position;
		this.target = newTarget;
	}
	
	protected void EndTargetLock()
	{
		this.target = null;
	}
	
	public bool Store(NVStore.NGroup toGroup)
	{
		toGroup.AddValue("zoomLerp", zoomLerp);
		toGroup.AddValue("angleLerp", angleLerp);
		toGroup.AddValue("thetaRot", thetaRot);

		// Camera Position
		NVStore.NGroup groupTransform = toGroup.AddGroup("transform");
		groupTransform.AddValue("x", this.transform.position.x);
		groupTransform.AddValue("y", this.transform.position.y);
		groupTransform.AddValue("z", this.transform.position.z);

		return true;
	}
	
	public bool Load(NVStore.NGroup fromGroup)
	{
		zoomLerp = fromGroup.GetValueFloat("zoomLerp", zoomLerp);
		angleLerp = fromGroup.GetValueFloat("angleLerp", angleLerp);
		thetaRot = fromGroup.GetValueFloat("thetaRot", thetaRot);

		// Camera Position
		NVStore.NGroup groupTransform = fromGroup.GetGroup("transform");
		if (groupTransform != null)
		{
			Vector3 pos = new Vector3();
			pos.x = groupTransform.GetValueFloat("x", this.transform.position.x);
			pos.y = groupTransform.GetValueFloat("y", this.transform.position.y);
			pos.z = groupTransform.GetValueFloat("z", this.transform.position.z);
			this.transform.position = pos;
		}

		return true;
	}
	
	public void PostLoad()
	{
	}
 
	void Start () 
	{
		if (theta == null) theta = transform.FindChild("Theta");
		if (phi == null) phi = theta.FindChild("Phi");
		if (backTranslate == null) backTranslate = phi.FindChild("BackTranslate");
		if (gameCamera == null) gameCamera = backTranslate.FindChild("GameCamera").GetComponent<Camera>();
		if (cameraBounds == null) cameraBounds = transform.parent.GetComponent<CameraBounds>();
		mode = MODE.NORMAL;
		zoomLerp = doubleTapZoomedOut;
		zoomLerpActual = zoomLerp;
	}
 
	void Update () 
	{
		Vector3[] touches = null;

		if (HudInterface.Instance.IsAnyUIActive || mode == MODE.BLOCK_INPUT)
		{
			touches = null;
		}
		else 
		{
			touches = updateTouch();
		}
		
		int touchCount = touches == null ? 0 : touches.Length;
		
		Vector3 averageTouchPosition = new Vector3(0,0,0);
		float touchSpread = 1;
		float touchAngle = 0;
		
		if (touchCount > 0)
		{
			// average touch positions to find touch midpoint (for 1-2 finger panning)
			for (int i=0; i<touchCount; i++)
			{
				averageTouchPosition += touches[i];
			}
			averageTouchPosition /= touchCount;
			
            if (2 == touches.Length)
            {
            	// find the spread if there are two touches (for zooming in/out)
	            touchSpread = Vector3.Distance(touches[1], touches[0]);
	            
	            // find angle if there are two touches (for rotating)
	            touchAngle = Mathf.Atan2(
	                touches[1].y - touches[0].y,
	                touches[1].x - touches[0].x) * 180f / 3.14159f;            	
            }
	        
	        if (touchCount > 2)
	        {
	        	for (int i=0; i<touchCount; i++)
	        	{
	        		touchSpread += Vector3.Distance(averageTouchPosition, touches[i]);
	        	}
	            // find angle if there are more than two touches (for rotating)
	            touchAngle = Mathf.Atan2(
	                touches[1].y - touches[0].y,
	                touches[1].x - touches[0].x) * 180f / 3.14159f;
	        }
		}

		float ts = UpdateRealTimeDelta();
		
		doubleTapTime -= ts;
		if (doubleTapTime < 0)
		{
			doubleTapTime = 0;
			doubleTapCount = 0;
		}

		if (touchCount != lastTouchCount && HudInterface.Instance.radialMenuAnchor.childCount == 0)
		{
			if (touchCount == 0 && lastTouchCount == 1)
            {
				doubleTapCount++;
				if (doubleTapCount >= 4)
				{
					doubleTapTime = 0;
					doDoubleTap(screenPosition0);
				}
			}

			if (touchCount == 1 && lastTouchCount == 0)
			{
				if (doubleTapCount == 0)
				{
					doubleTapTime = DOUBLE_TAP_TIME;
				}
				doubleTapCount ++;
			}
		}
		
		if (touchCount == 0 && lastTouchCount != touchCount)
		{
            // touch up
			if (!deadzoneBroken)
			{
				// append any screen selects that happened until the deadzone broke!
	            processTouchEventOnce(screenPosition0);
			}

		}
        else if (touchCount > 0 && lastTouchCount != touchCount)
        {
            // touch down
			
			// if we touch down with a single touch on a UI item, do not allow move or zoom during touch-up
				deadzoneBroken = touchCount != 1 || isTouchingUI(averageTouchPosition);

			deadzone = Screen.height * 0.02f;
			
			touchSpread0 = touchSpread;
			
			zoomLerp0 = zoomLerp;
			angleLerp0 = angleLerp;
			
			screenPosition0 = averageTouchPosition;
			
			touchAngle0 = touchAngle;
			
			thetaRot0 = thetaRot;
			
			Ray ray = gameCamera.ScreenPointToRay(averageTouchPosition);
			
			Vector3 groundLocation = new Vector3(0f, (this.cameraBounds.localYCenter + cameraBounds.transform.position.y), 0f);
			
			Plane XZPlane = new Plane(
				Vector3.up,
				groundLocation);
			
			float distance = 0;
			if (XZPlane.Raycast(ray, out distance))
			{
				worldPosition0 = ray.GetPoint(distance);
			}
			
			transform0 = transform.localPosition;
			
        }
        else if (touchCount > 0)
        {
            // touch movement
			float turnDistToCamera = (gameCamera.transform.position - this.cameraBounds.transform.position).magnitude;
			
			Vector3 deltaTouch = averageTouchPosition - screenPosition0;
			if (!deadzoneBroken)
			{
				deadzoneBroken = deadzoneBroken || (Mathf.Abs(deltaTouch.x) > deadzone);
				deadzoneBroken = deadzoneBroken || (Mathf.Abs(deltaTouch.y) > deadzone);
			}
			
			Vector3 touchAmount = deltaTouch * turnDistToCamera;
			touchAmount /= (float) Screen.height;
			
			touchAmount.x *= movementFudgeFactorX;
			touchAmount.y *= movementFudgeFactorY;
			
			if (touchCount <= 1)
			{
				if (deadzoneBroken)
				{
				transform.localPosition = transform0 - gameCamera.transform.rotation * new Vector3(touchAmount.x, touchAmount.y, 0);
				}
			}
			else
			{
				angleLerp = angleLerp0 + 3f * deltaTouch.y / Screen.height;
				
				thetaRot = thetaRot0 + (360f * deltaTouch.x/Screen.width);
			}
			
			float touchSpreadDelta = (1f-(touchSpread0/touchSpread));
			zoomLerp = (zoomLerp0 + touchSpreadDelta);
            
        }
		
		lastTouchCount = touchCount;
		
		if (maxThetaRot < 360)
		{
			thetaRot = Mathf.Clamp(thetaRot, minThetaRot, maxThetaRot);
		}
        theta.localRotation = Quaternion.AngleAxis(thetaRot, Vector3.up);
		
		// we lerp between values from 0-1 -- make sure we stay there!
		zoomLerp = Mathf.Clamp(zoomLerp, 0, 1);
		angleLerp = Mathf.Clamp(angleLerp, 0, 1);

		if (zoomLerp > zoomLerpActual) 
		{
			zoomLerpActual += DOUBLE_TAP_ZOOM_SPEED * ts;
			if (zoomLerpActual > zoomLerp) zoomLerpActual = zoomLerp;
			zoomLerpActual = Mathf.Clamp(zoomLerpActual, 0, 1);
		}
		else if (zoomLerp < zoomLerpActual) 
		{
			zoomLerpActual -= DOUBLE_TAP_ZOOM_SPEED * ts;
			if (zoomLerpActual < zoomLerp) zoomLerpActual = zoomLerp;
			zoomLerpActual = Mathf.Clamp(zoomLerpActual, 0, 1);
		}
		
		float phiXAngle = phi_M*angleLerp+phi_B;
		
		float backTransAmount = backTranslate_M*zoomLerpActual+ backTranslate_B;
		
		phi.localEulerAngles = new Vector3(phiXAngle,0,0);
		
		backTranslate.localPosition = new Vector3(0,0,backTransAmount);
		
		if (null != target)
		{
			transform.position += target.position - lastTargetPosition;
			lastTargetPosition = target.position;
		}
		else if (doubleTapMovement.sqrMagnitude > 0)
		{
			float maxMoveDistance = doubleTapMaxMoveSpeed * ts;
			if (maxMoveDistance > doubleTapMovement.magnitude)
			{
				transform.position += doubleTapMovement;
				doubleTapMovement = Vector3.zero;
			}
			else
			{
				Vector3 deltaMove = maxMoveDistance * doubleTapMovement.normalized;
				doubleTapMovement -= deltaMove;
				transform.position += deltaMove;
			}

		}

		Vector3 localPosition = transform.localPosition;
		
		float fudgedFOV = this.zoomLerpActual * fovBoundsFudge;
		float xMin = this.cameraBounds.localXCenter - 0.5f * this.cameraBounds.localXExtents - fudgedFOV;
		float xMax = this.cameraBounds.localXCenter + 0.5f * this.cameraBounds.localXExtents + fudgedFOV;
		
		localPosition.x = Mathf.Clamp(localPosition.x, xMin, xMax);
		
		float yMin = this.cameraBounds.localYCenter - 0.5f * this.cameraBounds.localYExtents - fudgedFOV;
		float yMax = this.cameraBounds.localYCenter + 0.5f * this.cameraBounds.localYExtents + fudgedFOV;
		
		localPosition.y = Mathf.Clamp(localPosition.y, yMin, yMax);
		
		float zMin = this.cameraBounds.localZCenter - 0.5f * this.cameraBounds.localZExtents - fudgedFOV;
		float zMax = this.cameraBounds.localZCenter + 0.5f * this.cameraBounds.localZExtents + fudgedFOV;
		
		localPosition.z = Mathf.Clamp(localPosition.z, zMin, zMax);

		transform.localPosition = localPosition;
	}
	
	void LateUpdate()
	{
	}

	Vector3[] updateTouch()
	{
		if (Input.touchCount < 1) return null;
		
		Vector3[] touchPos = new Vector3[Input.touchCount];
		for (int i = 0; i < Input.touchCount; i ++)
		{
			touchPos[i] = new Vector3(Input.touches[i].position.x,
				Input.touches[i].position.y, 0);
		}
		return touchPos;
	}

	/*
	 * Checks whether the screen position touches a UI element
	 */
	bool isTouchingUI(Vector3 inPos)
	{
		Camera hudCam = GameObject.Find("HudCamera").camera;
        RaycastHit hitInfo;
        Ray fingerRay = hudCam.ScreenPointToRay(inPos);

        float maxDistance = hudCam.farClipPlane - hudCam.nearClipPlane;

        if (Physics.Raycast(fingerRay, out hitInfo, maxDistance, Layers.MASK_UI)) 
        {	
			return true;
		}

		return false;
	}
	
	void doDoubleTap(Vector3 inPos)
	{
		// doubleTapZoomedOut = zoom out zoomLerp,
		// doubleTapZoomedIn = zoom in zoomLerp,
		
		/*
		 * if we zoom in, we should move the camera towards the location of the tap
		*/
		
		// Cases:
		// 1. Is zoom currently zoomed out?
		// 2. Is zoom currently zoomed in?
		// 3. Is zoom currently mixed in/out?
		
		float fLerpedValueToDoubleTapZoomedOut = Mathf.Abs(zoomLerp - doubleTapZoomedOut);
		float FLerpedValueToDoubleTapZoomedIn = Mathf.Abs(zoomLerp - doubleTapZoomedIn);
		
		if (fLerpedValueToDoubleTapZoomedOut > FLerpedValueToDoubleTapZoomedIn)
		{
			// Zoom to doubleTapZoomedOut value (at 0.0 in config, as of 6/14/2013)
			zoomLerp = doubleTapZoomedOut;
			
			// So that it doesn't reset in the audio listener
			doubleTapMovement = Vector3.zero;
		}
		else
		{
			// Zoom to doubleTapZoomedIn value (at 0.8 in config, as of 6/14/2013)
			zoomLerp = doubleTapZoomedIn;
			
			// Place the pending target in the center of the screen
			Vector3 inWorldVector = Vector3.zero;
			worldLocation(inPos, out inWorldVector);
			doubleTapMovement = inWorldVector - transform.position;
			
			// doubleTapMovement - very quick, so that it completes by end of zoom
			float relativeZoomTime = Mathf.Abs(zoomLerpActual - zoomLerp) / DOUBLE_TAP_ZOOM_SPEED;
			doubleTapMaxMoveSpeed = doubleTapMovement.magnitude / relativeZoomTime;
			
		}
	}
	
	void worldLocation(Vector3 inPos, out Vector3 world)
	{
		world = this.transform.position;
		
		Vector3 vpCoord = gameCamera.ScreenToViewportPoint(inPos);
		if (vpCoord.x < 0f ||
		   vpCoord.x > 1f ||
		   vpCoord.y < 0f ||
		   vpCoord.y > 1f)
		{
			return;
		}
		
		Ray fingerRay = gameCamera.ScreenPointToRay(inPos);
		int layerMask = Layers.MASK_PATH | Layers.MASK_UI3D | Layers.MASK_KILLPLANE | Layers.MASK_BUILDSITE;
		float maxDistance = gameCamera.farClipPlane - gameCamera.nearClipPlane;
		RaycastHit hitInfo;
		if (Physics.Raycast(fingerRay, out hitInfo, maxDistance, layerMask))
		{
			world = hitInfo.point;
		}
        
        Plane XZPlane = new Plane(
			Vector3.up,
			this.transform.position
		);

		float distance = 0;
		if (XZPlane.Raycast(fingerRay, out distance))
		{
			world = fingerRay.GetPoint(distance);
		}
	}
	
	/*
	 * Processes any non touch-move events (tap, or button-down)
	 */
    private bool processTouchEventOnce(Vector3 inPos)
    {
        // Responds to a touch event (or mouse button-down)
		if (mode == MODE.BLOCK_SELECTION)
		{
			// If the current mode is BLOCK_SELECTION, do not allow selections to get past the camera
			return true;
		}
		
		Vector3 vpCoord = gameCamera.ScreenToViewportPoint(inPos);
		if (vpCoord.x < 0f ||
		   vpCoord.x > 1f ||
		   vpCoord.y < 0f ||
		   vpCoord.y > 1f)
		{
			return true;
		}
		
		Ray fingerRay = gameCamera.ScreenPointToRay(inPos);
        int layerMask = Layers.MASK_PATH | Layers.MASK_UI3D | Layers.MASK_KILLPLANE;

		// Deal with build-site masking
		if (mode != MODE.BLOCK_BUILDSITES)
		{
			// Not allowed to select build-sites if BLOCK_BUILDSITES
			layerMask = layerMask | Layers.MASK_BUILDSITE;
		}

		float maxDistance = gameCamera.farClipPlane - gameCamera.nearClipPlane;
		RaycastHit hitInfo;
		if (Physics.Raycast(fingerRay, out hitInfo, maxDistance, layerMask)
			&& null != HudInterface.Instance)
		{	
			if(hitInfo.collider.gameObject.layer == Layers.UI3D)
			{
				GameObject targetObj = hitInfo.collider.transform.parent.gameObject;

				if (targetObj.GetComponent<AICivilian>() != null)
				{
					if (CivilianClickedEvent != null)
						CivilianClickedEvent(targetObj);
				}
				else if (targetObj.GetComponent<ResourceCollectable>() != null)
				{
					if (ResourceClickedEvent != null)
						ResourceClickedEvent(targetObj);
				}
				else if (targetObj.GetComponent<AIRaider>() != null)
				{
					if (RaiderClickedEvent != null)
						RaiderClickedEvent(targetObj);
				}
				else if (targetObj.GetComponent<Exit>() != null)
				{
					if (ExitClickedEvent != null)
						ExitClickedEvent(targetObj);
				}
				else if (targetObj.GetComponent<Goal>() != null)
				{
					if (GoalClickedEvent != null)
						GoalClickedEvent(targetObj);
				}
				else if (hitInfo.collider.gameObject.tag.CompareTo("Waypoint") == 0)
				{
					if (WaypointClickedEvent != null)
						WaypointClickedEvent(hitInfo.collider.gameObject);
				}

				return true;
			} 
			else if (hitInfo.collider.gameObject.layer == Layers.KILLPLANE)
			{
				if (KillPlaneClickedEvent != null) KillPlaneClickedEvent(hitInfo.point);

				// disallow moving objects with selection
				return false;
			} 
            else
            {
				if (hitInfo.collider.GetComponent<BuildSite>() != null)
				{
					if (BuildSiteClickedEvent != null)
					{
						BuildSiteClickedEvent(hitInfo.collider.gameObject);
					}
				}
				else
				{
					if (PathClickedEvent != null) PathClickedEvent(hitInfo.point);

					// disallow selecting objects
					return false;
				}
				return true;
            }
		}
       	
		// touching, but haven't hit anything - send zero position
		if (KillPlaneClickedEvent != null) KillPlaneClickedEvent(Vector3.zero);
		return false;
     }
}
