/*
 * Shows a drag hint from a point to where its color belongs. After a few setup frames, and once
 * the points stop moving, it takes the first listed tutorial point still on the level and the
 * first unfilled area of that point's color. It then loops HandAnimation from the point to that
 * area's outline and opens the tutorial message window. Each drop restarts this search; each take
 * stops the animation, closes the window and cancels any search.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialHandChapter : MonoBehaviour
{
    public HandAnimation handAnimation;

    TutorialMessageWindow messageWindow;

    private bool shown;

    #region Unity events

    private void Start()
    {
        Level.OnPointTake += OnPointTake;
        Level.OnPointDrop += OnPointDrop;

        // Starts the first search at once instead of waiting for a drop.
        OnPointDrop(null);
    }

    private void OnDestroy()
    {
        Level.OnPointTake -= OnPointTake;
        Level.OnPointDrop -= OnPointDrop;

        StopAllCoroutines();

        if (messageWindow != null) { messageWindow.OnHideComplete -= MessageHideComplete; messageWindow = null; }
    }

    #endregion

    #region Level events

    private void OnPointTake(ColorPoint point)
    {
        shown = false;
        handAnimation.StopAnimation();
        if (messageWindow != null) { messageWindow.Close(); }
        StopAllCoroutines();
    }

    private void OnPointDrop(ColorPoint point)
    {
        // Unlike the double-tap chapter, every drop starts a new search; no flag ends the chapter.
        StartCoroutine(FindPositions());
    }

    #endregion

    #region Private methods

    private IEnumerator FindPositions()
    {
        //wait after level setup complete
        for (int i = 0; i < 5; i++)
        {
            yield return new WaitForEndOfFrame();
        }

        // Loops until one 0.1 s sample shows that no point moved; each detected move adds another
        // 0.1 s wait.
        while (true)
        {
            List<Vector3> pointPoses = new List<Vector3>();
            for (int i = 0; i < Level.instance.points.Count; i++)
            {
                pointPoses.Add(Level.instance.points[i].transform.position);
            }
            yield return new WaitForSecondsRealtime(0.1f);

            bool isMoving = false;
            for (int i = 0; i < Level.instance.points.Count; i++)
            {
                if (!Level.instance.points[i].transform.position.Equals(pointPoses[i]))
                {
                    isMoving = true;
                    break;
                }
            }

            if (isMoving)
            {
                yield return new WaitForSecondsRealtime(0.1f);
            }
            else
            {
                break;
            }
        }

        if (Level.instance.points.Count > 0)
        {
            ColorPoint point = null;
            int pointIndex = 0;
            do
            {
                point = Level.instance.GetPoint(Profile.currentLevel.info.tutorial.points[pointIndex]);
                if (point == null)
                {
                    pointIndex++;
                }
            } while (pointIndex < Profile.currentLevel.info.tutorial.points.Length && point == null);

            if (point != null)
            {
                Vector3 pointPosition = point.transform.position;
                // Only areas of the point's color are considered, and only the first unfilled one
                // in list order is used.
                List<ColorArea> colorAreas = Level.instance.GetAreasByColor(point.info.colorId);
                ColorArea area = null;
                for (int i = 0; i < colorAreas.Count; i++)
                {
                    if (!colorAreas[i].filled)
                    {
                        area = colorAreas[i];
                        break;
                    }
                }
                // With no unfilled area of that color, no animation or message starts and shown
                // stays false.
                if (area != null)
                {
                    // The hand ends at the outline position of that area nearest the point.
                    Vector3 areaPosition = area.GetNearestOutlinePosition(pointPosition, 1);
                    handAnimation.StartAnimation(pointPosition, areaPosition, point.fillColor);

                    // The window moves to the top if either end of the path lies below y -3.
                    TutorialMessageWindow.isTopPosition = pointPosition.y < -3 || areaPosition.y < -3;
                    shown = true;
                    ShowMessage();
                }
            }
        }
    }

    private void ShowMessage()
    {
        if (Level.instance.points.Count > 0 && messageWindow == null && !string.IsNullOrEmpty(Profile.currentLevel.info.tutorial.message))
        {
            messageWindow = WindowsManager.ShowWindow("TutorialMessageWindow", false) as TutorialMessageWindow;
            messageWindow.transform.SetAsFirstSibling();
            messageWindow.OnHideComplete += MessageHideComplete;
        }
    }

    /// <summary>
    /// Re-opens the message whenever it hides while the hint is active. ShowMessage itself skips
    /// this when no points remain or the message text is empty.
    /// </summary>
    private void MessageHideComplete(Window window)
    {
        messageWindow.OnHideComplete -= MessageHideComplete;
        messageWindow = null;
        if (shown)
        {
            ShowMessage();
        }
    }

    #endregion
}
