/*
 * Runs the title screen: loads the logo level, fills its colour areas one after another, then
 * fades in the slogan and company text, and offers the play, about, more-games and quit actions.
 * Start makes the logo the current level, builds an area per AreaInfo from a hidden template, and
 * starts the FillAreas coroutine, which ends by starting the slogan tween. House ads are shown at
 * most once per run through a static flag. OnDestroy stops the coroutines and the tween so none of
 * them runs after the scene is gone.
 */
using DG.Tweening;
using DG.Tweening.Core;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Lobby : MonoBehaviour
{
    /// <summary>
    /// Static, so it survives reloading this scene; the ads coroutine starts only on the first
    /// Start.
    /// </summary>
    static bool houseAdsShown = false;

    public Camera backCamera;

    [HideInInspector]
    public List<ColorArea> areas;

    public GameObject sourceArea;

    public TextMesh slogan;
    public TextMesh company;

    [Space]
    public GameObject playButton;
    public GameObject aboutButton;

    float sloganFactor;
    Tween sloganTween;

    void Start()
    {
        sourceArea.SetActive(false);

        company.text = Strings.Get("Company");
        slogan.text = Strings.Get("Slogan");

        sloganFactor = 0f;
        // With the factor at 0 this hides both texts until the fade-in.
        UpdateSlogan();

        // Starts from an empty id; info is replaced only when the logo resource loads.
        LevelProfile level = new LevelProfile(string.Empty);

        TextAsset jsonAsset = Resources.Load<TextAsset>("Levels/Logo/logo");
        if(jsonAsset != null)
        {
            JSONNode json = JSON.Parse(jsonAsset.ToString());

            LevelInfo info = new LevelInfo("Levels/Logo", json);
            level.info = info;
        }

        // Set before the areas are created, and the camera background is taken from this level's
        // colour.
        Profile.currentLevel = level;

        backCamera.backgroundColor = Profile.currentLevel.info.backgroundColor;

        areas = new List<ColorArea>();

        for(int i = 0; i < level.info.areas.Length; ++i)
        {
            AddArea(Profile.currentLevel.info.areas[i]);
        }

        StartCoroutine(FillAreas());

        if(!houseAdsShown)
        {
            houseAdsShown = true;
            StartCoroutine(ShowHouseAds());
        }
    }

    void OnDestroy()
    {
        StopAllCoroutines();

        if(sloganTween != null)
        {
            sloganTween.Kill();
        }
    }

    IEnumerator ShowHouseAds()
    {
        // Waits a frame so objects in the scene exist before searching by tag.
        yield return new WaitForEndOfFrame();
		string firebaseStorageUri = "gs://houseads.example/interstitial_house_ads";
        GameObject go = GameObject.FindGameObjectWithTag("interstitial_house_ads");
        InterstitialHouseAds houseAds = go.GetComponent <InterstitialHouseAds> ();
		houseAds.Init (firebaseStorageUri);
		// Polls every 0.2 s of real time until initialization finishes, shows one ad and stops.
		while (true) {
			yield return new WaitForSecondsRealtime (0.2f);
			if (houseAds.IsInitialized ()) {
				houseAds.showAd ();
				break;
			}
		}
    }

    ColorArea AddArea(AreaInfo info)
    {
        GameObject clone = Instantiate(sourceArea);
        clone.name = "Area" + info.id;
        clone.transform.SetParent(sourceArea.transform.parent, false);
        clone.SetActive(true);

        ColorArea area = clone.GetComponent<ColorArea>();
        area.info = info;

        areas.Add(area);

        return area;
    }

    IEnumerator FillAreas()
    {
        SoundManager.PlaySoundFX("win_middle");

        yield return new WaitForSecondsRealtime(0.75f);

        for(int i = 0; i < areas.Count; ++i)
        {
            // Areas without a fill are skipped without a pause.
            if(areas[i].info.hasFill)
            {
                // Each fill starts at a random point from its fillCoords. Example timing with 4
                // filled areas: 0.75 s, then 4 × 0.15 s, then 0.5 s, so the slogan starts at 1.85
                // s and is fully shown at 2.85 s.
                Vector3 pos = areas[i].info.fillCoords[UnityEngine.Random.Range(0, areas[i].info.fillCoords.Length)];

                areas[i].fillDurationFactor = 1f;
                areas[i].ShowFill(pos);
                areas[i].ShowParticles(pos);

                yield return new WaitForSecondsRealtime(0.15f);
            }
        }

        yield return new WaitForSecondsRealtime(0.5f);

        ShowSlogan();
    }

    void ShowSlogan()
    {
        // Tweens sloganFactor from 0 to 1 over one second, ignoring time scale, and applies it
        // through UpdateSlogan on every step.
        sloganTween = DOTween.To(delegate () { return sloganFactor; }, delegate (float x) { sloganFactor = x; }, 1f, 1f).SetUpdate(true).OnUpdate(UpdateSlogan).OnComplete(ShowSloganComplete);
    }

    void UpdateSlogan()
    {
        Color color = slogan.color;

        color.a = sloganFactor;

        slogan.color = color;
        // The company text takes the slogan's colour, so both share its RGB and alpha.
        company.color = color;
    }

    void ShowSloganComplete()
    {
        sloganTween = null;
    }

    public void OnPlayButtonClick()
    {
        SoundManager.PlaySoundFX("button_tap");

        Profile.currentLevelsList = Profile.preset;
        ScenesManager.LoadScene("EpisodesList");
    }

    public void OnAboutButtonClick()
    {
        SoundManager.PlaySoundFX("button_tap");

        ScenesManager.SetLastTouchPosition(aboutButton.transform.position);

        ScenesManager.LoadScene("About");
    }

    public void OnOurGamesButtonClick()
    {
        SoundManager.PlaySoundFX("button_tap");

        Application.OpenURL(Settings.moreGamesUrl);
    }

    public void OnPlayServicesButtonClick()
    {
        SoundManager.PlaySoundFX("button_tap");
    }

    void Update()
    {
        // Only when no window is open, so Escape does not stack a quit prompt over another window.
        if(Input.GetKeyDown(KeyCode.Escape) && WindowsManager.openedWindowsCount == 0)
        {
            ConfirmDialog window = (ConfirmDialog)WindowsManager.ShowWindow("ConfirmDialog");
            window.message = Strings.Get("QuitGame_Message");
            // The dialog stays open on Yes; the app quits instead.
            window.closeOnYes = false;
            window.OnYes += () =>
                {
                    Application.Quit();
                };
        }
    }
}
