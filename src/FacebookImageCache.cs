/*
 * Fetches Facebook profile pictures for an id and hands each downloaded texture to the caller's
 * delegate. Both public entry points first consult a cached Wi-Fi check, which queries PlugIns at
 * most once per ten minutes, and skip the request silently when offline. The object renames itself
 * to the type name and persists across scene loads so that Instance can find it by name and cache
 * it statically.
 */
using UnityEngine;
using System.Collections;

public class FacebookImageCache : MonoBehaviour {
    public delegate void ImageDelegate(Texture2D image);

    /// <summary>
    /// Despite its field name, facebookId carries the full picture URL built by the Update methods.
    /// </summary>
    public class ImagePair {
        public string facebookId;
        public ImageDelegate imageDelegate;

        public ImagePair(string id, ImageDelegate del) {
            this.facebookId = id;
            this.imageDelegate = del;
        }
    }

    private static FacebookImageCache instance;
    protected bool wifiConnected = false;
    protected bool checkWifi = true;

    public static FacebookImageCache Instance {
        get {
            if(instance == null) {
                GameObject go = GameObject.Find(typeof(FacebookImageCache).ToString());
                if(go != null) {
                    instance = go.GetComponent<FacebookImageCache>();
                }
            }
            return instance;
        }
    }

    void Start() {

		gameObject.name = typeof(FacebookImageCache).ToString();
    }

    void Awake() {
        DontDestroyOnLoad(gameObject);
    }

    void OnApplicationQuit() {
        DestroyImmediate(gameObject);
    }

    public void UpdateHiResImage(string facebookId, ImageDelegate updateCallback) {
        if (!checkWifiConnected())
        {
            return;
        }

        // Asks for the large picture; the low-res variant asks for the square size.
        string path = string.Format("http://graph.facebook.com/{0}/picture?type=large", facebookId);
        StartCoroutine("UpdateImage", new ImagePair(path, updateCallback));
    }

    public void UpdateLowResImage(string facebookId, ImageDelegate updateCallback) {
        if (!checkWifiConnected())
        {
            return;
        }
        string path = string.Format("http://graph.facebook.com/{0}/picture?type=square", facebookId);
        StartCoroutine("UpdateImage", new ImagePair(path, updateCallback));
    }

    /// <summary>
    /// Returns the cached result between checks; the first call after each 600-second window
    /// queries the plugin again.
    /// </summary>
    protected bool checkWifiConnected()
    {
        if (checkWifi)
        {
            wifiConnected = PlugIns.Instance.checkWifiConnected();
            checkWifi = false;

            StartCoroutine("WifiRecheckCoroutine");   
        }

        return wifiConnected;
    }

    IEnumerator WifiRecheckCoroutine()
    {
        yield return new WaitForSeconds(600);
        checkWifi = true;
    }


    IEnumerator UpdateImage(ImagePair parameters) {

        string URL = parameters.facebookId;
        ImageDelegate updateCallback = parameters.imageDelegate;

        WWW www = new WWW(URL);
        yield return www;



        Texture2D texture = www.texture;
        // No callback is made when no texture was produced, so callers hear nothing on failure.
        if (!(texture == null)) {
            updateCallback(texture);
        }

        www.Dispose();

    }
}
