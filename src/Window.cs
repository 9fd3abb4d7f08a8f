/*
 * Base class for windows. Show and Hide check shown, so a repeated call does nothing, and each
 * raises start and complete events around its step. Show can be deferred by a 0.4-second unscaled
 * tween, which Hide kills if it is still pending. The show and hide steps are virtual; here each
 * completes at once. Hiding ends with WindowsManager.DestroyWindow, so a hidden window is
 * destroyed and never reused.
 */
using UnityEngine;

using DG.Tweening;

public class Window : MonoBehaviour
{
	public System.Action<Window> OnCancel;
	public System.Action<Window> OnShowStart;
	public System.Action<Window> OnShowComplete;
	public System.Action<Window> OnHideStart;
	public System.Action<Window> OnHideComplete;

	[HideInInspector]
	public string type;

	#region VARIABLES_BLOCK

	
	private bool mShown;
	public bool shown
	{
		get { return mShown; }
		protected set { mShown = value; }
	}

	protected bool showWindowImmediate;
	/// <summary>
	/// True from show completion until hide starts; OnOutsideClick acts only within that span.
	/// </summary>
	protected bool showComplete;

	private Tweener delayTween;
	private float delayFactor;

	#endregion

	protected virtual void Awake ()
	{
		
	}

	protected virtual void Start ()
	{
		
	}

	protected virtual void OnDestroy ()
	{
		
	}

	public virtual void OnOutsideClick ()
	{
		// An outside click or Escape before the show has completed is ignored; otherwise OnCancel
		// fires before the window closes.
		if (showComplete)
		{
			DispatchOnCancel();
			Close();
		}
	}

	#region DISPATCH_METHODS

	protected void DispatchOnCancel ()
	{
		if (OnCancel != null) OnCancel(this);
	}

	protected void DispatchOnShowStart ()
	{
		if (OnShowStart != null) OnShowStart(this);
	}

	protected void DispatchOnShowComplete ()
	{
		if (OnShowComplete != null) OnShowComplete(this);
	}

	protected void DispatchOnHideStart ()
	{
		if (OnHideStart != null) OnHideStart(this);
	}

	protected void DispatchOnHideComplete ()
	{
		if (OnHideComplete != null) OnHideComplete(this);
	}

	#endregion

	public virtual void Close ()
	{
		// Goes through the manager so the window is also removed from openedWindows, which calling
		// Hide alone would not do.
		WindowsManager.HideWindow(this);
	}

	#region PUBLIC_METHODS

	public void Show (bool immediate = false, bool deferred = false)
	{
		if (shown) return;
		shown = true;

		if (deferred)
		{
			showWindowImmediate = immediate;
			delayFactor = 0;
			// The tween runs delayFactor from 0 to 1 over 0.4 s. SetUpdate(true) makes it ignore
			// Time.timeScale, and only its completion callback matters.
			delayTween = DOTween.To(() => delayFactor, x => delayFactor = x, 1, 0.4f).SetUpdate(true).OnComplete(DeferredShowWindow);
		}
		else
		{
			ShowWindow(immediate);
		}
	}

	public void Hide (bool immediate = false)
	{
		if (!shown) return;
		shown = false;

		// Kills a pending deferred show so the window cannot appear after it has been hidden.
		if (delayTween != null)
		{
			delayTween.Kill();
			delayTween = null;
		}

		HideWindow(immediate);
	}

	#endregion

	#region PROTECTED_METHODS

	private void DeferredShowWindow ()
	{
		delayTween = null;
		ShowWindow(showWindowImmediate);
	}

	protected virtual void ShowWindow (bool immediate = false)
	{
		DispatchOnShowStart();
		
		gameObject.SetActive(true);

		ShowWindowComplete();
	}

	protected virtual void ShowWindowComplete ()
	{
		showComplete = true;
		DispatchOnShowComplete();
	}

	protected virtual void HideWindow (bool immediate = false)
	{
		showComplete = false;
		DispatchOnHideStart();

		HideWindowComplete();
	}

	protected virtual void HideWindowComplete ()
	{
		// OnHideComplete handlers run while the window still exists, before it is destroyed.
		DispatchOnHideComplete();

		WindowsManager.DestroyWindow(this);
	}

	#endregion
}
