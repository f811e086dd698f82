// Plain stand-in for Prime31's Facebook plug-in (a sign-in service that can't be reached here): one
// account kept in memory, with its profile, friends, page likes and posts, answering the game's
// graph requests from them as Hashtable/ArrayList. Own code, written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Prime31
{
	public enum HTTPVerb { GET, POST }
}

public static class FacebookManager
{
	public static event Action loginSucceededEvent;
	public static event Action<string> loginFailedEvent;
	public static event Action loggedOutEvent;

	internal static void LoginSucceeded() { if (loginSucceededEvent != null) loginSucceededEvent(); }
	internal static void LoginFailed(string error) { if (loginFailedEvent != null) loginFailedEvent(error); }
	internal static void LoggedOut() { if (loggedOutEvent != null) loggedOutEvent(); }
}

public static class FacebookAndroid
{
	static bool session;

	public static void init(string appId) { }

	public static bool isSessionValid() { return session; }

	public static void loginWithRequestedPermissions(string[] permissions)
	{
		session = Facebook.instance.me != null;
		if (session) FacebookManager.LoginSucceeded();
		else FacebookManager.LoginFailed("no account");
	}

	public static void logout()
	{
		session = false;
		FacebookManager.LoggedOut();
	}
}

public class Facebook
{
	public static readonly Facebook instance = new Facebook();

	// The signed-in account: its profile, its friends (each a profile table), the pages it likes and what it posted.
	public Hashtable me = new Hashtable { { "id", "100" }, { "name", "Headless Player" }, { "first_name", "Headless" }, { "last_name", "Player" } };
	public readonly ArrayList friends = new ArrayList();
	public readonly HashSet<string> likes = new HashSet<string>();
	public readonly List<string> posts = new List<string>();

	public void graphRequest(string path, Prime31.HTTPVerb verb, Action<string, object> completionHandler)
	{
		if (!FacebookAndroid.isSessionValid()) { completionHandler("not signed in", null); return; }
		string resource = path.Split('?')[0];
		if (resource == "me") completionHandler(null, me);
		else if (resource == "me/friends") completionHandler(null, new Hashtable { { "data", friends } });
		else if (resource.StartsWith("me/likes/"))
		{
			string page = resource.Substring("me/likes/".Length);
			Hashtable answer = new Hashtable();
			if (likes.Contains(page)) answer["data"] = new ArrayList { new Hashtable { { "id", page } } };
			completionHandler(null, answer);
		}
		else completionHandler("unknown path " + resource, null);
	}

	public void post(string path, Action<string, object> completionHandler)
	{
		if (!FacebookAndroid.isSessionValid()) { completionHandler("not signed in", null); return; }
		if (path.StartsWith("me/likes/")) likes.Add(path.Substring("me/likes/".Length));
		posts.Add(path);
		completionHandler(null, true);
	}

	public void postImage(byte[] image, string message, Action<string, object> completionHandler)
	{
		if (!FacebookAndroid.isSessionValid()) { completionHandler("not signed in", null); return; }
		posts.Add(message);
		completionHandler(null, new Hashtable { { "id", posts.Count.ToString() } });
	}
}
