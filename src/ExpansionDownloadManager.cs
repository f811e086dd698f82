/*
 * Survives scene loads and reports expansion file status to listeners through state, progress and
 * three events. When PlugIns reports that no download is required, Awake loads the main expansion
 * file at once and switches to the main menu scene. OnDownloadComplete reads the file fully into
 * memory and starts an asynchronous AssetBundle load. Update then waits for that request, sets
 * downloadIsDone, and fires completion, a Complete state and 100% progress once.
 */
using UnityEngine;
using System.IO;
using System;


public class ExpansionDownloadManager : MonoBehaviour {

	[NonSerialized]
	public string state;
	[NonSerialized]
	public float progress= 0.0F;
	[NonSerialized]
	public bool downloadIsDone;

    public delegate void OnPercentDownloadedChangedDelegate( float newPercent);
    public event OnPercentDownloadedChangedDelegate OnPercentDownloadedChangedEvent;

    public delegate void OnStateChangeDelegate(string state);
    public event OnStateChangeDelegate OnStateChangeEvent;

    public delegate void OnDownloadCompleteDelegate();
    public event OnDownloadCompleteDelegate OnDownloadCompleteEvent;
	[NonSerialized]
	public string bundlePath;

	void Awake()
	{
		state = "Initializing";
        gameObject.name = this.GetType().ToString();
        DontDestroyOnLoad(this);
		if(!PlugIns.Instance.CheckDownloadRequired())
		{
			OnDownloadComplete(PlugIns.Instance.GetMainExpansionFileName());
			Application.LoadLevel("mainmenu");
		}
	}

    private void OnStateChange(String newState)
    {
        state = newState;
        if (OnStateChangeEvent != null)
            OnStateChangeEvent(state);
    }

    private void OnProgress(String _progress)
    {
        // Parses an integer percent string into a fraction, e.g. "42" becomes 0.42; non-integer
        // text throws a FormatException.
        progress = (int.Parse(_progress) / 100.0f);
        if (OnPercentDownloadedChangedEvent != null)
            OnPercentDownloadedChangedEvent(progress);
    }


    private AssetBundleCreateRequest loadRequest;

    private void OnDownloadComplete(String filePath)
    {
		// A null path only logs an event and leaves the state unchanged.
		if(filePath == null){
			PlugIns.Instance.LogBIEvent("Plugins.ExpansionDownloadManager", "result", "no path");
			return;
		}
		bundlePath = filePath;
        state = "Loading";
        if (OnStateChangeEvent != null)
            OnStateChangeEvent(state);

		FileInfo fileInfo = new FileInfo(bundlePath);

		// A missing file is only logged, so loadRequest stays null and Update never reports
		// completion.
		if(fileInfo.Exists){
			FileStream stream = fileInfo.OpenRead();
			byte[] bytes = new byte[fileInfo.Length];
			stream.Read(bytes, 0, (int)fileInfo.Length);
			stream.Close();
			loadRequest = AssetBundle.CreateFromMemory(bytes);
			PlugIns.Instance.LogBIEvent("Plugins.ExpansionDownloadManager", "result", "mounted");
		}
		else{
			PlugIns.Instance.LogBIEvent("Plugins.ExpansionDownloadManager", "result", "does not exist");
		}
        
		
    }

	void Update()
    {
        if (loadRequest != null && loadRequest.isDone)
        {
            downloadIsDone = true;
            if (OnDownloadCompleteEvent != null)
                OnDownloadCompleteEvent();
            state = "Complete";
            if (OnStateChangeEvent != null)
                OnStateChangeEvent(state);

            progress = 1;
            if (OnPercentDownloadedChangedEvent != null)
                OnPercentDownloadedChangedEvent(progress);

			// Clearing the request makes the completion events fire only once.
			loadRequest = null;
        }
    }
}
