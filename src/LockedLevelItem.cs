/*
 * Displays a locked level entry whose background and icon colors swap once the player's skips
 * reach it. Start stores the original colors and subscribes to the profile's skips-count event,
 * and the handler recomputes the look on every change.
 */
using UnityEngine;
using UnityEngine.UI;

public class LockedLevelItem : LevelItem
{
    public Image background;
    public Image icon;

    Color backColor;
    Color iconColor;

    protected override void Start()
    {
        base.Start();

        if(index < 0) return;

        Profile.currentLevelsList.LoadLevelInfo(level.id);

        title.text = string.Empty;

        // These must be read before the first OnSkipsCountChange call, since the swap reuses them
        // as the fixed original pair.
        backColor = background.color;
        iconColor = icon.color;

        Profile.OnSkipsCountChange += OnSkipsCountChange;
        OnSkipsCountChange();
    }

    void OnDestroy()
    {
        // The event is static, so without this a destroyed item would stay subscribed.
        Profile.OnSkipsCountChange -= OnSkipsCountChange;
    }

    private void OnSkipsCountChange()
    {
        int lastLevelIndex = Info.GetGeneralLevelIndex(Profile.lastLevel.id);
        int levelIndex = Info.GetGeneralLevelIndex(level.id);

        // Example: last level at index 3 with 2 skips gives 3 + 2 >= 5, so level 5 swaps colors
        // and level 6 does not.
        if(lastLevelIndex + Profile.skipsCount >= levelIndex)
        {
            background.color = iconColor;
            icon.color = backColor;
        }
        else
        {
            background.color = backColor;
            icon.color = iconColor;
        }
    }
}
