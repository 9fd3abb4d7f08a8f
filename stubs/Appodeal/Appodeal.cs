// Stands in for the ad network SDK (AppodealAds.Unity.Api.Appodeal): a plain network whose loads
// answer on the next frame and whose ads are watched to the end at once. Each call prints a line.
using System.Collections.Generic;
using AppodealAds.Unity.Common;
using UnityEngine;

namespace AppodealAds.Unity.Api
{
    public class Appodeal
    {
        // Ad types, combined as bit flags. BANNER_BOTTOM is the banner shown at the bottom.
        public const int INTERSTITIAL = 1;
        public const int BANNER = 2;
        public const int BANNER_BOTTOM = 4;
        public const int REWARDED_VIDEO = 8;

        // Only tests set it: every load fails.
        public static bool failLoadsForTest;

        // Reward that a finished video reports.
        const double rewardAmount = 1;
        const string rewardName = "reward";

        static IBannerAdListener bannerListener;
        static IInterstitialAdListener interstitialListener;
        static IRewardedVideoAdListener rewardedListener;
        static bool initialized, consent, bannerShown;
        static int types, loaded;
        static int autoCache = INTERSTITIAL | BANNER | REWARDED_VIDEO;

        static void Log(string text) { Debug.Log("Appodeal: " + text); }

        static string Names(int adTypes)
        {
            List<string> names = new List<string>();
            if ((adTypes & INTERSTITIAL) != 0) names.Add("interstitial");
            if ((adTypes & BANNER) != 0) names.Add("banner");
            if ((adTypes & BANNER_BOTTOM) != 0) names.Add("banner_bottom");
            if ((adTypes & REWARDED_VIDEO) != 0) names.Add("rewarded_video");
            return string.Join("|", names);
        }

        /// <summary>
        /// These only print; the real SDK actually turns off that network or those permission
        /// checks.
        /// </summary>
        public static void disableNetwork(string network) { Log("disableNetwork " + network); }
        public static void disableLocationPermissionCheck() { Log("disableLocationPermissionCheck"); }
        public static void disableWriteExternalStoragePermissionCheck() { Log("disableWriteExternalStoragePermissionCheck"); }

        public static void setBannerCallbacks(IBannerAdListener listener) { bannerListener = listener; Log("setBannerCallbacks"); }
        public static void setInterstitialCallbacks(IInterstitialAdListener listener) { interstitialListener = listener; Log("setInterstitialCallbacks"); }
        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener) { rewardedListener = listener; Log("setRewardedVideoCallbacks"); }

        public static void setAutoCache(int adTypes, bool autoCache)
        {
            Log("setAutoCache " + Names(adTypes) + " " + autoCache);
            Appodeal.autoCache = autoCache ? Appodeal.autoCache | adTypes : Appodeal.autoCache & ~adTypes;
        }

        public static void initialize(string appKey, int adTypes, bool hasConsent)
        {
            // The app key is only printed, whereas the real SDK uses it to identify the app.
            Log("initialize " + Names(adTypes) + " consent=" + hasConsent);
            initialized = true;
            types |= adTypes;
            consent = hasConsent;
            Load(adTypes & autoCache);
        }

        public static void cache(int adTypes)
        {
            Log("cache " + Names(adTypes));
            Load(adTypes);
        }

        // Each type asked for answers on the next frame: loaded, or failed when the type was not
        // initialized or tests make loads fail.
        static void Load(int adTypes)
        {
            foreach (int type in new[] { INTERSTITIAL, BANNER, REWARDED_VIDEO })
            {
                if ((adTypes & type) == 0) continue;
                bool ok = initialized && (types & type) != 0 && !failLoadsForTest;
                Engine.NextFrame(() => Loaded(type, ok));
            }
        }

        static void Loaded(int type, bool ok)
        {
            Log((ok ? "loaded " : "failed to load ") + Names(type));
            if (ok) loaded |= type;
            if (type == INTERSTITIAL && interstitialListener != null)
            {
                if (ok) interstitialListener.onInterstitialLoaded(false); else interstitialListener.onInterstitialFailedToLoad();
            }
            else if (type == BANNER && bannerListener != null)
            {
                if (ok) bannerListener.onBannerLoaded(false); else bannerListener.onBannerFailedToLoad();
            }
            else if (type == REWARDED_VIDEO && rewardedListener != null)
            {
                if (ok) rewardedListener.onRewardedVideoLoaded(false); else rewardedListener.onRewardedVideoFailedToLoad();
            }
        }

        public static bool isLoaded(int adTypes)
        {
            return (loaded & adTypes) != 0;
        }

        // A banner shows once initialized; a video or interstitial only when loaded, and showing
        // uses the load up. The listener hears of it on the next frame.
        public static bool show(int adTypes)
        {
            if ((adTypes & (BANNER | BANNER_BOTTOM)) != 0)
            {
                if (!initialized || (types & BANNER) == 0) { Log("show " + Names(adTypes) + " refused: banner not initialized"); return false; }
                Log("show " + Names(adTypes));
                bannerShown = true;
                // Nothing is drawn here; the real SDK puts a banner on the screen.
                Engine.NextFrame(() => { if (bannerShown && bannerListener != null) bannerListener.onBannerShown(); });
                return true;
            }
            int type = (adTypes & loaded & REWARDED_VIDEO) != 0 ? REWARDED_VIDEO : (adTypes & loaded & INTERSTITIAL) != 0 ? INTERSTITIAL : 0;
            if (type == 0) { Log("show " + Names(adTypes) + " refused: not loaded"); return false; }
            Log("show " + Names(type));
            loaded &= ~type;
            Engine.NextFrame(() => Watched(type));
            return true;
        }

        static void Watched(int type)
        {
            if (type == REWARDED_VIDEO && rewardedListener != null)
            {
                rewardedListener.onRewardedVideoShown();
                // The reward is fixed; the real SDK reports the amount and name set up for the
                // app.
                rewardedListener.onRewardedVideoFinished(rewardAmount, rewardName);
                rewardedListener.onRewardedVideoClosed(true);
            }
            else if (type == INTERSTITIAL && interstitialListener != null)
            {
                interstitialListener.onInterstitialShown();
                interstitialListener.onInterstitialClosed();
            }
            if ((autoCache & type) != 0) Load(type);
        }

        public static void hide(int adTypes)
        {
            Log("hide " + Names(adTypes));
            if ((adTypes & (BANNER | BANNER_BOTTOM)) != 0) bannerShown = false;
        }
    }
}
