/*
 * Configures the AppsFlyer SDK when its object starts, setting the developer key and app ID before
 * init.
 */
using UnityEngine;

//=====================================================================
public class AppsFlyerManager : MonoBehaviour
{
	//-----------------------------------------------------------------
	void Start()
	{
		AppsFlyer.setAppsFlyerKey ("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setAppID ("YOUR_APP_ID");
        AppsFlyer.init ("YOUR_APPSFLYER_DEV_KEY");
	}
}
