/*
 * Faces the GameCamera, turned 180 degrees about Y and spun about the view axis, while its scale
 * pulses with sin(theta). theta advances 145 degrees per second from a random start and wraps at
 * 720. The scale runs from 0.185 to 0.37.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BillboardAndUndulate : MonoBehaviour
{
    private Camera gameCamera;

    private float theta;

    void Awake()
    {
        gameCamera = GameObject.Find("GameCamera").camera;
        theta = Random.Range(0,720);
    }
    void LateUpdate()
    {
        if (gameCamera != null)
        {
            Quaternion newRot = gameCamera.transform.rotation * Quaternion.AngleAxis(theta, Vector3.forward) * Quaternion.AngleAxis(180, Vector3.up);
            transform.rotation = newRot;
            theta += (Time.deltaTime) * 145.0f;
            if (theta > 720f)
            {
                theta -= 720f;
            }
        }
        transform.localScale = ((Mathf.Sin(theta / 180f * 3.14159f)) + 3f) * .37f * (.25f) * Vector3.one;
    }

}
