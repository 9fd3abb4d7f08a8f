/*
 * Shows the current level's tutorial message in either a top or a bottom container. The container
 * is chosen once in Awake from the static isTopPosition, so that flag must be set before the
 * window is created. Both containers start inactive, transparent and at minScale; the chosen one
 * becomes the base class's container. Start and OnDestroy here do not call their base versions.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TutorialMessageWindow : CenterWindow
{
	public static bool isTopPosition;

	[Space]
	public CanvasGroup topContainer;
	public Text topMessage;

	[Space]
	public CanvasGroup bottomContainer;
	public Text bottomMessage;

	private Text message;

	protected override void Awake ()
	{
		base.Awake();

		topContainer.gameObject.SetActive(false);
		topContainer.alpha = 0;
		topContainer.transform.localScale = Vector3.one * minScale;

		bottomContainer.gameObject.SetActive(false);
		bottomContainer.alpha = 0;
		bottomContainer.transform.localScale = Vector3.one * minScale;

		if (isTopPosition)
		{
			container = topContainer;
			message = topMessage;
		}
		else
		{
			container = bottomContainer;
			message = bottomMessage;
		}
	}

	protected override void Start ()
	{
		Localizing.OnLanguageChange += OnLanguageChange;
		OnLanguageChange();
	}

	protected override void OnDestroy ()
	{
		Localizing.OnLanguageChange -= OnLanguageChange;
	}

	protected virtual void OnLanguageChange ()
	{
		message.text = Profile.currentLevel.info.tutorial.message;
	}
}
