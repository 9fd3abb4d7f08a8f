using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Kept across scenes. A scene change covers the screen with the fill (from the last touch) or the
/// fade, loads the scene, closes every window once the old scene is gone, uncovers it and raises
/// OnLoadComplete once.
/// </summary>
public class ScenesManager : MonoBehaviour
{
    public static Action OnLoadComplete;

    public static ScenesManager instance;

    public static string currentScene
    {
        get; private set;
    }

    public ScenesFade fade;
    public ScenesFill fill;

    static Vector3 lastTouchPosition;

    string loadingScene;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }

    public static void SetLastTouchPosition(Vector3 position)
    {
        lastTouchPosition = position;
    }

    public static void LoadScene(string name)
    {
        // A change already under way is finished first; a second request is dropped.
        if(instance.loadingScene != null) { return; }

        instance.loadingScene = name;
        instance.fade.OnShowComplete = instance.ShowComplete;
        instance.fade.Show(instance.fill.color);
    }

    public static void LoadScene(string name, Color color)
    {
        if(instance.loadingScene != null) { return; }

        instance.loadingScene = name;
        instance.fill.OnShowComplete = instance.ShowComplete;
        instance.fill.Show(lastTouchPosition, color);
    }

    void ShowComplete()
    {
        fade.OnShowComplete = null;
        fill.OnShowComplete = null;

        SceneManager.LoadScene(loadingScene);
        currentScene = loadingScene;

        // The new scene is built at the end of this frame; the windows close and the cover lifts
        // from the next one, when the old scene's objects no longer react to them.
        StartCoroutine(HideCover());
    }

    System.Collections.IEnumerator HideCover()
    {
        yield return null;

        WindowsManager.HideAllWindows(true);

        fade.OnHideComplete = HideComplete;
        fill.OnHideComplete = HideComplete;
        fade.Hide();
        fill.Hide();
    }

    void HideComplete()
    {
        fade.OnHideComplete = null;
        fill.OnHideComplete = null;
        loadingScene = null;

        if(OnLoadComplete != null)
        {
            OnLoadComplete();
        }
    }
}
