using UnityEngine;

public class MapTouchScroll : MonoBehaviour {
	Bounds bounds;
	
	
	// Use this for initialization
	void Start () {
		// Set up extents!
		bounds.SetMinMax(new Vector3(-750f,-120f,0f),new Vector3(131f,80f,0f));
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void LateUpdate() {
		float x = Mathf.Clamp (this.transform.localPosition.x, bounds.min.x, bounds.max.x);
		float y = Mathf.Clamp (this.transform.localPosition.y, bounds.min.y, bounds.max.y);
		
		this.transform.localPosition = new Vector3(x,y, this.transform.localPosition.z);
	}
}
