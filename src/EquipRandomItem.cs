/*
 * On click, equips the assigned InvEquipment with a random item template that has a random quality
 * and a level from the template's range.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Example script showing a random item equip that can be triggered by clicking on the object this is attached to.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Random Item")]
public class EquipRandomItem : MonoBehaviour
{
	public InvEquipment equipment;

	void OnClick ()
	{
		if (equipment == null) return;

		// Draws only from the first database in InvDatabase.list.
		List<InvBaseItem> items = InvDatabase.list[0].items;
		if (items.Count == 0) return;

		int maxQuality = (int)InvGameItem.Quality._LastDoNotUse;
		int index = Random.Range(0, items.Count);
		InvBaseItem template = items[index];

		// The item's position in the list is used as its ID.
		InvGameItem item = new InvGameItem(index, template);
		item.quality = (InvGameItem.Quality)Random.Range(0, maxQuality);
		item.itemLevel = NGUITools.RandomRange(template.minItemLevel, template.maxItemLevel);
		equipment.Equip(item);
	}
}
