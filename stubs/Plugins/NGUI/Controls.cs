// Replacement for NGUI's controls (a UI library that can't be had here): checkboxes, sliders and
// popup lists keep their values and send their change message (functionName to eventReceiver, as
// the prefabs name them) when set; a button message sends its function name to its target on click.
// Own code, written from the game's calls.
using System.Collections.Generic;
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
	public bool startsChecked = true;
	public GameObject eventReceiver;
	public string functionName = "OnActivate";
	bool mChecked;
	bool mStarted;

	public bool isChecked
	{
		get { return mStarted ? mChecked : startsChecked; }
		set
		{
			mStarted = true;
			if (mChecked == value) return;
			mChecked = value;
			GameObject receiver = eventReceiver != null ? eventReceiver : gameObject;
			receiver.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
		}
	}

	void Start()
	{
		if (!mStarted) { mStarted = true; mChecked = !startsChecked; isChecked = startsChecked; }
	}

	void OnClick() { isChecked = !isChecked; }
}

public class UISlider : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	public UIFilledSprite foreground;
	float mValue = 1f;

	public float sliderValue
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue == v) return;
			mValue = v;
			if (foreground != null) foreground.fillAmount = v;
			if (eventReceiver != null) eventReceiver.SendMessage(functionName, v, SendMessageOptions.DontRequireReceiver);
		}
	}
}

public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	public GameObject eventReceiver;
	public string functionName = "OnSelectionChange";
	public UILabel textLabel;
	[SerializeField] string mSelection;

	public string selection
	{
		get { return mSelection; }
		set
		{
			if (mSelection == value) return;
			mSelection = value;
			if (textLabel != null) textLabel.text = value;
			if (eventReceiver != null) eventReceiver.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>On its start the list sends its selection, its first item where none is set.</summary>
	void Start()
	{
		string start = string.IsNullOrEmpty(mSelection) && items.Count > 0 ? items[0] : mSelection;
		mSelection = null;
		selection = start;
	}
}

public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick() { target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver); }
}
