/*
 * Decides whether to show a replay hint on levels "4" through "7". Check tests that level's
 * hard-coded mix of which points GetPoint still finds and where they sit, or whether no points are
 * left while an area is unfilled. It activates the animation object only when one of these holds;
 * on any other level the animation is hidden.
 */
using UnityEngine;

public class ReplayTutorial : MonoBehaviour
{
    public GameObject animation;

    #region Unity events

    private void Start()
    {
        // Stays hidden until Check decides otherwise.
        animation.SetActive(false);
    }

    #endregion

    #region Public methods

    public void Check()
    {
        bool shows = false;

        if (Profile.currentLevel.id == "4")
        {
            ColorPoint point1 = Level.instance.GetPoint("1");
            ColorPoint point2 = Level.instance.GetPoint("2");
            ColorPoint point3 = Level.instance.GetPoint("3");
            ColorPoint point4 = Level.instance.GetPoint("4");
            // Level 4 tests nothing further until GetPoint returns null for both point 3 and point
            // 4.
            if (point3 == null && point4 == null)
            {
                //point 1 not on field
                if (point1 != null && point1.transform.position.y > 0)
                {
                    shows = true;
                }
                //point 2 not on field
                else if (point1 == null && point2 != null && point2.transform.position.y < 0)
                {
                    shows = true;
                }
                //empty zone not filled
                else if (Level.instance.points.Count == 0 && HasUnfilledAreas())
                {
                    shows = true;
                }
            }
        }
        else if (Profile.currentLevel.id == "5")
        {
            ColorPoint point1 = Level.instance.GetPoint("1");
            ColorPoint point2 = Level.instance.GetPoint("2");
            ColorPoint point3 = Level.instance.GetPoint("3");
            // Point 3 is still found after point 2 is gone.
            if (point2 == null && point3 != null)
            {
                shows = true;
            }
            //empty zone not filled
            else if (Level.instance.points.Count == 0 && HasUnfilledAreas())
            {
                shows = true;
            }
        }
        else if (Profile.currentLevel.id == "6")
        {
            ColorPoint point3 = Level.instance.GetPoint("3");
            ColorPoint point4 = Level.instance.GetPoint("4");
            if (point3 == null && point4 != null)
            {
                shows = true;
            }
            //empty zone not filled
            else if (Level.instance.points.Count == 0 && HasUnfilledAreas())
            {
                shows = true;
            }
        }
        else if (Profile.currentLevel.id == "7")
        {
            ColorPoint point2 = Level.instance.GetPoint("2");
            ColorPoint point3 = Level.instance.GetPoint("3");
            if (point2 == null && point3 != null)
            {
                shows = true;
            }
            //empty zone not filled
            else if (Level.instance.points.Count == 0 && HasUnfilledAreas())
            {
                shows = true;
            }
        }

        // Set on every call, so a call where no condition holds hides an animation shown earlier.
        animation.SetActive(shows);
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Returns true at the first unfilled area in Level.instance.areas; an empty list gives false.
    /// </summary>
    private bool HasUnfilledAreas()
    {
        for (int i = 0; i < Level.instance.areas.Count; i++)
        {
            if (!Level.instance.areas[i].filled)
            {
                return true;
            }
        }

        return false;
    }

    #endregion
}
