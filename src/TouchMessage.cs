/*
 * Fades a message group in from transparent over one second on unscaled time. Show waits one
 * second before the fade; ShowAgain starts it immediately.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TouchMessage : MonoBehaviour
{
    public CanvasGroup content;
    public Text label;

    #region Unity events

    private void Start()
    {
        // Starts transparent; only the fade methods raise it.
        content.alpha = 0;
    }

    #endregion

    #region Public methods

    public void Show()
    {
        content.DOFade(1, 1).SetDelay(1).SetEase(Ease.OutCubic).SetUpdate(true).OnComplete(OnShowComplete);
    }

    public void ShowAgain()
    {
        content.DOFade(1, 1).SetEase(Ease.OutCubic).SetUpdate(true).OnComplete(OnShowComplete);
    }

    #endregion

    #region Private methods

    private void OnShowComplete()
    {
    }

    #endregion
}
