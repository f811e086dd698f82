/*
 * Picks one of its materials for the attached MeshRenderer from the player's object-detail option
 * at start, then removes itself.
 */
using UnityEngine;

public class MaterialLOD : MonoBehaviour
{
    public Material[] materials;

    void Start()
    {
        PlayerOptions.GraphicsObjectDetailValue detailValue  = PlayerOptions.Options.ObjectDetail;
        int objDetail = MaterialLOD.ToInt(detailValue);
        // NAKED through HIGH map to indexes 0 to 3, and any other value maps to 0, so materials
        // needs an entry for each detail level in use.
        this.GetComponent<MeshRenderer>().sharedMaterial = this.materials[objDetail];
        // Destroys only this component; the renderer keeps the chosen material.
        Object.Destroy(this);
    }

    private static int ToInt(PlayerOptions.GraphicsObjectDetailValue detailValue)
    {
        switch (detailValue) {
            case PlayerOptions.GraphicsObjectDetailValue.NAKED:
                return 0;
            case PlayerOptions.GraphicsObjectDetailValue.LOW:
                return 1;
            case PlayerOptions.GraphicsObjectDetailValue.MEDIUM:
                return 2;
            case PlayerOptions.GraphicsObjectDetailValue.HIGH:
                return 3;
        }
        return 0;
    }
}
