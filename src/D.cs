using UnityEngine;

//! Fancy debug stuff
public class D {	
	[System.Diagnostics.Conditional("DEBUG_LEVEL_WARN")]
	[System.Diagnostics.Conditional("DEBUG_LEVEL_ERROR")]
	[System.Diagnostics.Conditional("DEBUG_LEVEL_LOG")]
	//! log to output window
	public static void log(string format, params object[] paramList) {
		string s = string.Format(format, paramList);
		Debug.Log(s);
	}
							
	[System.Diagnostics.Conditional("DEBUG_LEVEL_ERROR")]
	[System.Diagnostics.Conditional("DEBUG_LEVEL_WARN")]
	//! warn to output window
	public static void warn(string format, params object[] paramList) {
		string s = string.Format(format, paramList);
		Debug.LogWarning(s);
	}
	
	[System.Diagnostics.Conditional("DEBUG_LEVEL_ERROR")]
	//! error message to output window
	public static void error(string format, params object[] paramList) {
		string s = string.Format(format, paramList);
		Debug.LogError(s);
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR"),
	System.Diagnostics.Conditional("DEBUG_LEVEL_LOG")]
	//! assert a condition.  generates no code in release builds
	public static void assert(bool condition) {

	}

	[System.Diagnostics.Conditional("DEBUG_LEVEL_LOG"),
	System.Diagnostics.Conditional("UNITY_EDITOR")]
	//! assert a condition, with a message
	public static void assert(bool condition, string assertString) {

	}

	[System.Diagnostics.Conditional("DEBUG_LEVEL_LOG"),
	System.Diagnostics.Conditional("UNITY_EDITOR")]
	//! assert a condition, with a message and manully specify wether to break the Editor or not
	public static void assert(bool condition, string assertString, bool pauseOnFail) {
		if (!condition) {
			Debug.LogError("assert failed: " + assertString);
			if (pauseOnFail) {
				Debug.Break();
			}
		}
	}

	public static void InstallDebugSpewHook() {
	}

	public static void RemoveDebugSpewHook() {
	}

};
