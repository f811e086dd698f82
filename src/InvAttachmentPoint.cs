/*
 * Keeps at most one instance of a prefab as a child of this object. Attach only rebuilds that
 * child when it is given a different prefab.
 */
using UnityEngine;

/// <summary>
/// Attach this script to any object that you wish to equip items onto.
/// New object will be instantiated as a child of this one.
/// </summary>

[AddComponentMenu("NGUI/Examples/Item Attachment Point")]
public class InvAttachmentPoint : MonoBehaviour
{
	public InvBaseItem.Slot slot = InvBaseItem.Slot.None;
	
	GameObject mPrefab;
	GameObject mChild;

	/// <summary>
	/// Replace the currently visible child with the specified prefab.
	/// Returns the instantiated object.
	/// </summary>

	public GameObject Attach (GameObject prefab)
	{
		// Passing the same prefab again returns the existing child untouched; passing null
		// destroys the current child and creates none.
		if (mPrefab != prefab)
		{
			mPrefab = prefab;

			if (mChild != null) Destroy(mChild);

			if (mPrefab != null)
			{
				Transform t = transform;
				mChild = Instantiate(mPrefab, t.position, t.rotation) as GameObject;
				Transform ct = mChild.transform;
				ct.parent = t;
				// Resets the child's position, rotation and scale so it sits exactly on the
				// attachment point at unit scale.
				ct.localPosition = Vector3.zero;
				ct.localRotation = Quaternion.identity;
				ct.localScale = Vector3.one;
			}
		}
		return mChild;
	}
}
