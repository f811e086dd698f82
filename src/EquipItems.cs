/*
 * On Start, equips each listed item ID onto this object's InvEquipment, adding that component when
 * it is missing. It then removes itself, so it runs only once.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This script instantly equips the specified items when it starts.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Items")]
public class EquipItems : MonoBehaviour
{
	/// <summary>
	/// Item IDs can be found in the Global Item List under the "Is ID" field in inspector in edit mode.
	/// </summary>

	public int[] itemIDs;

	void Start ()
	{
		if (itemIDs != null && itemIDs.Length > 0)
		{
			InvEquipment eq = GetComponent<InvEquipment>();
			if (eq == null) eq = gameObject.AddComponent<InvEquipment>();

			// Unity's integer Random.Range leaves out its upper bound, so quality is drawn only
			// from the values below _LastDoNotUse.
			int maxQuality = (int)InvGameItem.Quality._LastDoNotUse;

			for (int i = 0, imax = itemIDs.Length; i < imax; ++i)
			{
				int id = itemIDs[i];
				InvBaseItem template = InvDatabase.FindByID(id);

				if (template != null)
				{
					InvGameItem item = new InvGameItem(id, template);
					item.quality = (InvGameItem.Quality)Random.Range(0, maxQuality);
					// The level is drawn from the template's own range, between minItemLevel and
					// maxItemLevel.
					item.itemLevel = NGUITools.RandomRange(template.minItemLevel, template.maxItemLevel);
					eq.Equip(item);
				}
				else Debug.LogWarning("Can't resolve the item ID of " + id);
			}
		}
		// Runs even when itemIDs is null or empty.
		Destroy(this);
	}
}
