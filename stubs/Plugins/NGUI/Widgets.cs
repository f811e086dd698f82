// Replacement for NGUI's widgets (a UI library that can't be had here): labels, sprites and
// textures keep what is set on them and draw nothing. Own code, written from the game's calls.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
}

public class UILabel : UIWidget
{
	public string text = "";

	// The printed size in font units: the longest line's width (half a unit a character) by the line count.
	public Vector2 relativeSize
	{
		get
		{
			string[] lines = (text ?? "").Split('\n');
			int longest = 0;
			foreach (string line in lines) longest = Mathf.Max(longest, line.Length);
			return new Vector2(longest * 0.5f, lines.Length);
		}
	}
}

public class UISprite : UIWidget
{
	public string spriteName = "";
}

public class UISlicedSprite : UISprite { }

public class UIFilledSprite : UISprite
{
	public float fillAmount = 1f;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UIPanel : MonoBehaviour { }

/// <summary>Swaps its target sprite as it is hovered or pressed.</summary>
public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;

	protected virtual void OnHover(bool isOver)
	{
		if (enabled && target != null) target.spriteName = isOver ? hoverSprite : normalSprite;
	}

	protected virtual void OnPress(bool pressed)
	{
		if (enabled && target != null) target.spriteName = pressed ? pressedSprite : normalSprite;
	}
}
