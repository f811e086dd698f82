// Replacement for NGUI's inventory example classes (part of a UI library that can't be had here):
// item templates and databases, items with quality and level, equipment that attaches an item's
// prefab, storage, and the slot widget that shows what a slot holds. Own code, written from the
// game's calls.
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class InvBaseItem
{
	public enum Slot { None, Weapon, Shield, Body, Shoulders, Bracers, Boots, Trinket }

	public int id16;
	public string name;
	public Slot slot = Slot.None;
	public int minItemLevel = 1;
	public int maxItemLevel = 50;
	public GameObject attachment;
	public string iconName;
}

public class InvGameItem
{
	public enum Quality { Broken, Cursed, Damaged, Worn, Sturdy, Polished, Improved, Crafted, Superior, Enchanted, Epic, Legendary, _LastDoNotUse }

	public Quality quality = Quality.Sturdy;
	public int itemLevel = 1;
	readonly InvBaseItem mBaseItem;

	public InvGameItem(int id, InvBaseItem baseItem)
	{
		mBaseItem = baseItem;
	}

	public InvBaseItem baseItem { get { return mBaseItem; } }
	public string name { get { return mBaseItem == null ? null : quality + " " + mBaseItem.name; } }
}

public class InvDatabase : MonoBehaviour
{
	static readonly List<InvDatabase> mDatabases = new List<InvDatabase>();

	public List<InvBaseItem> items = new List<InvBaseItem>();

	public static InvDatabase[] list { get { return mDatabases.ToArray(); } }

	void OnEnable() { mDatabases.Add(this); }
	void OnDisable() { mDatabases.Remove(this); }

	public static InvBaseItem FindByID(int id)
	{
		foreach (InvDatabase db in mDatabases)
			foreach (InvBaseItem item in db.items)
				if (item.id16 == id) return item;
		return null;
	}
}

public class InvEquipment : MonoBehaviour
{
	readonly Dictionary<InvBaseItem.Slot, InvGameItem> mItems = new Dictionary<InvBaseItem.Slot, InvGameItem>();

	public InvGameItem Equip(InvGameItem item)
	{
		if (item == null || item.baseItem == null) return item;
		return Replace(item.baseItem.slot, item);
	}

	/// <summary>Puts the item in the slot, shows its prefab on the matching attachment point, and hands back what was there.</summary>
	public InvGameItem Replace(InvBaseItem.Slot slot, InvGameItem item)
	{
		if (item != null && item.baseItem != null && item.baseItem.slot != slot) return item;
		InvGameItem previous = GetItem(slot);
		mItems[slot] = item;
		foreach (InvAttachmentPoint point in GetComponentsInChildren<InvAttachmentPoint>())
			if (point.slot == slot) point.Attach(item != null && item.baseItem != null ? item.baseItem.attachment : null);
		return previous;
	}

	public InvGameItem GetItem(InvBaseItem.Slot slot)
	{
		InvGameItem item;
		return mItems.TryGetValue(slot, out item) ? item : null;
	}
}

public class UIItemStorage : MonoBehaviour
{
	public int maxItemCount = 8;
	readonly List<InvGameItem> mItems = new List<InvGameItem>();

	public InvGameItem GetItem(int slot) { return slot >= 0 && slot < mItems.Count ? mItems[slot] : null; }

	public InvGameItem Replace(int slot, InvGameItem item)
	{
		if (slot < 0 || slot >= maxItemCount) return item;
		while (mItems.Count <= slot) mItems.Add(null);
		InvGameItem previous = mItems[slot];
		mItems[slot] = item;
		return previous;
	}
}

public abstract class UIItemSlot : MonoBehaviour
{
	public UISprite icon;
	public UILabel label;

	protected abstract InvGameItem observedItem { get; }
	protected abstract InvGameItem Replace(InvGameItem item);

	void Update()
	{
		InvGameItem item = observedItem;
		if (label != null) label.text = item != null ? item.name : "";
		if (icon != null)
		{
			icon.spriteName = item != null && item.baseItem != null ? item.baseItem.iconName : "";
			icon.enabled = item != null;
		}
	}
}
