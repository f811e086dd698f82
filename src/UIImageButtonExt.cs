/*
 * An image button that can be switched off: with EnabledState false it shows its disabled sprite
 * (grey when it has none) and turns its collider off, so the UI camera sends it no clicks.
 */
using UnityEngine;

public class UIImageButtonExt : UIImageButton
{
	public string disabledSprite;

	private bool enabledState = true;

	public bool EnabledState
	{
		get { return enabledState; }
		set
		{
			enabledState = value;
			if (collider != null) collider.enabled = value;
			if (target != null) {
				if (!string.IsNullOrEmpty(disabledSprite)) target.spriteName = value ? normalSprite : disabledSprite;
				target.color = value ? Color.white : Color.grey;
			}
		}
	}

	protected override void OnHover(bool isOver)
	{
		if (enabledState) base.OnHover(isOver);
	}

	protected override void OnPress(bool pressed)
	{
		if (enabledState) base.OnPress(pressed);
	}
}
