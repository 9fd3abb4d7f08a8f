// Stands in for the house-ads plugin's component (global InterstitialHouseAds): Init remembers the
// ads' address and makes it initialized; showAd prints what it was asked.
using UnityEngine;

public class InterstitialHouseAds : MonoBehaviour
{
    string uri;
    bool initialized;

    public void Init(string uri)
    {
        Debug.Log("InterstitialHouseAds: Init " + uri);
        this.uri = uri;
        initialized = true;
    }

    public bool IsInitialized() { return initialized; }

    public void showAd()
    {
        Debug.Log(initialized ? "InterstitialHouseAds: showAd from " + uri : "InterstitialHouseAds: showAd refused: not initialized");
    }
}
