/*
 * Fits every child camera's orthographic size to the screen's aspect ratio and places four
 * optional bound sprites tinted with the scene fill color. Start colors the bounds and collects
 * the cameras. The Adjust coroutine then sizes the cameras a few frames later and pulls the top
 * and bottom bounds inward by the safe area's insets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelCamerasAdjuster : MonoBehaviour
{
    public SpriteRenderer leftBound;
    public SpriteRenderer rightBound;
    public SpriteRenderer topBound;
    public SpriteRenderer bottomBound;

    [UnityEngine.Space]
    public RectTransform safeArea;

    private Camera[] cameras;

    private float topPadding;
    private float bottomPadding;

    #region Unity events

    private void Start()
    {
        Color fill = ScenesManager.instance.fill.color;
        if (leftBound != null) { leftBound.color = fill; }
        if (rightBound != null) { rightBound.color = fill; }
        if (topBound != null) { topBound.color = fill; }
        if (bottomBound != null) { bottomBound.color = fill; }

        cameras = GetComponentsInChildren<Camera>();
        StartCoroutine(Adjust());
    }

    private IEnumerator Adjust()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        // 1920/1080 = 1.7777778
        // r = Screen.height/Screen.width
        // size = r * 9.6/1.7777778
        float fullHDRatio = 1.7777778f;
        float currentRatio = (float)Screen.height / (float)Screen.width;
        // Holds the visible width at 10.8 world units (2 × 9.6 / 1.7778). For 1080x2340, r =
        // 2.1667 and size = 11.7; for 1080x1920, size is exactly 9.6.
        float size = currentRatio * 9.6f / fullHDRatio;

        // Wider screens, such as 3:4 at size 7.2, are clamped to 8.6, which leaves side margins.
        // The left and right bounds then get a darker tint: a channel of 0.5 squares and scales to
        // 0.2, and a 30% lerp toward that gives 0.41.
        if (size < 8.6f)
        {
            size = 8.6f;

            Color fill = ScenesManager.instance.fill.color;
            fill.r = fill.r * fill.r * 0.8f;
            fill.g = fill.g * fill.g * 0.8f;
            fill.b = fill.b * fill.b * 0.8f;
            fill = Color.Lerp(ScenesManager.instance.fill.color, fill, 0.3f);

            if (leftBound != null) { leftBound.color = fill; }
            if (rightBound != null) { rightBound.color = fill; }
        }

        for (int i = 0; i < cameras.Length; i++)
        {
            cameras[i].orthographicSize = size;
        }

        if (safeArea != null)
        {
            // Anchors are fractions of screen height and the view spans 2 × size units, so
            // anchorMax.y 0.95 at size 10 gives a top padding of 1. Both paddings stay 0 without a
            // safeArea.
            topPadding = (1 - safeArea.anchorMax.y) * size * 2;
            bottomPadding = safeArea.anchorMin.y * size * 2;
        }

        if (topBound != null)
        {
            // Each bound sits 2 units past the visible edge, minus its padding.
            topBound.transform.position = new Vector3(0, size + 2 - topPadding, 0);
        }

        if (bottomBound != null)
        {
            bottomBound.transform.position = new Vector3(0, -(size + 2) + bottomPadding, 0);
        }
    }

    #endregion
}
