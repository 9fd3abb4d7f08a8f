using System.Collections.Generic;
using Firebase.RemoteConfig;

public static class FirebaseManager
{
	//===========================================================================================
	public static void Init()
	{
		// Remote Config answers these until fetched values are activated. The interval is in
		// milliseconds: AdsManager divides it by 1000, so 180000 is its 180 s.
		Dictionary<string, object> defaults = new Dictionary<string, object>();
		defaults.Add("interstitial_ads_interval", 180000);
		FirebaseRemoteConfig.SetDefaults(defaults);
	}
}
