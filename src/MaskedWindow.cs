/*
 * Base window that reveals its content through a growing mask and hides it by shrinking the mask
 * back. Show scales the mask from minScale to maxScale while the background fades in, then hides
 * the mask; hide reactivates it and reverses both tweens before destroying the window. Subclasses
 * place the mask in Start and on button clicks to pick where the reveal and shrink center.
 * DisableMask and EnableMask swap child materials by name so another window can sit over this one.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class MaskedWindow : Window {

	public CanvasGroup background;

	public Transform mask;

	protected float		showDuration	= 0.3f;
	protected float		hideDuration	= 0.3f;

	protected float		minScale = 2f;
	protected float		maxScale = 50f;

	protected override void Awake() {
		background.gameObject.SetActive(false);
		background.alpha = 0;

		// The mask stays active at minScale from the start, so content is clipped to a small area
		// until the show tween grows it.
		mask.gameObject.SetActive(true);
		mask.localScale = Vector3.one * minScale;
	}

	protected override void ShowWindow(bool immediate = false) {
		DispatchOnShowStart();

		 // Copies the scene fill color onto the background image but keeps the image's own alpha,
		 // so only the hue follows the scene.
		 Image backgr = background.GetComponent<Image>();
		 Color c = ScenesManager.instance.fill.color;
		 c.a = backgr.color.a;
		 backgr.color = c;
		
		background.gameObject.SetActive(true);
		if (immediate) {
			background.alpha = 1;
			// An immediate show leaves the mask at minScale, which is fine because
			// ShowWindowComplete deactivates it.
			ShowWindowComplete();
		} else {
			background.DOFade(1f, showDuration).SetUpdate(true).SetEase(Ease.OutQuad);
			// Grows linearly from 2 to 50 times scale over 0.3 s on unscaled time; the completion
			// callback hangs on this tween, not the fade.
			mask.DOScale(Vector3.one * maxScale, showDuration).SetUpdate(true).SetEase(Ease.Linear).OnComplete(ShowWindowComplete);
		}
	}

	protected override void ShowWindowComplete() {
		showComplete = true;

		// Once fully shown the mask is turned off so it no longer clips.
		mask.gameObject.SetActive(false);

		DispatchOnShowComplete();
	}

	protected override void HideWindow(bool immediate = false) {
		showComplete = false;

		DispatchOnHideStart();

		if (immediate) {
			HideWindowComplete();
		} else {
			// The mask was deactivated after showing, so it must be reactivated before it can
			// shrink back to minScale.
			mask.gameObject.SetActive(true);

			background.DOFade(0f, hideDuration).SetUpdate(true).SetEase(Ease.InQuad);
			mask.DOScale(Vector3.one * minScale, hideDuration).SetUpdate(true).SetEase(Ease.OutQuad).OnComplete(HideWindowComplete);
		}

	}

	protected override void HideWindowComplete() {
		DispatchOnHideComplete();

		WindowsManager.DestroyWindow(this);
	}

	/// <summary>
	/// Replaces every child material named UIMasked or UIMaskedText with a fresh UI/Default
	/// material named DisableMask, so those elements stop using the masked shaders.
	/// </summary>
	public void DisableMask()
	{
		Shader shader = Shader.Find("UI/Default");
		Image[] images = GetComponentsInChildren<Image>();
		for (int i = 0; i < images.Length; i++)
		{
			if (images[i].material.name == "UIMasked")
			{
				Material newMaterial = new Material(shader);
				newMaterial.name = "DisableMask";
				images[i].material = newMaterial;
			}			
		}

		Text[] texts = GetComponentsInChildren<Text>();
		for (int i = 0; i < texts.Length; i++)
		{
			if (texts[i].material.name == "UIMaskedText")
			{
				Material newMaterial = new Material(shader);
				newMaterial.name = "DisableMask";
				texts[i].material = newMaterial;
			}
		}
	}

	/// <summary>
	/// Reverses DisableMask by matching the DisableMask name, so only elements switched by it get
	/// new masked-shader materials back.
	/// </summary>
	public void EnableMask()
	{
		Shader shader = Shader.Find("Custom/UI Masked");
		Image[] images = GetComponentsInChildren<Image>();
		for (int i = 0; i < images.Length; i++)
		{
			if (images[i].material.name == "DisableMask")
			{
				Material newMaterial = new Material(shader);
				newMaterial.name = "UIMasked";
				images[i].material = newMaterial;
			}			
		}

		shader = Shader.Find("Custom/UI Masked Text");
		Text[] texts = GetComponentsInChildren<Text>();
		for (int i = 0; i < texts.Length; i++)
		{
			if (texts[i].material.name == "DisableMask")
			{
				Material newMaterial = new Material(shader);
				newMaterial.name = "UIMaskedText";
				texts[i].material = newMaterial;
			}
		}
	}
}
