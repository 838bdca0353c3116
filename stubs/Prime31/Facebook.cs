// Stand-in for the Prime31 Facebook plug-in for Android: dialogs complete at once as posted; nothing is sent.
using System;
using System.Collections.Generic;

public enum FacebookSessionLoginBehavior
{
	SSO_WITH_FALLBACK,
	SSO_ONLY,
	SUPPRESS_SSO
}

public static class FacebookManager
{
	public static event Action<string> dialogCompletedWithUrlEvent;

	internal static void onDialogCompletedWithUrl(string url) { dialogCompletedWithUrlEvent?.Invoke(url); }
	internal static void clearEvents() { dialogCompletedWithUrlEvent = null; }
}

public static class FacebookAndroid
{
	static int postCount;

	// Host-facing: the last dialog shown (null before any).
	public static string lastDialogType { get; private set; }
	public static Dictionary<string, string> lastDialogParameters { get; private set; }

	public static void init(bool printDebugLogs)
	{
		UnityEngine.Debug.Log("[FacebookAndroid] init(" + printDebugLogs + ")");
	}

	public static void setSessionLoginBehavior(FacebookSessionLoginBehavior loginBehavior)
	{
		UnityEngine.Debug.Log("[FacebookAndroid] setSessionLoginBehavior(" + loginBehavior + ")");
	}

	public static void showDialog(string dialogType, Dictionary<string, string> parameters)
	{
		lastDialogType = dialogType;
		lastDialogParameters = parameters == null ? null : new Dictionary<string, string>(parameters);
		postCount++;
		string url = "fbconnect://success?post_id=" + postCount;
		UnityEngine.Debug.Log("[FacebookAndroid] showDialog(" + dialogType + ", " + (parameters == null ? 0 : parameters.Count) + " parameters) -> " + url);
		FacebookManager.onDialogCompletedWithUrl(url);
	}

	// Host-facing: no dialog shown yet, and no handler.
	public static void reset()
	{
		postCount = 0;
		lastDialogType = null;
		lastDialogParameters = null;
		FacebookManager.clearEvents();
	}
}
