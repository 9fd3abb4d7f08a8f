/*
 * Points out a double-tap target. After each drop it waits until no point moves between samples
 * taken 0.1 s apart. It then finds the first of the tutorial's listed points still on the level,
 * plays DoubleTapAnimation there and opens the tutorial message window. Taking a point stops the
 * animation, closes the window and cancels the search; a point blow does the same and ends the
 * chapter for good.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialDoubleTapChapter : MonoBehaviour
{
    public DoubleTapAnimation doubleTapAnimation;

    TutorialMessageWindow messageWindow;

    private bool shown;
    /// <summary>
    /// Set only by OnPointBlow; once it is set, drops no longer start a search.
    /// </summary>
    private bool finished;

    #region Unity events

    private void Start()
    {
        Level.OnPointTake += OnPointTake;
        Level.OnPointDrop += OnPointDrop;
        Level.OnPointBlow += OnPointBlow;

        // Runs the drop handler once at start, so the hint appears without waiting for a first
        // drop.
        OnPointDrop(null);
    }

    private void OnDestroy()
    {
        Level.OnPointTake -= OnPointTake;
        Level.OnPointDrop -= OnPointDrop;
        Level.OnPointBlow -= OnPointBlow;

        StopAllCoroutines();

        if (messageWindow != null) { messageWindow.OnHideComplete -= MessageHideComplete; messageWindow = null; }
    }

    #endregion

    #region Level events

    private void OnPointTake(ColorPoint point)
    {
        shown = false;
        doubleTapAnimation.StopAnimation();
        if (messageWindow != null) { messageWindow.Close(); }
        // Also cancels a FindPositions search still running, so it can't start the animation after
        // the take.
        StopAllCoroutines();
    }

    private void OnPointDrop(ColorPoint point)
    {
        if (!finished)
        {
            StartCoroutine(FindPositions());
        }
    }

    private void OnPointBlow(ColorPoint point)
    {
        finished = true;
        OnPointTake(point);
    }

    #endregion

    #region Private methods

    private IEnumerator FindPositions()
    {
        yield return new WaitForSecondsRealtime(0.2f);

        // Samples every point's position, waits 0.1 s and compares. Any exact change counts as
        // movement and adds another 0.1 s wait before sampling again.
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
            // Tries the tutorial's point ids in order and keeps the first one GetPoint finds. If
            // none is found, point stays null and nothing is shown.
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
                doubleTapAnimation.StartAnimation(pointPosition);

                // A target below y -3 asks the message window to take the top position.
                TutorialMessageWindow.isTopPosition = pointPosition.y < -3;
                shown = true;
                ShowMessage();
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
    /// Re-opens the window if it hides while the hint is still shown. A take sets shown to false
    /// first, so closing it there doesn't re-open it.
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
