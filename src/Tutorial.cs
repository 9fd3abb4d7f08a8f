/*
 * At level start, spawns the tutorial chapter prefab that matches the current level's tutorial
 * kind and parents it under this object. Levels without tutorial data get no chapter.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour
{
    #region Unity events

    private void Start()
    {
        // Reset before any chapter runs, because the chapters set this shared static flag from
        // point positions.
        TutorialMessageWindow.isTopPosition = false;
        //create chapter object
        if (Profile.currentLevel.info.tutorial != null)
        {
            GameObject chapter = null;

            // Each case loads a prefab by its Resources path, renames the instance and parents it,
            // keeping its local transform. A kind not listed here creates nothing.
            switch (Profile.currentLevel.info.tutorial.kind)
            {
                case TutorialKind.Hand:
                    {
                        chapter = Instantiate(Resources.Load<GameObject>("Tutorial/TutorialHandChapter"));
                        chapter.name = "HandChapter";
                        chapter.transform.SetParent(transform, false);
                        break;
                    }
                case TutorialKind.StartMessage:
                    {
                        chapter = Instantiate(Resources.Load<GameObject>("Tutorial/TutorialStartMessageChapter"));
                        chapter.name = "StartMessageChapter";
                        chapter.transform.SetParent(transform, false);
                        break;
                    }
                case TutorialKind.DoubleTap:
                    {
                        chapter = Instantiate(Resources.Load<GameObject>("Tutorial/TutorialDoubleTapChapter"));
                        chapter.name = "DoubleTapChapter";
                        chapter.transform.SetParent(transform, false);
                        break;
                    }
            }
        }
    }

    #endregion
}
