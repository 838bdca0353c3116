// Stand-in for the Prime31 Unity Ads plug-in: keeps its delegates, always has campaigns; videos play only when the host says.
using System;

public static class UnityAds
{
	static Action<string, bool> videoCompleted;
	static Action campaignsAvailable;

	public static void setVideoCompletedDelegate(Action<string, bool> action)
	{
		videoCompleted = action;
		UnityEngine.Debug.Log("[UnityAds] setVideoCompletedDelegate()");
	}

	public static void setCampaignsAvailableDelegate(Action action)
	{
		campaignsAvailable = action;
		UnityEngine.Debug.Log("[UnityAds] setCampaignsAvailableDelegate(): campaigns available");
		if (campaignsAvailable != null)
			campaignsAvailable();
	}

	// Host-facing: a video plays to its end (skipped false) or is skipped; the kept delegate hears of it.
	public static void playVideo(string rewardItemKey, bool skipped)
	{
		UnityEngine.Debug.Log("[UnityAds] video " + rewardItemKey + (skipped ? " skipped" : " watched to the end"));
		if (videoCompleted != null)
			videoCompleted(rewardItemKey, skipped);
	}

	// Host-facing: forget the delegates.
	public static void reset()
	{
		videoCompleted = null;
		campaignsAvailable = null;
	}
}
