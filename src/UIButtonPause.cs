using UnityEngine;

public class UIButtonPause : MonoBehaviour
{
	// Use this for initialization
	void Start () { }

	// Update is called once per frame
	void Update () { }

	void OnClick ()
	{
		HudInterface.Instance.showPauseDialog();
	}
}
