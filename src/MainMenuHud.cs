/*
 * Main-menu HUD singleton, found lazily by the GameObject name MainMenuHud, that exposes the
 * anchors other widgets attach to. It also keeps a priority queue of toasts and shows them one at
 * a time at the bottom anchor.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainMenuHud : MonoBehaviour {
	
	public Transform anchorBottom;
	public Transform anchorDialog;
	public Transform anchorTopLeft;
	public GameObject hintTemplate;

    private static MainMenuHud instance = null;
    public static MainMenuHud Instance
    {
        get
        {
            // Returns null when no object of that name exists.
            if (instance == null)
            {
                GameObject hudGO = GameObject.Find("MainMenuHud");
                if (hudGO != null)
                {
                    instance = hudGO.GetComponent<MainMenuHud>();
                }
            }
            return instance;
        }
    }
	
	private List<HudDisplayToast> toastQueue;
	private int toastTimestamp = 0;
	
	// Use this for initialization
	void Start () {
		toastQueue = new List<HudDisplayToast>();
	}
	
	// Update is called once per frame
	void Update () {
		// A toast is shown only while the bottom anchor has no children, so each waits for the
		// previous one to be gone.
		if (anchorBottom.transform.childCount == 0 && (toastQueue.Count > 0)) {
			HudDisplayToast toastToShow = toastQueue[0];
			toastQueue.RemoveAt(0);
			ToastRadialMenu.Create(toastToShow, anchorBottom);
		}
	}
	
	public void showToastQueued (string toastText, string title, string message, int priority = 0, float duration = 4) {
		// Calls made before Start has created the queue are dropped silently.
		if (toastQueue == null) {
			return;
		}
		toastQueue.Add(new HudDisplayToast(toastText, title, message, duration, priority, toastTimestamp++));
		
		// sort by (priority desc, timestamp asc)
		if (toastQueue.Count > 1) {
			// Sort key is 1000*priority - timestamp, larger first: priority 1 with stamp 5 gives
			// 995 and priority 0 with stamp 2 gives -2, so the former sorts first; within one
			// priority the earlier stamp wins.
			toastQueue.Sort(delegate(HudDisplayToast x, HudDisplayToast y) { return (1000*y.priority-y.timeStamp) - (1000*x.priority-x.timeStamp); });
		}
	}
	
	public void showInfoDialog (string title, string message) {
		foreach (Transform child in anchorDialog) {
			GameObject.Destroy(child.gameObject);
		}
		MainMenuInfo.Create(title, message, anchorDialog);
	}
	
	public class HudDisplayToast : ToastRadialMenu.HudToast {
		public int timeStamp;
		
		public HudDisplayToast (string _toastText, string _title, string _message, float _duration, int _priority, int _timeStamp) : base (_toastText, _title, _message, _duration, _priority) {
			timeStamp = _timeStamp;
		}
	}
}
