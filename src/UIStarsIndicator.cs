/*
 * Shows a rating of up to five stars in half-star steps: Value runs from 0 to 1 and fills the stars
 * sprite that much. Disabled, it hides the stars.
 */
using UnityEngine;

public class UIStarsIndicator : MonoBehaviour
{
	public UIFilledSprite stars;

	private float value;

	public float Value
	{
		get { return value; }
		set
		{
			this.value = Mathf.Clamp01(value);
			if (stars != null) stars.fillAmount = Mathf.Round(this.value * 10f) / 10f;
		}
	}

	void OnEnable()
	{
		if (stars != null) stars.enabled = true;
	}

	void OnDisable()
	{
		if (stars != null) stars.enabled = false;
	}
}
