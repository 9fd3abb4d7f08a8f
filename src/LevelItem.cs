/*
 * Holds a level entry's frame, title and assigned level, and passes itself to the OnSelect handler
 * when its button is clicked.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class LevelItem : MonoBehaviour
{
    public Action<LevelItem> OnSelect;
    public Image frame;
    public Text title;
    [HideInInspector]
    public LevelProfile level;
    [HideInInspector]
    public int index = -1;

    protected virtual void Start()
    {
    }

    public void OnButtonClick()
    {
        // With no handler set, the click is ignored.
        if(OnSelect!=null)
        {
            OnSelect(this);
        }
    }
}
