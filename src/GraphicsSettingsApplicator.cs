/*
 * Applies the player's graphics options to the scene. Renderers in three detail tiers are switched
 * on or off, per-tier prefab sets are instantiated or destroyed, and the Unity quality level is
 * optionally set from the render-quality option. Awake runs Apply and sets the master volume, and
 * Apply can be called again later. Update tracks a smoothed real frame time and lowers
 * objectDetail one tier when frames get slow; ObjectDetailValue then reports that tier, or NAKED
 * when no instance exists.
 */
using UnityEngine;





public class GraphicsSettingsApplicator : MonoBehaviour {
	
	[System.Serializable]
	public class PrefabPair {
		public GameObject sceneParent;
		public GameObject prefab;
	}
	
    public bool affectPlayerSettings = false;
	
    public MeshRenderer[] lowMeshes;
    public MeshRenderer[] mediumMeshes;
    public MeshRenderer[] highMeshes;
	
	public PrefabPair[] lowPrefabs;
	public PrefabPair[] mediumPrefabs;
	public PrefabPair[] highPrefabs;
	
	private GameObject[] lowPrefabInstances;
	private GameObject[] mediumPrefabInstances;
	private GameObject[] highPrefabInstances;
	
	/// <summary>
	/// Moving average of unscaled frame time in seconds; Update sets it to -20 after each drop.
	/// </summary>
	private float averateFrameTime = 0;
	
	private PlayerOptions.GraphicsObjectDetailValue objectDetail;
	
	private static GraphicsSettingsApplicator instance = null;
	public static GraphicsSettingsApplicator InstanceOrNull {
		get { 
			if (instance == null) 
				instance = FindObjectOfType(typeof(GraphicsSettingsApplicator)) 
							as GraphicsSettingsApplicator;
			return instance;
		}
	}
	
	public static PlayerOptions.GraphicsObjectDetailValue ObjectDetailValue() {
		PlayerOptions.GraphicsObjectDetailValue detail = PlayerOptions.GraphicsObjectDetailValue.NAKED;
		GraphicsSettingsApplicator gsa = GraphicsSettingsApplicator.InstanceOrNull;
		if (gsa != null) {
			detail = gsa.objectDetail;
		}
		return detail;
	}

	// Use this for initialization
	void Awake () {
		Apply();
		
        // and gate the MASTER VOLUME using this
        AudioListener.volume = PlayerOptions.Options.MasterVolume;
	}
	

	public void Apply() {
		PlayerOptions.GraphicsRenderQualityValue renderQuality = PlayerOptions.Options.RenderQuality;
		objectDetail = PlayerOptions.Options.ObjectDetail;
		
		//first set all renderers to visible:
		enableLowRenderers(true);
		enableMediumRenderers(true);
		enableHighRenderers(true);
		
		//then disable renderers based on detail setting:
		if (objectDetail != PlayerOptions.GraphicsObjectDetailValue.HIGH) { 
			enableHighRenderers(false);
			if (objectDetail != PlayerOptions.GraphicsObjectDetailValue.MEDIUM) {
				enableMediumRenderers(false);
				if (objectDetail != PlayerOptions.GraphicsObjectDetailValue.LOW) {
					enableLowRenderers(false);
				}
			}
		}
		
		//create or destroy prefabs based on the detail setting:
		bool createLowPrefabs = false;
		bool createMediumPrefabs = false;
		bool createHighPrefabs = false;
		if (objectDetail != PlayerOptions.GraphicsObjectDetailValue.NAKED) {
			createLowPrefabs = true;
			if (objectDetail != PlayerOptions.GraphicsObjectDetailValue.LOW) {
				createMediumPrefabs = true;
				if (objectDetail != PlayerOptions.GraphicsObjectDetailValue.MEDIUM) {
					createHighPrefabs = true;
				}
			}
		}
		
		// A null list makes createPrefabs destroy that tier's instances, so lowering the detail
		// removes the higher-tier prefabs.
		createPrefabs(createLowPrefabs ? lowPrefabs : null, ref lowPrefabInstances);
		createPrefabs(createMediumPrefabs ? mediumPrefabs : null, ref mediumPrefabInstances);
		createPrefabs(createHighPrefabs ? highPrefabs : null, ref highPrefabInstances);
		
		if (affectPlayerSettings) {
				switch (renderQuality) {
				case PlayerOptions.GraphicsRenderQualityValue.FAST:
					//low detail
					if( QualitySettings.GetQualityLevel() != 0 )
						QualitySettings.SetQualityLevel(0,true);
					break;
				case PlayerOptions.GraphicsRenderQualityValue.BALANCED:
					if( QualitySettings.GetQualityLevel() != 1)
						QualitySettings.SetQualityLevel(1,true);
					break;
				case PlayerOptions.GraphicsRenderQualityValue.PRETTY:
					if( QualitySettings.GetQualityLevel() != 2)
						QualitySettings.SetQualityLevel(2,true);
					break;
				default:
					//currently use FAST is default
					if( QualitySettings.GetQualityLevel() != 0)
						QualitySettings.SetQualityLevel(0,true);
					break;
			}
		}

		PlugIns.Instance.LogBIEvent("Graphics.Settings", "deviceKey", PlayerOptions.Options.Device,"renderQuality",renderQuality.ToString(), "objectDetail",objectDetail.ToString());
    }
	
