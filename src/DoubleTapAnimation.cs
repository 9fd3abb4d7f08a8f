/*
 * Moves this object to a given world position and shows it, or hides it again; it hides itself
 * when Start first runs.
 */
using UnityEngine;
using DG.Tweening;

public class DoubleTapAnimation : MonoBehaviour
{
    private Vector3 pos;

    void Start()
    {
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
    }

    public void StartAnimation(Vector3 pos)
    {
        this.pos = pos;
        transform.position = pos;
        gameObject.SetActive(true);
    }

    public void StopAnimation()
    {
        gameObject.SetActive(false);
    }
}
