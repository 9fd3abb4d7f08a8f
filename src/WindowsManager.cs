/*
 * A persistent singleton that loads window prefabs from Resources by type name and caches one
 * instance per type. It also keeps a list of open windows with the newest last. The static methods
 * forward to the instance, so they work only after Awake has set it. Showing creates or reuses a
 * window, moves it to the end of the list and of its layer, and shows it. Hiding removes it from
 * the list, and the window itself then calls DestroyWindow, which drops it from the cache. Escape
 * is sent to the top window as an outside click.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WindowsManager : MonoBehaviour
{
	public static Action<Window, bool> OnWindowShow = null;
	public static Action<Window, bool> OnWindowHide = null;
	public static Action<bool> OnAllWindowsHide = null;

	public static WindowsManager instance;

	private static bool mShown;
	public static bool shown
	{
		get{ return mShown; }
	}

	public Canvas windowsCanvas;

	public Transform windowsLayer;
	public Transform dialogsLayer;

	private Dictionary<string, Window> windows;
	private List<Window> openedWindows;

	#region UNITY_METHODS

	private void Awake ()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			DestroyImmediate(gameObject);
		}

		windows = new Dictionary<string, Window>();
		openedWindows = new List<Window>();
	}

	private void OnDestroy ()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	private void Update ()
	{
        if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (openedWindows.Count > 0)
			{
				// Only the most recently shown window receives the Escape press.
				openedWindows[openedWindows.Count - 1].OnOutsideClick();
			}
		}
	}

	#endregion

	#region STATIC_METHODS

	public static bool isAllWindowsClosed
	{
		// Counts cached windows, not open ones, so a window that is hidden but not yet destroyed
		// still counts.
		get { return instance.windows.Count == 0; }
	}

	public static bool IsWindowOpened (string type)
	{
		return instance._IsWindowOpened(type);
	}

	public static Window GetOpenedWindow (string type)
	{
		return instance._GetOpenedWindow(type);
	}

	public static int openedWindowsCount
	{
		get { return instance._openedWindowsCount; }
	}

	public static List<Window> GetOpenedWindows ()
	{
		// Returns the live list rather than a copy, so callers see later changes.
		return instance._GetOpenedWindows();
	}

	public static void DestroyWindow (Window window)
	{
		instance._DestroyWindow(window);
	}

	public static Window ShowWindow (string type, bool immediate = false)
	{
		return instance._ShowWindow(type, WindowKind.Window, immediate);
	}

	public static Window ShowDialog (string type, bool immediate = false)
	{
		return instance._ShowWindow(type, WindowKind.Dialog, immediate);
	}

	public static void HideWindow (Window window, bool immediate = false)
	{
		instance._HideWindow(window, immediate);
	}

	public static void HideAllWindows (bool immediate = false)
	{
		instance._HideAllWindows(immediate);
	}

	#endregion

	#region MY_METHODS

	private bool _IsWindowOpened (string type)
	{
		bool res = false;

		for (int i = 0; i < openedWindows.Count; i++)
		{
			if (openedWindows[i].type == type)
			{
				res = true;
				break;
			}
		}

		return res;
	}

	private Window _GetOpenedWindow (string type)
	{
		for (int i = 0; i < openedWindows.Count; i++)
		{
			if (openedWindows[i].type == type)
			{
				return openedWindows[i];
			}
		}
		return null;
	}

	private int _openedWindowsCount
	{
		get { return openedWindows.Count; }
	}

	public List<Window> _GetOpenedWindows ()
	{
		return openedWindows;
	}

	private Window _CreateWindow (string type, WindowKind kind)
	{
		if (windows.ContainsKey(type))
		{
			// Reuses the cached instance, so each type has at most one window.
			return windows[type];
		}

		Transform _parent = null;
		switch (kind)
		{
			case WindowKind.Window: _parent = windowsLayer; break;
			case WindowKind.Dialog: _parent = dialogsLayer; break;
		}

		string prefabName = type;
		// The path is Windows/ followed by the type; for example, ConfirmDialog loads
		// Windows/ConfirmDialog. Passing false to SetParent keeps the prefab's local layout.
		GameObject windowObject = Instantiate(Resources.Load<GameObject>("Windows/" + prefabName));
		windowObject.name = prefabName;
		windowObject.transform.SetParent(_parent, false);

		Window window = windowObject.GetComponent<Window>();
		window.type = type;
		
		windows.Add(type, window);
		
		return window;
	}

	private void _DestroyWindow (Window window)
	{
		// Removing the type from the cache makes the next ShowWindow for it build a fresh
		// instance.
		windows.Remove(window.type);
		Destroy(window.gameObject);
	}

	private Window _ShowWindow (string type, WindowKind kind, bool immediate = false)
	{
		// Always false here, so windows shown by the manager never use the deferred path.
		bool deferred = false;
		Window w = null;

		if (windows.ContainsKey(type))
		{
			w = windows[type];
		}
		else
		{
			w = _CreateWindow(type, kind);
		}

		// A window that is already open moves to the top of the list; Show itself returns early.
		openedWindows.Remove(w);
		openedWindows.Add(w);
		// Placing the window last among its siblings draws it above the others in its layer.
		w.transform.SetAsLastSibling();
		w.Show(immediate, deferred);

		if (OnWindowShow != null) OnWindowShow(w, immediate);

		return w;
	}

	private void _HideWindow (Window window, bool immediate = false)
	{
		// Hide runs first. With the base Window, the object is already passed to Destroy by then,
		// but Unity delays destruction to the end of the frame, so removal by reference still
		// works.
		window.Hide(immediate);

		openedWindows.Remove(window);

		if (OnWindowHide != null) OnWindowHide(window, immediate);
	}

	private void _HideAllWindows (bool immediate = false)
	{
		Window[] _windows = openedWindows.ToArray();

		for (int i = 0; i < _windows.Length; i++)
		{
			// Each window is hidden directly rather than through _HideWindow, so OnWindowHide is
			// not raised for each one; the list is cleared once afterwards.
			_windows[i].Hide(immediate);
		}

		openedWindows.Clear();

		if (OnAllWindowsHide != null) OnAllWindowsHide(immediate);
	}

	#endregion
}
