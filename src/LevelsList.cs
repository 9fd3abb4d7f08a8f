/*
 * Builds the level grid for the current episode and routes taps on it. Start clones one of three
 * hidden template items per level, picking the template from the level's lock and progress state,
 * and keeps the clones in levelItems in display order. OnLevelSelect either opens the level or,
 * while switch mode is on, swaps two items so GetJSON can log the new order. Switch mode and
 * selectedItem are shared between OnLevelSelect and OnSwitchButtonClick, and the episode labels
 * are refreshed on every language change until the object is destroyed.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelsList : MonoBehaviour
{
    public Text episodeLabel;
    public Text title;

    [Space]
    public GameObject sourceCompletedLevelItem;
    public GameObject sourceUncompletedLevelItem;
    public GameObject sourceLockedLevelItem;

    [Space]
    public GameObject jsonButton;
    public GameObject switchButton;
    public Text switchLabel;

    EpisodeInfo episodeInfo;

    /// <summary>
    /// Same order as the clones' sibling order under the template's parent; swaps keep the two in
    /// step.
    /// </summary>
    List<LevelItem> levelItems;

    /// <summary>
    /// While true, taps pick and swap items instead of opening levels; selectedItem holds the first
    /// pick until a second tap.
    /// </summary>
    bool switchMode;
    LevelItem selectedItem;

    void Start()
    {
        // Both tool buttons start hidden; nothing here turns them back on.
        jsonButton.SetActive(false);
        switchButton.SetActive(false);

        sourceCompletedLevelItem.SetActive(false);
        sourceUncompletedLevelItem.SetActive(false);
        sourceLockedLevelItem.SetActive(false);

        // The episode comes from the page index of Profile.currentLevelsList, and each level's
        // state is then looked up in that same list by id.
        episodeInfo = Info.episodes[Profile.currentLevelsList.pageIndex];

        levelItems = new List<LevelItem>();

        for(int i = 0; i < episodeInfo.levels.Length; ++i)
        {
            LevelProfile level = Profile.currentLevelsList.GetLevel(episodeInfo.levels[i].id);

            AddLevelItem(i, level);
        }

        Localizing.OnLanguageChange += OnLanguageChange;
        // Called once by hand so the labels are filled before the first language change.
        OnLanguageChange();
    }

    protected virtual void OnDestroy()
    {
        Localizing.OnLanguageChange -= OnLanguageChange;
    }

    protected virtual void OnLanguageChange()
    {
        episodeLabel.text = string.Format(Strings.Get("LevelsList_Episode"), episodeInfo.id);

        string text = episodeInfo.title;
        // The title is shown uppercased as stored in EpisodeInfo, not passed through Strings.
        title.text = text.ToUpper();
    }

    void AddLevelItem(int index, LevelProfile level)
    {
        // Locked is tested first, so a locked level gets the locked template whatever its state;
        // NotStarted and Skipped get the uncompleted one, and every other state the completed one.
        GameObject source = sourceCompletedLevelItem;
        if(Profile.IsLevelLocked(level))
        {
            source = sourceLockedLevelItem;
        }
        else if(level.state == LevelState.NotStarted || level.state == LevelState.Skipped)
        {
            source = sourceUncompletedLevelItem;
        }

        GameObject clone = Instantiate(source);
        clone.name = "LevelItem" + index;
        // Parenting with worldPositionStays false keeps the template's local layout, so clones sit
        // beside the hidden templates.
        clone.transform.SetParent(source.transform.parent, false);
        clone.SetActive(true);

        LevelItem levelItem = clone.GetComponent<LevelItem>();
        levelItem.index = index;
        levelItem.level = level;
        levelItem.OnSelect += OnLevelSelect;
        levelItems.Add(levelItem);
    }

    void OnLevelSelect(LevelItem levelItem)
    {
        if(switchMode)
        {
            if(selectedItem == null)
            {
                selectedItem = levelItem;
                selectedItem.frame.color = Color.red;
            }
            else if(selectedItem == levelItem)
            {
                selectedItem.frame.color = Color.white;
                selectedItem = null;
            }
            else
            {
                // Both indexes are read before removal. Example with [A,B,C,D,E,F], B selected and
                // E tapped: indexes 1 and 4; removing both gives [A,C,D,F]; inserting E at 1 then
                // B at 4 gives [A,E,C,D,B,F].
                int selectedIndex = levelItems.IndexOf(selectedItem);
                int selectIndex = levelItems.IndexOf(levelItem);

                levelItems.Remove(selectedItem);
                levelItems.Remove(levelItem);

                // The item for the lower index must go in first; otherwise the higher index could
                // exceed the shortened list.
                if(selectedIndex < selectIndex)
                {
                    levelItems.Insert(selectedIndex, levelItem);
                    levelItems.Insert(selectIndex, selectedItem);
                }
                else
                {
                    levelItems.Insert(selectIndex, selectedItem);
                    levelItems.Insert(selectedIndex, levelItem);
                }

                // Moving each item to the end in list order makes the hierarchy order, and so the
                // layout, match levelItems.
                for(int i = 0; i < levelItems.Count; ++i)
                {
                    levelItems[i].transform.SetAsLastSibling();
                }

                selectedItem.frame.color = Color.white;
                selectedItem = null;
            }
        }
        else
        {
            // Locked levels open SkipWindow aimed at this level instead of loading it.
            if(Profile.IsLevelLocked(levelItem.level))
            {
                SoundManager.PlaySoundFX("button_tap");

                SkipWindow window = (SkipWindow)WindowsManager.ShowWindow("SkipWindow");
                window.skipToLevel = levelItem.level;
            }
            else
            {
                SoundManager.PlaySoundFX("button_tap");

                Profile.currentLevel = levelItem.level;
                ScenesManager.LoadScene("Level", levelItem.level.info.backgroundColor);
            }
        }
    }

    public void OnSwitchButtonClick()
    {
        switchMode = !switchMode;

        switchLabel.text = switchMode ? "Switch ON" : "Switch OFF";

        // Turning the mode off drops any half-made pick and clears its red frame.
        if(!switchMode && selectedItem != null)
        {
            selectedItem.frame.color = Color.white;
            selectedItem = null;
        }
    }

    public void OnJsonButtonClick()
    {
        string json = GetJSON();

        Debug.Log(json);
    }

    string GetJSON()
    {
        // Builds a fragment of the form "lvs":[ {"id":"…","p":"…"}, … ] in the current display
        // order, with the path taken from Info for each id; with no items it is just the brackets.
        // Values are not escaped.
        string json = "\"lvs\":[\n";

        for(int i = 0; i < levelItems.Count; ++i)
        {
            LevelIdInfo idInfo = Info.GetLevel(levelItems[i].level.id);

            json += "{\"id\":\"" + levelItems[i].level.id + "\",\"p\":\"" + idInfo.path + "\"}";
            if(i == levelItems.Count - 1)
            {
                json += "\n";
            }
            else
            {
                json += ",\n";
            }
        }

        json += "]\n";

        return json;
    }
}
