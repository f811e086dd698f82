using UnityEngine;

// convenient way to plug a delegate into the UIButton.includes.cs functions
public class UIButtonDelegate : MonoBehaviour {
	
	public delegate void OnClickDelegate();
	public event OnClickDelegate OnClickEvent;
	
	void OnClick() {
		if (OnClickEvent != null)
			OnClickEvent();
	}

}
