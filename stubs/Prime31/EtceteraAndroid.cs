// Stand-in for the Prime31 Etcetera plug-in for Android (local notifications): notifications are kept until cancelled; none is shown.
using System.Collections.Generic;

public static class EtceteraAndroid
{
	public class Notification
	{
		public long secondsFromNow;
		public string title;
		public string subtitle;
		public string tickerText;
		public string extraData;
		public int requestCode;
	}

	static readonly Dictionary<int, Notification> pending = new Dictionary<int, Notification>();

	// Host-facing: the scheduled notifications by request code.
	public static IReadOnlyDictionary<int, Notification> scheduledNotifications { get { return pending; } }

	// A notification with the same request code replaces the earlier one; the request code is its id.
	public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData, int requestCode)
	{
		Notification n = new Notification();
		n.secondsFromNow = secondsFromNow;
		n.title = title;
		n.subtitle = subtitle;
		n.tickerText = tickerText;
		n.extraData = extraData;
		n.requestCode = requestCode;
		pending[requestCode] = n;
		UnityEngine.Debug.Log("[EtceteraAndroid] scheduleNotification(" + secondsFromNow + ", " + title + ", " + subtitle + ", " + tickerText + ", " + extraData + ", " + requestCode + ")");
		return requestCode;
	}

	public static void cancelNotification(int notificationId)
	{
		bool removed = pending.Remove(notificationId);
		UnityEngine.Debug.Log("[EtceteraAndroid] cancelNotification(" + notificationId + ")" + (removed ? "" : ": none pending"));
	}

	public static void cancelAllNotifications()
	{
		int count = pending.Count;
		pending.Clear();
		UnityEngine.Debug.Log("[EtceteraAndroid] cancelAllNotifications(): " + count + " cancelled");
	}

	// Host-facing: nothing scheduled.
	public static void reset()
	{
		pending.Clear();
	}
}
