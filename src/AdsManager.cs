/*
 * Runs banner, interstitial and rewarded video ads through the Appodeal SDK, but only for players
 * with no recorded purchase. Start reads the purchase flag from PlayerPrefs and starts a Firebase
 * Remote Config fetch of the interstitial interval; for non-buyers it also asks a web service for
 * the player's country. For a listed country, consent comes from a stored answer or from a consent
 * window shown on the first Lobby or Level scene; otherwise consent is set to true. Init runs
 * once, sets up and initializes the SDK and hooks scene and purchase events. FixedUpdate caches an
 * interstitial once the interval has passed, and the next scene load shows it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Firebase.RemoteConfig;
using Firebase.Extensions;
using SimpleJSON;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using UnityEngine.Purchasing;

/// <summary>
/// Implements the three Appodeal listener interfaces, so SDK callbacks arrive on this instance once
/// Init registers it.
/// </summary>
public class AdsManager : MonoBehaviour, IBannerAdListener, IInterstitialAdListener, IRewardedVideoAdListener
{
	//=====================================================================
	public static System.Action OnBannerShow, OnBannerHide;
	public static System.Action OnInterstitialFailed, OnInterstitialShow, OnInterstitialHide;
	public static System.Action OnRewardedFailed, OnRewardedShow, OnRewardedHide, OnRewardedFinished;

	/// <summary>
	/// Passed to Appodeal.initialize in Init.
	/// </summary>
	private static string appKey = "YOUR_APPODEAL_APP_KEY";
	/// <summary>
	/// Minimum seconds of unscaled time between interstitials. It is 180 until PlayerPrefs or
	/// Remote Config supply another value.
	/// </summary>
	private static float interval = 180;
	/// <summary>
	/// Set in Awake and cleared in OnDestroy. The static ChangeAppodealGDPR reads members through
	/// it, so a live AdsManager must exist when that is called.
	/// </summary>
	private static AdsManager instance;
	private const string prefsKey = "HasPurchases";
	private const string intervalKey = "InterstitialInterval";
	/// <summary>
	/// Once true, every banner and interstitial path returns early.
	/// </summary>
	private static bool mHasPurchases;
	private static bool canBeShown = true;
	private string appodealKey = "AppodealGDPR";
	/// <summary>
	/// Static, so they hold for the whole run: a later AdsManager instance skips Start's setup, and
	/// Init's SDK initialization happens at most once.
	/// </summary>
	private static bool started, inited;
	private AppodealWindow appodealWindow;
	/// <summary>
	/// True when the country code from the lookup is in the listed set.
	/// </summary>
	public static bool euCountry { get; private set; }
	/// <summary>
	/// Consent flag passed to Appodeal.initialize. It is saved under appodealKey as 1 or 0 when the
	/// player answers the consent window.
	/// </summary>
	public static bool appodealGdpr { get; private set; }
	
	//=====================================================================
	void Awake()
	{
		instance = this;
	}
	
	//---------------------------------------------------------------------
	void Start()
	{
		if (started) return;
		started = true;

		mHasPurchases = false;
		// With no saved key the flag stays false, so a first launch shows ads.
		if (PlayerPrefs.HasKey(prefsKey))
		{
			mHasPurchases = PlayerPrefs.GetInt(prefsKey) == 1;
		}

		if (!mHasPurchases)
		{
			// Buyers never reach Init, so no SDK setup, callbacks or scene hooks are registered
			// for them.
			StartCoroutine(LoadIpJson());
		}

		// Runs for buyers too; it only updates the interval.
		ReadFirebaseRemoteConfig();
	}
	
	//---------------------------------------------------------------------
	void ReadFirebaseRemoteConfig()
	{
		// Starts from the default, then takes the last saved value, so a failed fetch still leaves
		// a usable interval.
		interval = 180;
		if (PlayerPrefs.HasKey(intervalKey))
		{
			interval = PlayerPrefs.GetFloat(intervalKey);
		}

	  // A cache expiration of TimeSpan.Zero asks for fresh values instead of cached ones.
	  Task fetchTask = FirebaseRemoteConfig.FetchAsync(TimeSpan.Zero);
    // The continuation runs on Unity's main thread, where PlayerPrefs and these static fields may
    // be touched.
    fetchTask.ContinueWithOnMainThread(task =>
    {
			// On a cancelled or faulted fetch the previous interval stays and nothing is saved.
			if (task.IsCanceled || task.IsFaulted)
			{
				return;
			}

	    FirebaseRemoteConfig.ActivateFetched();
			float newInterval = interval;
			try
			{
        // The remote value is in milliseconds and becomes seconds: "120000" gives 120. A missing
        // or unparsable value throws, the exception is swallowed, and the current interval is
        // kept.
        newInterval = float.Parse(FirebaseRemoteConfig.GetValue("interstitial_ads_interval").StringValue) / 1000f;
			}
			catch (Exception)
			{
			}
			interval = newInterval;
	    // Saved, so the next launch starts from the remote value before its own fetch completes.
	    PlayerPrefs.SetFloat(intervalKey, interval);
	  });
	}
	
	//---------------------------------------------------------------------
	IEnumerator LoadIpJson()
	{
		// Fetches the caller's country from a public IP geolocation service as JSON.
		using (WWW www = new WWW("http://ip-api.com/json"))
		{
			yield return www;
			// An empty reply, for example with no network, is handled like a country outside the
			// list: consent is true and Init runs.
			if (!string.IsNullOrEmpty(www.text))
			{
				JSONNode jsonNode = JSON.Parse(www.text);
				string countryCode = jsonNode["countryCode"];
				List<string> countryCodes = new List<string>(new string[]{"AT", "BE", "BG", "HR", "CY", "CZ", "DK", "EE", "FI", "FR", "DE", "GR", "HU", "IE", "IT", "LV", "LT", "LU", "MT", "NL", "PL", "PT", "RO", "SK", "SI", "ES", "SE", "GB"});
				bool onlyTestDevices = false;
				if (countryCodes.Contains(countryCode) || onlyTestDevices)
				{
					euCountry = true;
					// A saved earlier answer initializes at once. With no saved answer, the
					// consent window waits for the first Lobby or Level scene load.
					if (PlayerPrefs.HasKey(appodealKey))
					{
						appodealGdpr = PlayerPrefs.GetInt(appodealKey, 1) == 1;
						Init();
					}
					else
					{
						ScenesManager.OnLoadComplete += OnInitSceneLoad;
					}
				}
				else
				{
					euCountry = false;
					// Outside the listed countries, consent is assumed.
					appodealGdpr = true;
					Init();
				}
			}
			else
			{
				euCountry = false;
				appodealGdpr = true;
				Init();
			}
			
		}
	}
	
	//---------------------------------------------------------------------
	void OnDestroy()
	{
		// Removes every handler so ScenesManager and PurchaseManager stop calling into a destroyed
		// object. Removing a handler that was never added does nothing.
		instance = null;

		ScenesManager.OnLoadComplete -= OnSceneLoad;
		ScenesManager.OnLoadComplete -= OnInitSceneLoad;
		PurchaseManager.OnPurchase -= this.OnPurchase;
	}
	
	//---------------------------------------------------------------------
	private void Init()
	{
		// Reachable from the country lookup and from both consent buttons. The window can also be
		// opened from settings after initialization, so the flag makes the SDK set up only once.
		if (inited) return;
		inited = true;

		// Starts the interval clock, so the first interstitial is cached no sooner than interval
		// seconds after initialization.
		lastInterstitialTime = Time.unscaledTime;
		// Scene loads are where interstitials are shown, and a purchase turns ads off.
		ScenesManager.OnLoadComplete += OnSceneLoad;
		PurchaseManager.OnPurchase += this.OnPurchase;

		// Turns off each listed network before initialize, so the SDK uses only the ones left.
		string[] networkNames = new string[] {"adcolony", "applovin", "chartboost", "flurry", "inmobi", "ironsource", "mobvista", "startapp", "tapjoy", "vungle", "yandex", "openx", "mmedia", "ogury", "avocarrot", "appnext", "mailru", "pubnative", "mopub", "mobileads"};
		for (int i=0; i<networkNames.Length; i++)
		{
			Appodeal.disableNetwork(networkNames[i]);
		}
		Appodeal.disableLocationPermissionCheck();
		Appodeal.disableWriteExternalStoragePermissionCheck();

		Appodeal.setBannerCallbacks(this);
		Appodeal.setInterstitialCallbacks(this);
		Appodeal.setRewardedVideoCallbacks(this);
		// Auto caching is off for interstitials and rewarded video because FixedUpdate and
		// ShowRewarded request caching themselves.
		Appodeal.setAutoCache(Appodeal.INTERSTITIAL, false);
		Appodeal.setAutoCache(Appodeal.REWARDED_VIDEO, false);
		// The consent flag must already be set when this runs, since it is passed to the SDK here.
		Appodeal.initialize(appKey, Appodeal.BANNER | Appodeal.INTERSTITIAL | Appodeal.REWARDED_VIDEO, appodealGdpr);
	}
	
	//=====================================================================
	private void OnNewsLoadComplete()
	{
		// Turns ads off for this session only; nothing is written to PlayerPrefs.
		mHasPurchases = true;
		Appodeal.hide(Appodeal.BANNER);
	}
	
	//---------------------------------------------------------------------
	private void OnInitSceneLoad()
	{
		// Waits for a scene where the consent window can appear, then unsubscribes so the window
		// is shown only once.
		if (ScenesManager.currentScene == "Lobby" || ScenesManager.currentScene == "Level")
		{
			ScenesManager.OnLoadComplete -= OnInitSceneLoad;
			// false marks the window as opened at startup rather than from settings.
			ChangeAppodealGDPR(false);
		}
	}

	//=====================================================================
	public static void ChangeAppodealGDPR(bool fromSettings=true)
	{
		instance.appodealWindow = (AppodealWindow)WindowsManager.ShowWindow("AppodealWindow", false);
		instance.appodealWindow.openFromSettings = fromSettings;
		// Each click handler removes both subscriptions, so only the first answer is handled.
		instance.appodealWindow.OnYes += instance.OnAppodealWindowYesClick;
		instance.appodealWindow.OnNo += instance.OnAppodealWindowNoClick;
	}
	
	//---------------------------------------------------------------------
	private void OnAppodealWindowYesClick()
	{
		appodealWindow.OnYes -= OnAppodealWindowYesClick;
		appodealWindow.OnNo -= OnAppodealWindowNoClick;
		// The answer window waits until the consent window has finished hiding; ShowYesAnswer then
		// removes itself.
		appodealWindow.OnHideComplete += ShowYesAnswer;
		// Cleared, so a later ChangeAppodealGDPR works with a fresh window reference.
		appodealWindow = null;

		appodealGdpr = true;
		// Once the key is saved, later launches skip the window and initialize straight from the
		// country lookup.
		PlayerPrefs.SetInt(appodealKey, appodealGdpr ? 1 : 0);
		// On the first answer this initializes the SDK. After that Init returns early, so a
		// changed answer is only saved and takes effect on a later launch.
		Init();
	}
  
  	//---------------------------------------------------------------------
  	private void ShowYesAnswer(Window window)
  	{
  		window.OnHideComplete -= ShowYesAnswer;

  		AppodealAnswerWindow answerWindow = (AppodealAnswerWindow)WindowsManager.ShowWindow("AppodealAnswerWindow", false);
  		answerWindow.message.text = Strings.Get("Appodeal_AnswerYes");
  	}

	//---------------------------------------------------------------------
	private void OnAppodealWindowNoClick()
	{
		appodealWindow.OnYes -= OnAppodealWindowYesClick;
		appodealWindow.OnNo -= OnAppodealWindowNoClick;
		appodealWindow.OnHideComplete += ShowNoAnswer;
		appodealWindow = null;

		// Declining still initializes the SDK, passing false as consent.
		appodealGdpr = false;
		PlayerPrefs.SetInt(appodealKey, appodealGdpr ? 1 : 0);
		Init();
	}

  	//---------------------------------------------------------------------
  	private void ShowNoAnswer(Window window)
  	{
  		window.OnHideComplete -= ShowNoAnswer;

  		AppodealAnswerWindow answerWindow = (AppodealAnswerWindow)WindowsManager.ShowWindow("AppodealAnswerWindow", false);
  		answerWindow.message.text = Strings.Get("Appodeal_AnswerNo");
  	}

	//=====================================================================
    public static void ShowBanner()
	{
		// Skipped for buyers, before initialization and while already shown, so repeated calls
		// produce a single show request.
		if (mHasPurchases) return;
		if (!inited) return;
		if (mIsBannerShown) return;

		mIsBannerShown = true;
		// The flag is set when the show is requested; OnBannerShow fires later from the
		// onBannerShown callback.
		Appodeal.show(Appodeal.BANNER_BOTTOM);
	}

    //---------------------------------------------------------------------
	public static void HideBanner()
	{
		if (mHasPurchases) return;
		if (!inited) return;
		if (!mIsBannerShown) return;

		mIsBannerShown = false;
		Appodeal.hide(Appodeal.BANNER_BOTTOM);

		// OnBannerHide fires here directly, not from an SDK callback.
		if (OnBannerHide != null) OnBannerHide();
	}

    public void onBannerLoaded(bool precache)
    {
    }

    public void onBannerFailedToLoad()
    {
    }

    public void onBannerShown()
    {
        if (OnBannerShow != null) OnBannerShow();
    }

    public void onBannerClicked() {}

    public void onBannerExpired() {}

    //---------------------------------------------------------------------
    private static bool mIsBannerLoaded, mIsBannerShown;
    public static bool isBannerLoaded { get { return mIsBannerLoaded; } }
    public static bool isBannerShown { get { return mIsBannerShown; } }
    /// <summary>
    /// Scales 50 by the density ratio rounded to an integer: at 480 dpi, 480/160 = 3 gives 150. A
    /// Screen.dpi of 0, which Unity reports when it cannot tell, gives 0.
    /// </summary>
    public static int bannerHeight { get { return 50 * Mathf.RoundToInt(Screen.dpi / 160); } }

    //---------------------------------------------------------------------
	private void OnPurchase(Product product)
	{
		// After a purchase no interstitial is shown again, and the saved flag keeps ads off on
		// later launches.
		ScenesManager.OnLoadComplete -= OnSceneLoad;
		PurchaseManager.OnPurchase -= this.OnPurchase;

		mHasPurchases = true;
		PlayerPrefs.SetInt(prefsKey, 1);

		mIsBannerShown = false;
		// Hides the banner directly, because HideBanner returns early once the purchase flag is
		// set.
		Appodeal.hide(Appodeal.BANNER);
	}
    
    //---------------------------------------------------------------------
    private float lastInterstitialTime;
    /// <summary>
    /// The flags form a cycle: idle, then loading once caching is requested, then loaded while
    /// waiting for a scene load, then shown until the ad is closed or clicked. A new cache request
    /// starts only from idle after the interval has passed.
    /// </summary>
    private bool loadingInterstitial = false;
    private bool interstitialLoaded = false;
    private bool interstitialShown = false;
    
    /// <summary>
    /// Polls every physics step; the flag checks keep at most one cache request outstanding.
    /// </summary>
    void FixedUpdate()
	{
		if (mHasPurchases || !inited) return;

		// Unscaled time keeps the interval running while Time.timeScale is 0.
		float time = Time.unscaledTime;

		// With interval 180 and the last close at 100 s, caching starts at the first step at or
		// after 280 s.
		if (!loadingInterstitial &&
			!interstitialLoaded &&
			!interstitialShown &&
			time - lastInterstitialTime >= interval)
		{
        	loadingInterstitial = true;
        	Appodeal.cache(Appodeal.INTERSTITIAL);
        }
	}
    
    //---------------------------------------------------------------------
	private void OnSceneLoad()
	{
		// Scene loads are the only place an interstitial is shown; the elapsed-time check is
		// repeated here before showing.
		if (mHasPurchases) return;

		float time = Time.unscaledTime;

		if (interstitialLoaded &&
			!interstitialShown &&
			time - lastInterstitialTime >= interval)
		{
        	// The flags change before the show call, so FixedUpdate sees the shown state and does
        	// not cache again.
        	interstitialLoaded = false;
        	interstitialShown = true;
            Appodeal.show(Appodeal.INTERSTITIAL);
        }
	}

    public void onInterstitialLoaded(bool isPrecache)
    {
        loadingInterstitial = false;
        interstitialLoaded = true;
    }

    public void onInterstitialFailedToLoad()
    {
        loadingInterstitial = false;
        interstitialLoaded = false;
        // Resets the clock, so the next cache attempt waits a full interval instead of retrying on
        // every step.
        lastInterstitialTime = Time.unscaledTime;

        if (OnInterstitialFailed != null) OnInterstitialFailed();
    }

    public void onInterstitialShown()
    {
        if (OnInterstitialShow != null) OnInterstitialShow();
    }

    public void onInterstitialClosed()
    {
        // A close ends the shown state and restarts the interval clock.
        interstitialShown = false;
        lastInterstitialTime = Time.unscaledTime;

        if (OnInterstitialHide != null) OnInterstitialHide();
    }

    public void onInterstitialClicked()
    {
        // A click is handled like a close: it ends the shown state, restarts the clock and invokes
        // OnInterstitialHide.
        interstitialShown = false;
        lastInterstitialTime = Time.unscaledTime;

        if (OnInterstitialHide != null) OnInterstitialHide();
    }

    public void onInterstitialExpired() {}

    //---------------------------------------------------------------------
	public static void ShowRewarded() 
	{
		Debug.Log("ShowRewarded");

		// If a video is ready it plays at once. Otherwise caching is requested, and
		// onRewardedVideoLoaded plays the video when it arrives. Neither the purchase flag nor
		// initialization is checked here.
		if (Appodeal.isLoaded(Appodeal.REWARDED_VIDEO))
		{
			Appodeal.show(Appodeal.REWARDED_VIDEO);
		}
		else
		{
			Appodeal.cache(Appodeal.REWARDED_VIDEO);
		}
	}
 
    public void onRewardedVideoLoaded(bool precache) 
    {
        Debug.Log("onRewardedVideoLoaded");

    	// Plays every loaded rewarded video immediately, which completes the cache-then-show path
    	// of ShowRewarded.
    	Appodeal.show(Appodeal.REWARDED_VIDEO);
    }

    public void onRewardedVideoFailedToLoad()
    {
        Debug.Log("onRewardedVideoFailedToLoad");

    	if (OnRewardedFailed != null) OnRewardedFailed();
    }

    public void onRewardedVideoShown() 
	{
        Debug.Log("onRewardedVideoShown");

    	if (OnRewardedShow != null) OnRewardedShow();
	}

    public void onRewardedVideoFinished(double amount, string name) 
    {
        Debug.Log("onRewardedVideoFinished: amount = " + amount + ", name = " + name);

		// The ad view is logged only when the video finishes, before listeners run.
		FBManager.LogAdViewed();
		if (OnRewardedFinished != null) OnRewardedFinished();
	}

    public void onRewardedVideoClosed(bool finished)
    {
        Debug.Log("onRewardedVideoClosed");

    	// Fires on every close, whether or not the video finished; rewards are tied to
    	// OnRewardedFinished instead.
    	if (OnRewardedHide != null) OnRewardedHide();
    }

    public void onRewardedVideoExpired() {}
}
