/*
 * Plays the level-complete sequence. Show waits one second, fades a full-screen image in the scene
 * fill color to opaque and plays a win sound sized by the level's point count. When the fade ends,
 * every area's fill and outline is hidden and the fade image is turned off. Areas that have a fill
 * are then revealed one by one from the last, after which OnComplete is raised.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class WinAnimation : MonoBehaviour
{
    public System.Action OnComplete;

    public Image fade;

    private Tween fadeTween;

    #region Unity events

    private void Start()
    {
        Color fadeColor = ScenesManager.instance.fill.color;
        fadeColor.a = 0;
        // Same color as the scene fill but transparent, so fading alpha to 1 covers the level in
        // that color.
        fade.color = fadeColor;
        fade.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
        if (fadeTween != null) { fadeTween.Kill(); }
    }

    #endregion

    #region Public methods

    public void Show()
    {
        StartCoroutine(ShowFade());
    }

    #endregion

    #region Private methods

    private System.Collections.IEnumerator ShowFade()
    {
        yield return new WaitForSecondsRealtime(1f);

        fade.gameObject.SetActive(true);
        fadeTween = fade.DOFade(1, 0.5f).SetUpdate(true).OnComplete(FadeTweenComplete);
        // Picks the sound by point count: up to 3 very short, 4–6 short, 7–9 middle, 10–12 long,
        // more very long. For example, 8 points plays "win_middle".
        if (Profile.currentLevel.info.points.Length <= 3)
        {
            SoundManager.PlaySoundFX("win_very_short");
        }
        else if (Profile.currentLevel.info.points.Length <= 6)
        {
            SoundManager.PlaySoundFX("win_short");
        }
        else if (Profile.currentLevel.info.points.Length <= 9)
        {
            SoundManager.PlaySoundFX("win_middle");
        }
        else if (Profile.currentLevel.info.points.Length <= 12)
        {
            SoundManager.PlaySoundFX("win_long");
        }
        else
        {
            SoundManager.PlaySoundFX("win_very_long");
        }
    }

    private void FadeTweenComplete()
    {
        fadeTween = null;
        for (int i = 0; i < Level.instance.areas.Count; i++)
        {
            Level.instance.areas[i].HideFillAndOutline();
        }
        fade.gameObject.SetActive(false);

        StartCoroutine(FillAreas());
    }

    private System.Collections.IEnumerator FillAreas()
    {
        // Runs from the last area to the first, 0.2 s apart; areas without a fill are skipped with
        // no wait.
        for (int i = Level.instance.areas.Count - 1; i >= 0; i--)
        {
            if (Level.instance.areas[i].info.hasFill)
            {
                // The fill and its particles start from a randomly chosen vertex of that area's
                // outline.
                Vector3 pos = Level.instance.areas[i].info.fillCoords[Random.Range(0, Level.instance.areas[i].info.fillCoords.Length)];
                Level.instance.areas[i].ShowFill(pos);
                Level.instance.areas[i].ShowParticles(pos);

                Level.instance.areas[i].particles.Play();
                yield return new WaitForSecondsRealtime(0.2f);
            }
        }

        if (OnComplete != null) { OnComplete(); }
    }

    #endregion
}
