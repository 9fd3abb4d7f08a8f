/*
 * Builds the episode menu. Start hides the template item and clones one item per episode of Info,
 * giving each clone its index and wiring it to OnEpisodeSelect. If the episode's first level is
 * locked, selecting it opens the skip window aimed at that episode. Otherwise the levels list
 * opens on that episode's page.
 */
using System.Collections.Generic;
using UnityEngine;

public class EpisodesList : MonoBehaviour
{
    public GameObject sourceEpisodeItem;

    List<EpisodeItem> episodeItems;

    void Start()
    {
        sourceEpisodeItem.SetActive(false);

        episodeItems = new List<EpisodeItem>();

        for(int i = 0; i < Info.episodes.Length; ++i)
        {
            AddEpisodeItem(i);
        }
    }

    void AddEpisodeItem(int index)
    {
        GameObject clone = Instantiate(sourceEpisodeItem);
        clone.name = "EpisodeItem" + index;
        // Passing false keeps the template's local layout under the same parent, so every clone
        // lands in the same list container.
        clone.transform.SetParent(sourceEpisodeItem.transform.parent, false);
        clone.SetActive(true);

        EpisodeItem episodeItem = clone.GetComponent<EpisodeItem>();
        // The index is later used as the levels list's page index when this episode is opened.
        episodeItem.index = index;
        episodeItem.OnSelect += OnEpisodeSelect;
        episodeItems.Add(episodeItem);
    }

    void OnEpisodeSelect(EpisodeItem episodeItem)
    {
        SoundManager.PlaySoundFX("button_tap");

        // An episode is open once its first level is.
        LevelProfile firstLevel = Profile.currentLevelsList.GetLevel(episodeItem.episodeInfo.levels[0].id);
        if(Profile.IsLevelLocked(firstLevel))
        {
            SkipWindow window = (SkipWindow)WindowsManager.ShowWindow("SkipWindow");
            window.skipToEpisode = episodeItem.episodeInfo;
        }
        else
        {
            // The item index stands directly for the page index of currentLevelsList.
            Profile.currentLevelsList.pageIndex = episodeItem.index;
            ScenesManager.SetLastTouchPosition(episodeItem.transform.position);
            ScenesManager.LoadScene("LevelsList", ScenesManager.instance.fill.color);
        }
    }

    public void OnSettingsButtonClick()
    {
        SoundManager.PlaySoundFX("button_tap");

        WindowsManager.ShowWindow("SettingsWindow");
    }
}
