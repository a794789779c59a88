// A stand-in for the i-mobile ad plug-in (IMobileSdkAdsUnityPlugin), which this machine does not have.
// It shows no ad: it records each call it is asked, so a run can show what the game requested, and
// show(...) hands back a banner id.
using System.Collections.Generic;

public static class IMobileSdkAdsUnityPlugin
{
	public enum AdType { IMobileSdkAdsUnityPluginAdTypeBanner }
	public enum AdAlignPosition { IMobileSdkAdsUnityPluginAdAlignPositionCenter }
	public enum AdValignPosition { IMobileSdkAdsUnityPluginAdValignPositionBottom }

	/// <summary>Every call asked of the plug-in, in order, as "name(args)".</summary>
	public static readonly List<string> Calls = new List<string>();

	private static int s_nNextBanner = 1;

	public static void registerInline(string publisherId, string mediaId, string spotId)
	{
		Calls.Add("registerInline(" + publisherId + ", " + mediaId + ", " + spotId + ")");
	}

	public static void registerFullScreen(string publisherId, string mediaId, string spotId)
	{
		Calls.Add("registerFullScreen(" + publisherId + ", " + mediaId + ", " + spotId + ")");
	}

	public static void start(string spotId)
	{
		Calls.Add("start(" + spotId + ")");
	}

	public static void addObserver(string gameObjectName)
	{
		Calls.Add("addObserver(" + gameObjectName + ")");
	}

	public static int show(string spotId, AdType type, AdAlignPosition align, AdValignPosition valign)
	{
		Calls.Add("show(" + spotId + ", " + type + ", " + align + ", " + valign + ")");
		return s_nNextBanner++;
	}

	public static void show(string spotId)
	{
		Calls.Add("show(" + spotId + ")");
	}

	public static void setVisibility(int bannerId, bool visible)
	{
		Calls.Add("setVisibility(" + bannerId + ", " + visible + ")");
	}
}
