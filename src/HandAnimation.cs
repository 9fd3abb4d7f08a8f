/*
 * Loops a hand and a colored point between two positions as a hint. StartAnimation stores the
 * endpoints, tints the point and starts MoveForward; its tween completion calls MoveBackward,
 * whose completion calls MoveForward again, until StopAnimation or OnDestroy kills both tweens.
 * SetUpdate(true) runs every tween on unscaled time, so they keep playing while Time.timeScale is
 * 0.
 */
using UnityEngine;
using DG.Tweening;

public class HandAnimation : MonoBehaviour
{
    public MeshRenderer point;
    public Animator animator;

    private Vector3 fromPos;
    private Vector3 toPos;

    private float pointScale;

    private Tween moveTween;
    private Tween pointScaleTween;

    #region Unity events

    private void Start()
    {
        gameObject.SetActive(false);
        // Remembered so MoveForward can restore the point after MoveBackward has scaled it to
        // zero.
        pointScale = point.transform.localScale.x;
    }

    private void OnDestroy()
    {
        if (moveTween != null)
        {
            moveTween.Kill();
        }
        if (pointScaleTween != null)
        {
            pointScaleTween.Kill();
        }
    }

    #endregion

    #region Public methods

    public void StartAnimation(Vector3 fromPos, Vector3 toPos, Color pointColor)
    {
        this.fromPos = fromPos;
        this.toPos = toPos;

        Material material = new Material(point.material);
        material.name = point.material.name;
        Color color = pointColor;
        color.a = 0.4f;
        material.color = color;
        // Destroys the material instance being replaced, so repeated calls don't accumulate
        // copies.
        Destroy(point.material);
        point.material = material;

        gameObject.SetActive(true);
        MoveForward();
    }

    public void StopAnimation()
    {
        if (moveTween != null)
        {
            moveTween.Kill();
        }
        if (pointScaleTween != null)
        {
            pointScaleTween.Kill();
        }

        gameObject.SetActive(false);
    }

    #endregion

    #region Private methods

    private void MoveForward()
    {
        point.transform.localScale = Vector3.one * pointScale;
        transform.position = fromPos;
        moveTween = transform.DOMove(toPos, 1).SetEase(Ease.InOutCubic).SetDelay(0.5f).SetUpdate(true).OnComplete(MoveBackward);
    }

    private void MoveBackward()
    {
        // The point shrinks to zero over 0.2 s while the hand returns in 1.5 s. The forward move
        // takes 1 s after a 0.5 s pause.
        pointScaleTween = point.transform.DOScale(0, 0.2f).SetUpdate(true).SetEase(Ease.OutCubic);

        transform.position = toPos;
        moveTween = transform.DOMove(fromPos, 1.5f).SetEase(Ease.InOutCubic).SetUpdate(true).OnComplete(MoveForward);
    }

    #endregion
}
