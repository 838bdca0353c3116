// Stand-in for the Prime31 AdMob plug-in: a banner is only a flag; no ad is fetched or drawn.
public enum AdMobBanner
{
	Phone_320x50,
	Tablet_300x250,
	Tablet_728x90,
	SmartBanner
}

public enum AdMobLocation
{
	TopLeft,
	TopCenter,
	Centered,
	BottomLeft,
	BottomCenter
}

public static class AdMob
{
	// Host-facing: whether a banner is showing now.
	public static bool bannerShown { get; private set; }

	public static void setTestDevices(string[] testDevices)
	{
		UnityEngine.Debug.Log("[AdMob] setTestDevices(" + (testDevices == null ? "null" : string.Join(", ", testDevices)) + ")");
	}

	public static void createBanner(string androidAdUnitId, string iosAdUnitId, AdMobBanner type, AdMobLocation placement)
	{
		bannerShown = true;
		UnityEngine.Debug.Log("[AdMob] createBanner(" + androidAdUnitId + ", " + iosAdUnitId + ", " + type + ", " + placement + "): banner shown");
	}

	public static void destroyBanner()
	{
		bannerShown = false;
		UnityEngine.Debug.Log("[AdMob] destroyBanner(): banner hidden");
	}

	// Host-facing: no banner.
	public static void reset()
	{
		bannerShown = false;
	}
}
