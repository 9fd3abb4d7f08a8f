/*
 * Covers the screen with a coloured mesh that grows from a point, and shrinks it away again,
 * firing optional callbacks at each phase. Show places the fill at a world point, flattens it to
 * its parent's plane, and scales it from 0 to 500 in 0.4 s; Hide recentres it and scales it back
 * to 0 before deactivating it. The Immediate variants jump to the end state with no tween or
 * callbacks, and showTween holds the running tween so any new call can kill it.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class ScenesFill : MonoBehaviour
{
    public Action OnShowStart;
    public Action OnShowComplete;
    public Action OnHideStart;
    public Action OnHideComplete;

    public MeshRenderer fill;

    [HideInInspector]
    public Color color;

    Tweener showTween;

    public bool shown
    {
        get; private set;
    }

    void Awake()
    {
        fill.gameObject.SetActive(false);
    }

    public void Show(Vector3 pos, Color color)
    {
        if(shown) { return; }

        shown = true;

        if(showTween != null)
        {
            showTween.Kill();
        }

        this.color = color;

        // Reading renderer.material in Unity gives a per-renderer instance, so the replaced one is
        // destroyed rather than left alive when the new coloured copy goes in.
        Material material = new Material(fill.material);
        material.color = color;
        Destroy(fill.material);
        fill.material = material;

        if(OnShowStart != null)
        {
            OnShowStart();
        }

        fill.transform.position = pos;

        // Keeps the tapped x and y but puts the fill at z 0 in its parent.
        fill.transform.localPosition = new Vector3(fill.transform.localPosition.x, fill.transform.localPosition.y, 0f);

        fill.transform.localScale = Vector3.zero;
        fill.gameObject.SetActive(true);

        showTween = fill.transform.DOScale(500f, 0.4f).SetEase(Ease.InCubic).SetUpdate(true).OnComplete(ShowComplete);
    }

    public void ShowImmediate(Color color)
    {
        shown = true;

        if(showTween != null)
        {
            showTween.Kill();
        }

        this.color = color;
        fill.material.color = color;

        fill.transform.localPosition = Vector3.zero;
        fill.transform.localScale = Vector3.one * 500f;
        fill.gameObject.SetActive(true);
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

        // Recentres first, so the fill shrinks toward the parent's origin rather than the tapped
        // point.
        fill.transform.localPosition = Vector3.zero;

        if(OnHideStart != null)
        {
            OnHideStart();
        }

        showTween = fill.transform.DOScale(0f, 0.4f).SetEase(Ease.OutCubic).SetUpdate(true).OnComplete(HideComplete);
    }

    public void HideImmediate()
    {
        shown = false;

        if(showTween != null)
        {
            showTween.Kill();
        }

        fill.gameObject.SetActive(false);
    }

    void HideComplete()
    {
        showTween = null;

        fill.gameObject.SetActive(false);

        if(OnHideComplete != null)
        {
            OnHideComplete();
        }
    }
}
