/*
 * Plays a self-removing explosion. create instantiates the Explosion1 resource prefab at a
 * position and rotation. Start hooks the child sprite's animation-complete callback to destroy the
 * sprite's parent object.
 */
using UnityEngine;

public class Explosion : MonoBehaviour {

    public GameObject spriteObject;
    private tk2dAnimatedSprite animSprite;
	// Use this for initialization
	void Start () {
        animSprite = spriteObject.GetComponent<tk2dAnimatedSprite>();
        animSprite.animationCompleteDelegate = delegate(tk2dAnimatedSprite sprite, int clipId)
        {
            // Clearing the delegate first lets the callback run only once.
            sprite.animationCompleteDelegate = null;
            GameObject.Destroy(sprite.transform.parent.gameObject);
        };
	}
	
	// Update is called once per frame
	void Update ()
    {
	}

    public static GameObject create(Vector3 postion, Quaternion rotation)
    {
        return Instantiate(Resources.Load("Explosion1"), postion, rotation) as GameObject;
    }
}
