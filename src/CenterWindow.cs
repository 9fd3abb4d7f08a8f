/*
 * Animates a window in and out at screen center. It fades a background and a container together
 * while scaling the container between minScale and full size, and it reports each stage through
 * the base class dispatch methods. After the hide finishes it destroys itself through
 * WindowsManager.
 */
using UnityEngine;
using DG.Tweening;

public class CenterWindow : Window {

	public CanvasGroup background;
	public CanvasGroup container;

	protected float		showDuration	= 0.2f;
	protected float		hideDuration	= 0.2f;

	protected float		minScale = 0.9f;

	/// <summary>
	/// Starts hidden and shrunk to minScale so the show tween grows the container from 0.9 to 1
	/// while fading alpha from 0 to 1.
	/// </summary>
	protected override void Awake() {
		background.gameObject.SetActive(false);
		background.alpha = 0f;

		container.gameObject.SetActive(false);
		container.alpha = 0f;
		container.transform.localScale = Vector3.one * minScale;
	}

	protected override void ShowWindow(bool immediate = false) {
		DispatchOnShowStart();
		
		background.gameObject.SetActive(true);
		container.gameObject.SetActive(true);

		if (immediate) {
			background.alpha = 1f;
			container.transform.localScale = Vector3.one;
			container.alpha = 1f;
			
			ShowWindowComplete();
		} else {
			// SetUpdate(true) makes the DOTween tweens run on unscaled time, so the window still
			// animates while Time.timeScale is zero.
			background.DOFade(1f, showDuration).SetUpdate(true).SetEase(Ease.OutCubic);

			container.transform.DOScale(Vector3.one, showDuration).SetUpdate(true).SetEase(Ease.OutCubic);
			// All three tweens share showDuration, so only the container fade carries the
			// completion callback.
			container.DOFade(1f, showDuration).SetUpdate(true).SetEase(Ease.OutCubic).OnComplete(ShowWindowComplete);
		}
	}

	protected override void ShowWindowComplete() {
		showComplete = true;

		DispatchOnShowComplete();
	}

	protected override void HideWindow(bool immediate = false) {
		// Cleared before the hide begins, so the window stops counting as fully shown for the
		// whole fade-out.
		showComplete = false;

		DispatchOnHideStart();

		if (immediate) {
			// An immediate hide skips the tweens and destroys the window in the same call.
			HideWindowComplete();
		} else {
			background.DOFade(0f, hideDuration).SetUpdate(true).SetEase(Ease.OutCubic);

			container.transform.DOScale(Vector3.one * minScale, hideDuration).SetUpdate(true).SetEase(Ease.OutCubic);
			container.DOFade(0f, hideDuration).SetUpdate(true).SetEase(Ease.OutCubic).OnComplete(HideWindowComplete);
		}

	}

	protected override void HideWindowComplete() {
		DispatchOnHideComplete();

		WindowsManager.DestroyWindow(this);
	}
}
