/*
 * Matches only the GameCamera's yaw each LateUpdate, so the object stays upright while turning to
 * face the view horizontally.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BillboardY : MonoBehaviour
{
    
    private Camera gameCamera;

    void Awake()
    {
        gameCamera = GameObject.Find("GameCamera").camera;
    }
    void LateUpdate()
    {
        if (gameCamera != null)
        {
            transform.eulerAngles = new Vector3(0, gameCamera.transform.eulerAngles.y, 0);
        }
    }

}
