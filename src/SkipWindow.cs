/*
 * Lets the player spend skips to pass the current level, to jump to a chosen level (skipToLevel)
 * or to jump to the first level of a chosen episode (skipToEpisode). Start reads these fields, so
 * they must be set before it runs; with neither set, the cost is one skip. Start works out
 * requiredSkipsCount from the distance between general level indices, builds pluralized labels,
 * and subscribes to Profile, AdsManager and PurchaseManager events, which OnDestroy removes again.
 * More skips can be earned by watching a rewarded ad or bought with the first product. Each change
 * to the skip count re-runs OnSkipsCountChange, which picks between the active and the disabled
 * skip button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System.Collections;

public class SkipWindow : MaskedWindow
{
	[Space]
	public GameObject skipButton;
	public GameObject disabledSkipButton;

	[Space]
	public Text message;

	public Text skipsCountLabel;
	public Text skipButtonLabel;
	public Text disabledSkipButtonLabel;
	public Text adsButtonLabel;

	[Space]
	public GameObject buyButton;
	public Text buyButtonLabel;
	public GameObject disabledBuyButton;
	public Text disabledBuyButtonLabel;

	[HideInInspector]
	public EpisodeInfo skipToEpisode;
	[HideInInspector]
	public LevelProfile skipToLevel;

	/// <summary>
	/// Number of skips the chosen jump costs; set in Start and compared against Profile.skipsCount.
	/// </summary>
	private int requiredSkipsCount;
	/// <summary>
	/// Game-wide (general) indices; the levels from lastLevelIndex up to but not including
	/// skipToLevelIndex are the ones marked Skipped.
	/// </summary>
	private int skipToLevelIndex;
	private int lastLevelIndex;

	/// <summary>
	/// Skips granted for each completed rewarded ad; fixed at 1 in Start.
	/// </summary>
	private int adsSkipsCount;

	/// <summary>
	/// Set when the ad finishes, so the hide callback can tell a fully watched ad from one closed
	/// early.
	/// </summary>
	private bool adsFinished;

	/// <summary>
	/// Set by OnAdsButtonClick; the rewarded-ad callbacks close this window.
	/// </summary>
	private WaitingWindow waitingWindow;

	protected override void Start ()
	{
		base.Start();

		this.minScale = 3.0f;
		mask.transform.position = skipButton.transform.position;

		EpisodeInfo currentEpisode = Info.episodes[Profile.currentLevelsList.pageIndex];
		string skipsEnding;

		if (skipToEpisode != null)
		{
			lastLevelIndex = Info.GetGeneralLevelIndex(Profile.lastLevel.id);
			LevelIdInfo firstLevel = skipToEpisode.levels[0];
			skipToLevelIndex = Info.GetGeneralLevelIndex(firstLevel.id);
			int episodeIndex = Info.GetEpisodeIndex(skipToEpisode.id);
			// The cost is the gap between target and last level. For example, a last level at
			// general index 10 and an episode starting at 14 give 4 skips, one each for levels 10
			// to 13.
			requiredSkipsCount = skipToLevelIndex - lastLevelIndex;
			string message = string.Format(Strings.Get("SkipWindow_SkipEpisode"), episodeIndex + 1);

			// Picks one of three plural word forms ("one", "two", "five" keys) to match the count.
			skipsEnding = MyUtils.GetNumericEnding(requiredSkipsCount, Strings.Get("Skip_One"), Strings.Get("Skip_Two"), Strings.Get("Skip_Five"));
			if (requiredSkipsCount == 1)
			{
				message += string.Format(Strings.Get("SkipWindow_RequiredSkips_One"), requiredSkipsCount, skipsEnding);
			}
			else
			{
				message += string.Format(Strings.Get("SkipWindow_RequiredSkips_Many"), requiredSkipsCount, skipsEnding);
			}

			this.message.text = message;
		}
		else if (skipToLevel != null)
		{
			lastLevelIndex = Info.GetGeneralLevelIndex(Profile.lastLevel.id);
			skipToLevelIndex = Info.GetGeneralLevelIndex(skipToLevel.id);
			int levelIndex = Info.GetLevelIndexInEpisode(skipToLevel.id);
			requiredSkipsCount = skipToLevelIndex - lastLevelIndex;
			string message = string.Empty;

			// For a level target, the lead-in text has three variants keyed on the cost: exactly
			// 1, exactly 2, or more. levelIndex + 1 is the level's 1-based position inside its
			// episode.
			if (requiredSkipsCount == 1)
			{
				message = string.Format(Strings.Get("SkipWindow_SkipLevel_Zero"), levelIndex + 1);
			}
			else if (requiredSkipsCount == 2)
			{
				message = string.Format(Strings.Get("SkipWindow_SkipLevel_One"), levelIndex + 1);
			}
			else
			{
				message = string.Format(Strings.Get("SkipWindow_SkipLevel_Many"), levelIndex + 1);
			}

			skipsEnding = MyUtils.GetNumericEnding(requiredSkipsCount, Strings.Get("Skip_One"), Strings.Get("Skip_Two"), Strings.Get("Skip_Five"));
			if (requiredSkipsCount == 1)
			{
				message += string.Format(Strings.Get("SkipWindow_RequiredSkips_One"), requiredSkipsCount, skipsEnding);
			}
			else
			{
				message += string.Format(Strings.Get("SkipWindow_RequiredSkips_Many"), requiredSkipsCount, skipsEnding);
			}

			this.message.text = message;
		}
		else
		{
			// With no target, skipping the current level costs exactly one skip.
			requiredSkipsCount = 1;
			message.text = Strings.Get("SkipWindow_SkipCurrent");
		}

		// The third branch never sets skipsEnding, so it is computed here for every case before
		// the button labels use it.
		skipsEnding = MyUtils.GetNumericEnding(requiredSkipsCount, Strings.Get("Skip_One"), Strings.Get("Skip_Two"), Strings.Get("Skip_Five"));
		skipButtonLabel.text = string.Format(Strings.Get("SkipWindow_UseSkips"), requiredSkipsCount, skipsEnding);
		disabledSkipButtonLabel.text = skipButtonLabel.text;

		adsSkipsCount = 1;

		skipsEnding = MyUtils.GetNumericEnding(adsSkipsCount, Strings.Get("Skip_One"), Strings.Get("Skip_Two"), Strings.Get("Skip_Five"));
		adsButtonLabel.text = string.Format(Strings.Get("SkipWindow_GetSkips"), adsSkipsCount, skipsEnding);

		// The buy label shows the skips of consumableRewards[0], while OnBuyButtonClick buys
		// products[0].
		skipsEnding = MyUtils.GetNumericEnding(PurchaseManager.consumableRewards[0].skips, Strings.Get("Skip_One"), Strings.Get("Skip_Two"), Strings.Get("Skip_Five"));
		buyButtonLabel.text = string.Format(Strings.Get("SkipWindow_BuySkips"), PurchaseManager.consumableRewards[0].skips, skipsEnding);
		disabledBuyButtonLabel.text = buyButtonLabel.text;

		Profile.OnSkipsCountChange += OnSkipsCountChange;
		// Called once directly so the count label and button states are correct before the first
		// change event.
		OnSkipsCountChange();

		AdsManager.OnRewardedFailed += OnRewardedFailed;
		AdsManager.OnRewardedShow += OnRewardedShow;
		AdsManager.OnRewardedFinished += OnRewardedFinished;
		AdsManager.OnRewardedHide += OnRewardedHide;

		// If the store is not ready, the buy button is shown disabled until OnPurchaseManagerInit
		// swaps it in; Init is started from here.
		if (!PurchaseManager.isInitialized)
		{
			buyButton.SetActive(false);
			disabledBuyButton.SetActive(true);
			PurchaseManager.OnInit += OnPurchaseManagerInit;
			PurchaseManager.OnInitFail += OnPurchaseManagerInitFail;
			PurchaseManager.Init();
		}
		else
		{
			buyButton.SetActive(true);
			disabledBuyButton.SetActive(false);
		}
		
		// Purchase results are subscribed whether or not the store was already initialized.
		PurchaseManager.OnPurchase += OnPurchase;
		PurchaseManager.OnPurchaseFail += OnPurchaseFail;
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy();

		Profile.OnSkipsCountChange -= OnSkipsCountChange;

		AdsManager.OnRewardedFailed -= OnRewardedFailed;
		AdsManager.OnRewardedShow -= OnRewardedShow;
		AdsManager.OnRewardedFinished -= OnRewardedFinished;
		AdsManager.OnRewardedHide -= OnRewardedHide;

		// Also removed when they were never added or have already removed themselves; removing a
		// delegate that is not present does nothing.
		PurchaseManager.OnInit -= OnPurchaseManagerInit;
		PurchaseManager.OnInitFail -= OnPurchaseManagerInitFail;
		PurchaseManager.OnPurchase -= OnPurchase;
		PurchaseManager.OnPurchaseFail -= OnPurchaseFail;
	}
	#region MY_METHODS

	private void OnSkipsCountChange ()
	{
		string skipsEnding = MyUtils.GetNumericEnding(Profile.skipsCount, Strings.Get("Skip_One"), Strings.Get("Skip_Two"), Strings.Get("Skip_Five"));

		// The checks run in order: zero, then not enough, then exactly one, then many. For
		// example, 1 skip against a cost of 3 shows the NotEnough text, not the One text.
		if (Profile.skipsCount == 0)
		{
			skipsCountLabel.text = Strings.Get("SkipWindow_SkipsCount_Zero");
		}
		else if (Profile.skipsCount < requiredSkipsCount)
		{
			skipsCountLabel.text = string.Format(Strings.Get("SkipWindow_SkipsCount_NotEnough"), Profile.skipsCount);
		}
		else if (Profile.skipsCount == 1)
		{
			skipsCountLabel.text = string.Format(Strings.Get("SkipWindow_SkipsCount_One"), Profile.skipsCount, skipsEnding);
		}
		else
		{
			skipsCountLabel.text = string.Format(Strings.Get("SkipWindow_SkipsCount_Many"), Profile.skipsCount, skipsEnding);
		}

		// Exactly one of the two skip buttons is active at a time, split by the same comparison
		// the click handler uses.
		skipButton.SetActive(Profile.skipsCount >= requiredSkipsCount);
		disabledSkipButton.SetActive(Profile.skipsCount < requiredSkipsCount);
	}

	#endregion

	#region LISTENERS

	public void OnSkipButtonClick ()
	{
		// Repeats the button's condition, so a click without enough skips does nothing.
		if (Profile.skipsCount < requiredSkipsCount) return;

		SoundManager.PlaySoundFX("button_tap");

		// Unsubscribed before skips are subtracted below, so this window stops reacting to count
		// changes while it leaves the scene.
		Profile.OnSkipsCountChange -= OnSkipsCountChange;

		ScenesManager.SetLastTouchPosition(skipButton.transform.position);

		if (skipToEpisode != null)
		{
			// Marks every level from the last reached one up to the target, excluding the target,
			// as Skipped; with indices 10 and 14 that is levels 10, 11, 12 and 13.
			for (int i = lastLevelIndex; i < skipToLevelIndex; i++)
			{
				Profile.currentLevelsList.GetLevel(Info.GetLevelByGeneralIndex(i).id).state = LevelState.Skipped;
			}
			Profile.skipsCount -= requiredSkipsCount;
			// The current level becomes the episode's first level, and pageIndex is then
			// recomputed from the episode that contains it.
			Profile.currentLevel = Profile.currentLevelsList.GetLevel(skipToEpisode.levels[0].id);
			Profile.currentLevelsList.LoadLevelInfo(Profile.currentLevel.id);
			Profile.currentLevelsList.pageIndex = Info.GetEpisodeIndex(Info.GetEpisodeByLevel(Profile.currentLevel.id).id);
			ScenesManager.LoadScene("Level", Profile.currentLevel.info.backgroundColor);
		}
		else if (skipToLevel != null)
		{
			for (int i = lastLevelIndex; i < skipToLevelIndex; i++)
			{
				Profile.currentLevelsList.GetLevel(Info.GetLevelByGeneralIndex(i).id).state = LevelState.Skipped;
			}
			Profile.skipsCount -= requiredSkipsCount;
			Profile.currentLevel = skipToLevel;
			Profile.currentLevelsList.LoadLevelInfo(Profile.currentLevel.id);
			Profile.currentLevelsList.pageIndex = Info.GetEpisodeIndex(Info.GetEpisodeByLevel(Profile.currentLevel.id).id);
			ScenesManager.LoadScene("Level", Profile.currentLevel.info.backgroundColor);
		}
		else
		{
			// With no target, only the current level is skipped and play moves on to
			// Profile.nextLevel; only this branch logs the skip through FBManager.
			FBManager.LogLevelSkipped(Profile.currentLevel.id);
			Profile.currentLevel.state = LevelState.Skipped;
			Profile.skipsCount -= requiredSkipsCount;
			Profile.currentLevel = Profile.nextLevel;
			Profile.currentLevelsList.LoadLevelInfo(Profile.currentLevel.id);
			Profile.currentLevelsList.pageIndex = Info.GetEpisodeIndex(Info.GetEpisodeByLevel(Profile.currentLevel.id).id);
			ScenesManager.LoadScene("Level", Profile.currentLevel.info.backgroundColor);
		}
	}

	/// <summary>
	/// Shows a waiting window before requesting the ad; the rewarded callbacks below close it.
	/// Unlike the skip button, this handler has no guard.
	/// </summary>
	public void OnAdsButtonClick ()
	{
		SoundManager.PlaySoundFX("button_tap");
		waitingWindow = (WaitingWindow) WindowsManager.ShowWindow("WaitingWindow");
		waitingWindow.message.text = Strings.Get("SkipWindow_LoadingAds");
		AdsManager.ShowRewarded();
	}

	/// <summary>
	/// The error dialog waits until the waiting window has fully hidden and then opens after the
	/// end of that frame; the field is cleared at that point.
	/// </summary>
	private void OnRewardedFailed ()
	{
		waitingWindow.OnHideComplete += (Window win) => {
			waitingWindow = null;
			StartCoroutine(ShowRewardedFailedMessage());
		};
		waitingWindow.Close();
	}

	private IEnumerator ShowRewardedFailedMessage ()
	{
		yield return new WaitForEndOfFrame();

		DisableMask();

		MessageDialog dialog = (MessageDialog) WindowsManager.ShowWindow("MessageDialog");
		dialog.message.text = Strings.Get("SkipWindow_ErrorLoadingAds");
		dialog.OnHideComplete += (Window win) => {
			EnableMask();
		};
	}

	private void OnRewardedShow ()
	{
		// Closes the waiting window as soon as the ad appears; the field still holds the
		// reference.
		waitingWindow.Close();
	}

	private void OnRewardedFinished ()
	{
		// The reward is granted when the ad finishes, before it hides; OnRewardedHide then picks
		// which dialog to show from this flag.
		adsFinished = true;
		Profile.skipsCount += adsSkipsCount;
	}

	private void OnRewardedHide ()
	{
		if (adsFinished)
		{
			// Reset so the next ad starts out unfinished; an ad hidden without finishing leads to
			// the viewing-error message.
			adsFinished = false;
			StartCoroutine(ShowGotSkipsDialog());
		}
		else
		{
			StartCoroutine(ShowRewardedClosedMessage());
		}
	}

	private IEnumerator ShowRewardedClosedMessage ()
	{
		// Uses a real-time wait, so the delay still passes when Time.timeScale is zero.
		yield return new WaitForSecondsRealtime(0.1f);

		DisableMask();

		MessageDialog dialog = (MessageDialog) WindowsManager.ShowWindow("MessageDialog");
		dialog.message.text = Strings.Get("SkipWindow_ErrorViewingAds");
		dialog.OnHideComplete += (Window win) => {
			EnableMask();
		};
	}

	private IEnumerator ShowGotSkipsDialog ()
	{
		yield return new WaitForSecondsRealtime(0.1f);

		DisableMask();

		GotSkipsDialog dialog = (GotSkipsDialog) WindowsManager.ShowWindow("GotSkipsDialog");
		// Shows the number of skips earned from one ad.
		dialog.skipsCount = adsSkipsCount;
		dialog.OnHideComplete += (Window win) => {
			EnableMask();
		};
	}

	/// <summary>
	/// An init failure leaves the disabled buy button in place.
	/// </summary>
	private void OnPurchaseManagerInitFail ()
	{
		
	}

	private void OnPurchaseManagerInit ()
	{
		// Removes both init handlers after the first success, so later init events do not reach
		// this window.
		PurchaseManager.OnInit -= OnPurchaseManagerInit;
		PurchaseManager.OnInitFail -= OnPurchaseManagerInitFail;
		
		buyButton.SetActive(true);
		disabledBuyButton.SetActive(false);
	}

	public void OnBuyButtonClick ()
	{
		SoundManager.PlaySoundFX("button_tap");

		// Always buys the first product, identified by its store-specific id.
		PurchaseManager.BuyProduct(PurchaseManager.products[0].definition.storeSpecificId);
	}

	private void OnPurchase (Product product)
	{
		// Looks up the reward by the purchased product's store id; this method only shows the
		// dialog and does not change Profile.skipsCount.
		ProductReward productReward = PurchaseManager.GetReward(product.definition.storeSpecificId);

		DisableMask();

		GotSkipsDialog dialog = (GotSkipsDialog) WindowsManager.ShowWindow("GotSkipsDialog");
		dialog.skipsCount = productReward.skips;
		dialog.OnHideComplete += (Window win) => {
			EnableMask();
		};
	}
	
	private void OnPurchaseFail (Product product)
	{
		
	}

	#endregion
}