	void enableLowRenderers(bool shouldEnable)
	{
		if( lowMeshes != null ) {
			foreach( MeshRenderer mesh in lowMeshes) {
				if( mesh != null ) {
					mesh.enabled = shouldEnable;
				}
			}
		}
	}
	

	void enableMediumRenderers(bool shouldEnable)
	{
		if( mediumMeshes != null ) {
			foreach( MeshRenderer mesh in mediumMeshes) {
				if( mesh != null ) {
					mesh.enabled = shouldEnable;
				}
			}
		}
	}
	

	void enableHighRenderers(bool shouldEnable)
	{
		if( highMeshes != null ) {
			foreach( MeshRenderer mesh in highMeshes) {
				if( mesh != null ) {
					mesh.enabled = shouldEnable;
				}
			}
		}
	}
	
	
	/// <summary>
	/// Instances are created once per tier and kept until a null list destroys them. A call with a
	/// list while instances already exist does nothing, even if the list differs.
	/// </summary>
	void createPrefabs(PrefabPair[] prefabList, ref GameObject[] prefabInstances)
	{
		//destroy all existing prefab instances if the prefab list is null:
		if (prefabList == null) {
			if (prefabInstances != null) {
				for (int i = 0; i < prefabInstances.Length; i++) {
					Destroy(prefabInstances[i]);
					prefabInstances[i] = null;
				}
				prefabInstances = null;
			}
			return;
		}

		//if the prefab instances already exist, then we don't need to create again:
		if (prefabInstances != null) {
			return;
		}

		//instantiate the prefabs and parent them as required:
		prefabInstances = new GameObject[prefabList.Length];
		for (int i = 0; i < prefabList.Length; i++) {
			// Each instance is parented under sceneParent when one is set. Its local transform is
			// then reset so it sits at the parent's origin with unit scale.
			prefabInstances[i] = Instantiate(prefabList[i].prefab) as GameObject;
			if (prefabList[i].sceneParent != null)
				prefabInstances[i].transform.parent = prefabList[i].sceneParent.transform;

			prefabInstances[i].transform.localScale = Vector3.one;
			prefabInstances[i].transform.localPosition = Vector3.zero;
			prefabInstances[i].transform.localRotation = Quaternion.identity;
		}
	}
	
	
	void Update() {
		if( Time.timeScale > 0 ) {
			// Dividing by timeScale undoes slow motion or speed-up in deltaTime, and the 0.01
			// factor moves the average 1% toward each new frame. The update is skipped while
			// timeScale is 0, which avoids dividing by zero.
			averateFrameTime += (Time.deltaTime / Time.timeScale - averateFrameTime) * 0.01f;
			
			// Above 0.075 s the tier drops. The reset to -20 makes the average climb back from far
			// below: at a steady 0.1 s per frame it takes about 670 frames to pass 0.075 again.
			if( averateFrameTime > 0.075f ) {
				averateFrameTime = -20;
				DropSetting();
			}
		}
	}
	
	/// <summary>
	/// Stops at NAKED. It does not call Apply, so renderers and prefabs keep their state until
	/// Apply runs again, while ObjectDetailValue reports the lower tier at once.
	/// </summary>
	void DropSetting() {
		switch( objectDetail )
		{
		case PlayerOptions.GraphicsObjectDetailValue.HIGH:
			objectDetail = PlayerOptions.GraphicsObjectDetailValue.MEDIUM;
			break;
		case PlayerOptions.GraphicsObjectDetailValue.MEDIUM:
			objectDetail = PlayerOptions.GraphicsObjectDetailValue.LOW;
			break;
		case PlayerOptions.GraphicsObjectDetailValue.LOW:
			objectDetail = PlayerOptions.GraphicsObjectDetailValue.NAKED;
			break;
		}
	}
}
