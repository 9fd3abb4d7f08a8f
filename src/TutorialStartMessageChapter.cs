/*
 * Opens the tutorial message window once, at the bottom position, a few frames after the level
 * starts. It closes the window as soon as a point is taken and never re-opens it after it hides.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialStartMessageChapter : MonoBehaviour
{
    private bool shown;

    TutorialMessageWindow messageWindow;

    #region Unity events

    private void Start()
    {
        Level.OnPointTake += OnPointTake;
        Level.OnPointDrop += OnPointDrop;

        StartCoroutine(ShowMessage());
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
        // A take before the five frames are up cancels the coroutine, so the window never appears.
        shown = false;
        if (messageWindow != null) { messageWindow.Close(); }
        StopAllCoroutines();
    }

    private void OnPointDrop(ColorPoint point)
    {
    }

    #endregion

    #region Private methods

    private IEnumerator ShowMessage()
    {
        //wait after level setup complete
        for (int i = 0; i < 5; i++)
        {
            yield return new WaitForEndOfFrame();
        }

        TutorialMessageWindow.isTopPosition = false;
        shown = true;
        // An empty or null message skips the window, though shown is still set.
        if (!string.IsNullOrEmpty(Profile.currentLevel.info.tutorial.message))
        {
            messageWindow = WindowsManager.ShowWindow("TutorialMessageWindow", false) as TutorialMessageWindow;
            messageWindow.transform.SetAsFirstSibling();
            messageWindow.OnHideComplete += MessageHideComplete;
        }
    }

    private void MessageHideComplete(Window window)
    {
        // Only drops the reference; unlike the other chapters, nothing re-opens the window here.
        messageWindow.OnHideComplete -= MessageHideComplete;
        messageWindow = null;
    }

    #endregion
}
