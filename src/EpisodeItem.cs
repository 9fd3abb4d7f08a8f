/*
 * Shows one episode row: Start loads the episode at index, subscribes to language changes and
 * fills the labels, and a click hands this item to OnSelect.
 */
using UnityEngine;
using UnityEngine.UI;

public class EpisodeItem : MonoBehaviour
{

    public System.Action<EpisodeItem> OnSelect;

    public Text episodeLabel;
    public Text stateLabel;
    public Text title;

    [HideInInspector]
    public EpisodeInfo episodeInfo;

    [HideInInspector]
    public int index = -1;

    protected virtual void Start()
    {
        // With the default index of -1, nothing is loaded or subscribed.
        if (index < 0) return;

        episodeInfo = Info.episodes[index];

        // Localizing.
        Localizing.OnLanguageChange += OnLanguageChange;
        OnLanguageChange();
    }

    protected virtual void OnDestroy()
	{
		Localizing.OnLanguageChange -= OnLanguageChange;
	}

    protected virtual void OnLanguageChange()
    {
		// The episode id fills the placeholder in the localized format string.
		episodeLabel.text = string.Format (Strings.Get ("EpisodesList_Episode"), episodeInfo.id);
        string text = episodeInfo.title;
        title.text = text.ToUpper ();
    }

    public void OnButtonClick()
    {
        if (OnSelect != null)
            OnSelect(this);
    }

}
