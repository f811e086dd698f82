using UnityEngine;

public class ClampZ : MonoBehaviour {

	Vector3 startingPosition;		// Position at start of game
	
	public float ZValuetoClampTo = -10f;
	
	void Start () 
	{
		startingPosition = this.transform.localPosition;
	}
	
	void LateUpdate () 
	{
		Vector3 localPosition = this.transform.localPosition;
		localPosition.z = ZValuetoClampTo;
		localPosition.y = Mathf.Max( 0, localPosition.y); // force panel not over bottom edge
		this.transform.localPosition = localPosition;
	}
}
