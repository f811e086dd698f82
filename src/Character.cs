/*
 * A scene unit that knows its team, display name and upgrade path, and changes its mesh materials
 * as it is selected, deselected or captured. Selection shows a name label under lookAtPoint, and
 * deselection removes every child of that transform and raises FocusLostEvent. Upgrade
 * availability and cost come from the Character on upgradeTemplate, checked against the player
 * profile's unlocks. Only the team and display name are persisted, through the IPersistent Store
 * and Load pair.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ObjectSerializer))]
public class Character : MonoBehaviour, IPersistent {

	#region inherited

	public CharacterDelegate FocusLostEvent;

	public float unitValue;
	public int upgradeUnlockValue = 1;
	public int upgradeLevel = 1;
	public GameObject upgradeTemplate;
	public string upgradeUnlockKey;
	public Transform lookAtPoint;

	/// <summary>
	/// Maps one slot of the mesh's material array to the material used in each visual state. A null
	/// material leaves that slot unchanged.
	/// </summary>
	[System.Serializable]
	public class materialToggle {
		public int materialIndex;
		public Material selectedMaterial;
		public Material unselectedMaterial;
		public Material capturedMaterial;

	}

	public materialToggle[] toggles;

	public SkinnedMeshRenderer mesh;
	public Collider selectionCollider;
	bool selected;
	
	[SerializeField]
	private Team team;

	public string unitDisplayName; // foils the Unity "inventive name" property which overshadows our explicit naming
	public string unitDisplayDesc;
	
	#endregion

	public Team UnitTeam {
		get { return team; }
		set { team = value; }
	}

	public bool Selectable {
		get {
			return selectionCollider.enabled;
		}
		// Turning selection off while selected sends OnDeselected first, so materials and labels
		// are restored before the collider is disabled.
		set {
			if (value == false && selected)
				gameObject.SendMessage("OnDeselected");
			selectionCollider.enabled = value;
		}
	}

	/// <summary>
	/// True only when a template exists and its unlock key is empty or unlocked in the profile at
	/// the template's upgradeUnlockValue.
	/// </summary>
	public bool IsUpgradeable {
		get {
			bool retval = false;
			if (upgradeTemplate != null) 
			{
				string unlockKey = upgradeTemplate.GetComponent<Character>().upgradeUnlockKey;
				int unlockValue = upgradeTemplate.GetComponent<Character>().upgradeUnlockValue;
				if (string.IsNullOrEmpty(unlockKey) || PlayerProfile.Profile.IsUpgradeUnlocked(unlockKey, unlockValue))
					retval = true;
			}
			return retval;
		}
	}

	/// <summary>
	/// Returns the template's unitValue rounded up, for example 12.2 gives 13. Returns 0 whenever
	/// IsUpgradeable would be false.
	/// </summary>
	public int UpgradeCost {
		get {
			int retval = 0;
			if (upgradeTemplate != null) 
			{
				string unlockKey = upgradeTemplate.GetComponent<Character>().upgradeUnlockKey;
				int unlockValue = upgradeTemplate.GetComponent<Character>().upgradeUnlockValue;
				if (string.IsNullOrEmpty(unlockKey) || PlayerProfile.Profile.IsUpgradeUnlocked(unlockKey, unlockValue))
					retval = Mathf.CeilToInt(upgradeTemplate.GetComponent<Character>().unitValue);
			}
			return retval;
		}
	}
	
	#region IPersistent implementation

	/// <summary>
	/// The team is stored by asset name, and Load resolves that name with Resources.Load, so the
	/// team asset must sit at that path under Resources.
	/// </summary>
	public bool Store(NVStore.NGroup toGroup) {
		if (team != null)
			toGroup.AddValue("team", team.name);
		
		if (unitDisplayName != null)
			toGroup.AddValue("unitDisplayName", unitDisplayName);

		return true;
	}

	/// <summary>
	/// *** ANTI-PATTERN, use with caution 
	/// This method sets (restores) an object to it's serialized state while DISPENSING with construction
	/// Should be used sparingly for changes that are inconsequential (name, color, etc) 
	/// *** ANTI-PATTERN
	/// </summary>
	public bool Load(NVStore.NGroup fromGroup) {
		string value = fromGroup.GetValue("team");
		if (value != null)
			team = Resources.Load(value) as Team;

		unitDisplayName = fromGroup.GetValue("unitDisplayName");

		return true;
	}
	
	public void PostLoad() {
		
	}
	#endregion implementation

	#region public methods
	
	public bool OnSelected() {
		if (selected == false) {
			selected = true;
			// The edited array is assigned back to mesh.materials, because only that assignment
			// applies it to the renderer.
			Material[] mat = mesh.materials.Clone() as Material[];
			foreach(materialToggle t in toggles) {
				if (t.selectedMaterial != null)
					mat[t.materialIndex] = t.selectedMaterial;
			}
			mesh.materials = mat;

			if (!string.IsNullOrEmpty(unitDisplayName))
				if (lookAtPoint != null)
					NameLabelPanel.Create(lookAtPoint, unitDisplayName
					                      , GetComponent<AIRaider>() != null ? Color.red : Color.white);
		}
		return true;
	}

	public void OnDeselected() {
		selected = false;
		Material[] mat = mesh.materials.Clone() as Material[];
		foreach(materialToggle t in toggles) {
			if (t.unselectedMaterial != null)
				mat[t.materialIndex] = t.unselectedMaterial;
		}
		mesh.materials = mat;

		// Removes every child of lookAtPoint, not only labels made by OnSelected.
		if (lookAtPoint != null)
			foreach(Transform child in lookAtPoint)
				Destroy(child.gameObject);
		
		if (FocusLostEvent != null)
			FocusLostEvent();
	}
	
	public void OnCaptured() {
		Material[] mat = mesh.materials.Clone() as Material[];
		foreach(materialToggle t in toggles) {
			if (t.capturedMaterial != null)
				mat[t.materialIndex] = t.capturedMaterial;
		}


		if (FocusLostEvent != null)
			FocusLostEvent();

		mesh.materials = mat;
	}

	public void DisplayNameForTenSeconds() {
		// Started by method name, so renaming the coroutine breaks this call without a compile
		// error.
		StartCoroutine("displayNameCoroutine");
	}
	#endregion public methods

	#region private and protected methods
	IEnumerator displayNameCoroutine() {
		if (!string.IsNullOrEmpty(unitDisplayName))
			if (lookAtPoint != null) {
				NameLabelPanel.Create(lookAtPoint, unitDisplayName, Color.blue);
				yield return new WaitForSeconds(10f);
				// After ten seconds, every child of lookAtPoint is destroyed, including any label
				// added meanwhile by selection.
				foreach(Transform child in lookAtPoint)
					Destroy(child.gameObject);
			}
	}
	#endregion private and protected methods
	
	public delegate void CharacterDelegate();

}
