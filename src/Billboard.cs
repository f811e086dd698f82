/*
 * Copies the rotation of the object named GameCamera after each frame's updates, so the object
 * always faces the view, in the editor as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Billboard : MonoBehaviour {

	
    private Camera gameCamera;

    void Awake()
    {
        gameCamera = GameObject.Find("GameCamera").camera;
    }
    void LateUpdate()
    {
        if (gameCamera != null)
        {
            transform.rotation = gameCamera.transform.rotation;
        }
    }

}
