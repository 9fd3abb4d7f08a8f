using UnityEngine;
using DG.Tweening;

/// <summary>
/// A colour point of a level, drawn as a disc; the player drags it onto an area of its colour.
/// </summary>
public class ColorPoint : MonoBehaviour
{
    [HideInInspector]
    public PointInfo info;

    /// <summary>
    /// Where the point rests on the board; a drop that fills nothing sends it back here.
    /// </summary>
    [HideInInspector]
    public Vector3 home;

    public MeshRenderer disc;

    private Tween moveTween;

    public Color fillColor
    {
        // ColorInfo.value follows the colour-blind mode.
        get { return info.color.value; }
    }

    #region Unity events

    private void Start()
    {
        // The hidden template has no info.
        if (info == null)
        {
            return;
        }

        Material material = new Material(disc.material);
        material.name = disc.material.name;
        Color color = fillColor;
        // A point that is not filled is drawn hollow: a faint disc.
        if (!info.isFilled)
        {
            color.a = 0.3f;
        }
        material.color = color;
        disc.material = material;
    }

    private void OnDestroy()
    {
        StopMove();
    }

    #endregion

    #region Public methods

    public void MoveHome()
    {
        StopMove();
        moveTween = transform.DOMove(home, 0.2f).SetEase(Ease.OutCubic).SetUpdate(true).OnComplete(MoveComplete);
    }

    public void StopMove()
    {
        if (moveTween != null)
        {
            moveTween.Kill();
            moveTween = null;
        }
    }

    #endregion

    #region Private methods

    private void MoveComplete()
    {
        moveTween = null;
    }

    #endregion
}
