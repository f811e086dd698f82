/*
 * Toggles the game speed between normal and 4x through the HUD, then swaps the button's sprites to
 * match.
 */
using UnityEngine;

public class UIButtonFastForward : MonoBehaviour
{
	// Use this for initialization
	void Start () { }

	// Update is called once per frame
	void Update () { }

	void OnClick ()
	{
		// Any current scale other than exactly 1, including 0, goes back to 1.
		if (Time.timeScale == 1.0f)
			HudInterface.Instance.setTimeScale(4.0f);				
		else
			HudInterface.Instance.setTimeScale(1.0f);				

		UIImageButton imageButt = GetComponent<UIImageButton>();
		
		if (imageButt != null)
		{
			// Above 1 the button shows the play icons, otherwise the fast-forward icons.
			imageButt.normalSprite = (Time.timeScale > 1.0f ? "hud_play_n" : "hud_ff_n");
			imageButt.hoverSprite = (Time.timeScale > 1.0f ? "hud_play_n" : "hud_ff_n");
			imageButt.pressedSprite = (Time.timeScale > 1.0f ? "hud_play_d" : "hud_ff_d");
			
			UISprite sprite = GetComponentInChildren<UISprite>();
			if (sprite != null)
				sprite.spriteName = imageButt.normalSprite;
		}
	}
}
