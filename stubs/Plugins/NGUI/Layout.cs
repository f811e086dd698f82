// Replacement for NGUI's layout and input routing (a UI library that can't be had here): the grid
// and table lay out their children when repositioned, and UICamera routes a click to a widget's
// object as NGUI's camera does. Own code, written from the game's calls.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow = false;
	public bool sorted = false;

	void Start() { Reposition(); }

	void Update()
	{
		if (repositionNow) { repositionNow = false; Reposition(); }
	}

	public void Reposition()
	{
		List<Transform> list = new List<Transform>();
		foreach (Transform child in transform) if (child.gameObject.active) list.Add(child);
		if (sorted) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		int x = 0, y = 0;
		foreach (Transform t in list)
		{
			float depth = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, depth)
				: new Vector3(cellWidth * y, -cellHeight * x, depth);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
	}
}

public class UITable : MonoBehaviour
{
	public int columns = 0;
	public Vector2 padding = Vector2.zero;
	public bool repositionNow = false;

	void Update()
	{
		if (repositionNow) { repositionNow = false; Reposition(); }
	}

	// Children have no measured size here: each takes one unit of its own scale, plus padding.
	public void Reposition()
	{
		float x = 0f, y = 0f, rowHeight = 0f;
		int column = 0;
		foreach (Transform t in transform)
		{
			if (!t.gameObject.active) continue;
			Vector3 size = t.localScale;
			t.localPosition = new Vector3(x + padding.x, -y - padding.y, t.localPosition.z);
			rowHeight = Mathf.Max(rowHeight, size.y + padding.y * 2f);
			x += size.x + padding.x * 2f;
			if (columns <= 0 || ++column >= columns) { x = 0f; y += rowHeight; rowHeight = 0f; column = 0; }
		}
	}
}

public class UICamera : MonoBehaviour
{
	public static RaycastHit lastHit;
	public static int currentTouchID = -100;

	/// <summary>
	/// What NGUI's camera does when a widget is tapped: a widget whose collider is off or whose
	/// object is inactive gets nothing; otherwise it is pressed, released and sent OnClick.
	/// </summary>
	public static bool Click(GameObject widget)
	{
		Collider c = widget != null ? widget.collider : null;
		if (c == null || !c.enabled || !widget.activeInHierarchy) return false;
		lastHit = new RaycastHit { collider = c, point = widget.transform.position };
		currentTouchID = 0;
		widget.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		widget.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		widget.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		currentTouchID = -100;
		return true;
	}
}

public static class NGUITools
{
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
		{
			T found = t.GetComponent<T>();
			if (found != null) return found;
		}
		return null;
	}

	// Both ends included.
	public static int RandomRange(int min, int max)
	{
		return min == max ? min : Random.Range(min, max + 1);
	}
}
