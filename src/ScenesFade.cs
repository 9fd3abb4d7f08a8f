/*
 * Shows and hides a full-screen colour overlay by tweening its alpha, firing optional callbacks at
 * the start and end of each phase. Show fades alpha to 1 in 0.3 s; Hide first runs a 0.4 s tween
 * of colorFactor, then fades alpha to 0 in 0.4 s and deactivates the image. All tweens ignore time
 * scale, and showTween holds whichever one runs so a new call can kill it.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ScenesFade : MonoBehaviour
{
    public Action OnShowStart;
    public Action OnShowComplete;
    public Action OnHideStart;
    public Action OnHideComplete;

    public Image image;

    Tweener showTween;

    public bool shown
    {
        get; private set;
    }

    /// <summary>
    /// Only alphaFactor reaches the image colour; colorFactor only decides whether Hide runs its
    /// first stage.
    /// </summary>
    float alphaFactor = 0f;
    float colorFactor = 1f;

    void Awake()
    {
        image.gameObject.SetActive(false);
    }

    public void Show(Color color)
    {
        // Repeated Show calls are ignored until Hide; the Immediate variants skip this check.
        if(shown) { return; }

        shown = true;

        if(showTween != null)
        {
            showTween.Kill();
        }

        image.color = color;
        image.gameObject.SetActive(true);

        TweenUpdate();

        if(OnShowStart != null)
        {
            OnShowStart();
        }
        showTween = DOTween.To(delegate () { return alphaFactor; }, delegate (float x) { alphaFactor = x; }, 1f, 0.3f).SetEase(Ease.OutCubic).SetUpdate(true).OnUpdate(TweenUpdate).OnComplete(ShowComplete);
    }

    public void ShowImmediate(Color color)
    {
        shown = true;

        if(showTween != null)
        {
            showTween.Kill();
        }

        image.color = color;
        image.gameObject.SetActive(true);

        alphaFactor = 1f;

        TweenUpdate();
    }

    void TweenUpdate()
    {
        Color color = image.color;
        color.a = alphaFactor;
        image.color = color;
    }

    void ShowComplete()
    {
        showTween = null;

        if(OnShowComplete != null)
        {
            OnShowComplete();
        }
    }

    public void Hide()
    {
        if(!shown) { return; }

        shown = false;

        if(showTween != null)
        {
            showTween.Kill();
        }

        if(OnHideStart != null)
        {
            OnHideStart();
        }

        // colorFactor starts at 1 and nothing raises it again, so only the first Hide runs this
        // 0.4 s stage; later ones go straight to the alpha fade.
        if(colorFactor > 0f)
        {
            showTween = DOTween.To(delegate () { return colorFactor; }, delegate (float x) { colorFactor = x; }, 0f, 0.4f).SetEase(Ease.InCubic).SetUpdate(true).OnUpdate(TweenUpdate).OnComplete(HideImageComplete);
        }
        else
        {
            HideImageComplete();
        }
    }

    public void HideImmediate()
    {
        shown = false;

        if(showTween != null)
        {
            showTween.Kill();
        }

        // Leaves alphaFactor as it was and fires no callbacks.
        image.gameObject.SetActive(false);
    }

    void HideImageComplete()
    {
        showTween = DOTween.To(delegate () { return alphaFactor; }, delegate (float x) { alphaFactor = x; }, 0f, 0.4f).SetEase(Ease.InCubic).SetUpdate(true).OnUpdate(TweenUpdate).OnComplete(HideComplete);
    }

    void HideComplete()
    {
        showTween = null;

        image.gameObject.SetActive(false);

        if(OnHideComplete != null)
        {
            OnHideComplete();
        }
    }
}
