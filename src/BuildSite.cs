/*
 * Manages a placement spot that a turret can occupy. Occupying adds pathFindingPenalty to the
 * nearest A* graph node and unoccupying subtracts it, so the two calls must pair up. Both then
 * tell every raider, civilian and soldier to re-path. Selection swaps listed mesh material slots
 * and forwards selection and menu targeting to the turret under the Attach child.
 */
using UnityEngine;

public class BuildSite : MonoBehaviour {

    private Pathfinding.Node pathFindingNode;
    /// <summary>
    /// Added on occupy and removed on unoccupy. Applying either one twice shifts the node's cost by
    /// this amount again.
    /// </summary>
    public int pathFindingPenalty = 10000;

    public materialToggle[] toggles;
    public MeshRenderer mesh;
    public Material unocupiedMaterial;

    private Color defaultColor = Color.white;

    /// <summary>
    /// Applies the unselected materials once at start. If no mesh is assigned, it falls back to
    /// this object's MeshRenderer.
    /// </summary>
    void Start()
    {
        setPathFindingNode();
        if (mesh == null)
        {
            mesh = GetComponent<MeshRenderer>();
        }
        OnDeselected();
    }

    /// <summary>
    /// Restores only the path penalty after loading; it does not reparent, notify agents or change
    /// materials. It looks up the node itself, so it does not depend on Start having run.
    /// </summary>
    public void postLoadOccupy(GameObject whom)
    {
        setPathFindingNode();
        if (pathFindingNode != null)
        {
            Pathfinding.GraphUpdateObject guo = new Pathfinding.GraphUpdateObject();
            guo.addPenalty = pathFindingPenalty;
            guo.Apply(pathFindingNode);
           
        }
    }
    public void onOccupy(GameObject who)
    {
        if (pathFindingNode != null)
        {
            Pathfinding.GraphUpdateObject guo = new Pathfinding.GraphUpdateObject();
            guo.addPenalty = pathFindingPenalty;
            guo.Apply(pathFindingNode);
            
        }
        // The occupant goes under Attach. The selection and menu methods treat child index 0 of
        // Attach as the turret.
        who.transform.parent = transform.FindChild("Attach");

        // Every agent re-runs its state logic, so its path takes the new penalty into account.
        AIRaider[] raiders = FindObjectsOfType(typeof(AIRaider)) as AIRaider[];
        foreach (AIRaider raider in raiders)
        {
            raider.OnPathingDirty();
        }

        AICivilian[] civs = FindObjectsOfType(typeof(AICivilian)) as AICivilian[];
        foreach (AICivilian civ in civs)
        {
            civ.OnPathingDirty();
        }


        AISoldier[] soldiers = FindObjectsOfType(typeof(AISoldier)) as AISoldier[];
        foreach (AISoldier soldier in soldiers )
        {
            soldier.OnPathingDirty();
        }

        // The occupant must have a BaseTurret. If its buildSiteMaterial is set, it becomes the
        // unselected look for every toggle, applied by the OnDeselected call below.
        BaseTurret turret = who.GetComponent<BaseTurret>();
        if (turret.buildSiteMaterial != null)
        {
            foreach (materialToggle toggle in toggles)
            {
                toggle.unselectedMaterial = turret.buildSiteMaterial;
            }
        }
        OnDeselected();
    }  
    
    /// <summary>
    /// Looks the node up once and caches it, which needs AstarPath.active. The tag is compared in
    /// lower case, so any capitalisation of "buildsite" matches.
    /// </summary>
    void setPathFindingNode()
    {
    if(pathFindingNode == null && tag.ToLower().CompareTo("buildsite")==0)
        {
            
            Pathfinding.NNInfo nn = AstarPath.active.GetNearest(transform.position);
            pathFindingNode = nn.node;
        }
    }

    public void onUnoccupy()
    {
        if (pathFindingNode != null)
        {
            Pathfinding.GraphUpdateObject guo = new Pathfinding.GraphUpdateObject();
            // The negative penalty removes exactly the amount that onOccupy added.
            guo.addPenalty = -pathFindingPenalty;  
            guo.Apply(pathFindingNode);
        }

        AIRaider[] raiders = FindObjectsOfType(typeof(AIRaider)) as AIRaider[];
        foreach (AIRaider raider in raiders)
        {
            raider.OnPathingDirty();
        }

        AICivilian[] civs = FindObjectsOfType(typeof(AICivilian)) as AICivilian[];
        foreach (AICivilian civ in civs)
        {
            civ.OnPathingDirty();
        }


        AISoldier[] soldiers = FindObjectsOfType(typeof(AISoldier)) as AISoldier[];
        foreach (AISoldier soldier in soldiers)
        {
            soldier.OnPathingDirty();
        }


        // Restores unocupiedMaterial on every toggle; the OnDeselected call below shows it.
        foreach (materialToggle toggle in toggles)
        {
            toggle.unselectedMaterial = unocupiedMaterial;
        }

        OnDeselected();
    }

    public bool OnSelected()
    {
        // mesh.materials returns a copy, so changes take effect only when the whole array is
        // assigned back. Toggles without a selected material keep the current slot, and each
        // materialIndex must lie within the array.
        Material[] newMaterials = (Material[])mesh.materials.Clone();

        foreach (materialToggle toggle in toggles)
        {
            if (toggle.selectedMaterial != null)
            {
                newMaterials[toggle.materialIndex] = toggle.selectedMaterial;
            }
            
        }

        mesh.materials = newMaterials;

        if (transform.FindChild("Attach").childCount > 0)
        {
            transform.FindChild("Attach").GetChild(0).GetComponent<BaseTurret>().OnSelected();
        }

        return true;
    }
    public void OnDeselected()
    {
        // Same swap as OnSelected, using each toggle's unselectedMaterial.
        Material[] newMaterials = (Material[])mesh.materials.Clone();

        foreach (materialToggle toggle in toggles)
        {
                if (toggle.unselectedMaterial != null)
                {
                    newMaterials[toggle.materialIndex] = toggle.unselectedMaterial;
                }
            
        }

        mesh.materials = newMaterials;

        if (transform.FindChild("Attach").childCount > 0)
        {
            transform.FindChild("Attach").GetChild(0).GetComponent<BaseTurret>().OnDeselected();
        }
    }

    /// <summary>
    /// Passes menu targeting to the turret only when the site is occupied.
    /// </summary>
    public void OnMenuTarget(bool isTarget)
    {
        if (transform.FindChild("Attach").childCount > 0)
        {
            transform.FindChild("Attach").GetChild(0).GetComponent<BaseTurret>().OnMenuTarget(isTarget);
        }
    }

    /// <summary>
    /// Pairs one material slot index with the two materials swapped into it. onOccupy and
    /// onUnoccupy rewrite unselectedMaterial.
    /// </summary>
    [System.Serializable]
    public class materialToggle
    {
        public materialToggle(int _materialIndex, Material _selectedMaterial, Material _unselectedMaterial)
        {
            materialIndex = _materialIndex;
            selectedMaterial = _selectedMaterial;
            unselectedMaterial = _unselectedMaterial;
        }

        public int materialIndex;
        public Material selectedMaterial;
        public Material unselectedMaterial;
    }
}
