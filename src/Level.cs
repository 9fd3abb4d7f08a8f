/*
 * Runs one level scene. Start clones the hidden area and point templates for the current level and
 * sets points that have a parent aside in waitingPoints. Update turns mouse input into taking,
 * dragging and dropping the nearest point. A drop on the topmost unfilled area of the point's
 * colour fills that area and its linked areas and removes the point, while a double tap on a point
 * with children releases them onto the board. After a fill, CheckWin looks for the win; once the
 * win animation ends, the next touch loads the next level.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The Level scene: builds the current level's areas and points, lets the player drag points onto
/// areas of their colour and burst points that hold others, and runs the win.
/// </summary>
public class Level : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. OnDestroy clears it only while it still refers to this object, so a newer
    /// Level that has already set itself keeps its own instance.
    /// </summary>
    public static Level instance;

    /// <summary>
    /// These are raised after a take, after every drop (whether it filled an area or sent the point
    /// home) and after a burst. On a filling drop or a burst, Destroy has already been called on
    /// the point.
    /// </summary>
    public static System.Action<ColorPoint> OnPointTake;
    public static System.Action<ColorPoint> OnPointDrop;
    public static System.Action<ColorPoint> OnPointBlow;

    public GameObject sourceColorArea;
    public GameObject sourceColorPoint;

    [Space]
    public WinAnimation winAnimation;
    public ReplayTutorial replayTutorial;
    public TouchMessage touchMessage;

    /// <summary>
    /// The points on the board; a point waiting inside its parent is not among them.
    /// </summary>
    [HideInInspector]
    public List<ColorPoint> points;
    [HideInInspector]
    public List<ColorArea> areas;

    // A point is picked by the nearest touch within this many world units.
    private const float pickRadius = 0.6f;
    /// <summary>
    /// Measured in unscaled seconds between two downs on the same point.
    /// </summary>
    private const float doubleTapTime = 0.3f;

    private Camera levelCamera;

    /// <summary>
    /// Points that have a parent stay hidden and off the board until Blow releases them.
    /// </summary>
    private List<ColorPoint> waitingPoints;
    /// <summary>
    /// The point being dragged, or null while nothing is held.
    /// </summary>
    private ColorPoint takenPoint;

    private ColorPoint lastTapPoint;
    private float lastTapTime;

    /// <summary>
    /// won is set once by CheckWin and winComplete when the win animation ends. leaving is set when
    /// the next level starts loading, so a second touch cannot load it again.
    /// </summary>
    private bool won;
    private bool winComplete;
    private bool leaving;

    #region Unity events

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        sourceColorArea.SetActive(false);
        sourceColorPoint.SetActive(false);

        LevelProfile level = Profile.currentLevel;
        // Only a fresh level moves to OPENED; on replay, a skipped or completed level keeps its
        // state.
        if (level.state == LevelState.NotStarted)
        {
            level.state = LevelState.OPENED;
        }

        levelCamera = Camera.main;
        levelCamera.backgroundColor = level.info.backgroundColor;

        areas = new List<ColorArea>();
        for (int i = 0; i < level.info.areas.Length; i++)
        {
            AddArea(level.info.areas[i]);
        }

        points = new List<ColorPoint>();
        waitingPoints = new List<ColorPoint>();
        for (int i = 0; i < level.info.points.Length; i++)
        {
            PointInfo info = level.info.points[i];
            ColorPoint point = AddPoint(info);

            // A point with a parent waits hidden inside it until the parent bursts.
            if (string.IsNullOrEmpty(info.parentId))
            {
                points.Add(point);
            }
            else
            {
                // If the parent is missing from the level, the child keeps its own coordinates as
                // home but still waits hidden.
                PointInfo parent = level.info.GetPoint(info.parentId);
                if (parent != null)
                {
                    point.home = new Vector3(parent.x, parent.y, 0);
                    point.transform.position = point.home;
                }
                point.gameObject.SetActive(false);
                waitingPoints.Add(point);
            }
        }

        // Undone in OnDestroy.
        winAnimation.OnComplete += OnWinAnimationComplete;

        AdsManager.ShowBanner();
    }

    private void OnDestroy()
    {
        AdsManager.HideBanner();

        if (winAnimation != null) { winAnimation.OnComplete -= OnWinAnimationComplete; }

        if (instance == this)
        {
            instance = null;
        }
    }

    private void Update()
    {
        // Any open window other than the tutorial message swallows all input, including the touch
        // that moves on after a win.
        if (IsTouchBlocked())
        {
            return;
        }

        // z is set to 0 so that distances to points, which sit at z 0, are measured in the board
        // plane.
        Vector3 touch = GetTouchPosition();

        if (won)
        {
            // Once won, only the touch after the win animation counts: it goes on.
            if (winComplete && !leaving && Input.GetMouseButtonDown(0))
            {
                GoToNextLevel(touch);
            }
            return;
        }

        // Down, hold and up are checked in this order within one frame. A down only takes a point,
        // so a tap whose down and up land in the same frame takes the point and drops it at once.
        if (Input.GetMouseButtonDown(0))
        {
            TouchDown(touch);
        }
        else if (takenPoint != null && Input.GetMouseButton(0))
        {
            takenPoint.transform.position = touch;
        }

        // This is a separate check, not an else branch, so the drop still runs in the frame of the
        // down.
        if (takenPoint != null && Input.GetMouseButtonUp(0))
        {
            Drop(touch);
        }
    }

    #endregion

    #region Public methods

    public ColorPoint GetPoint(string id)
    {
        for (int i = 0; i < points.Count; i++)
        {
            // Only points on the board are searched; waiting children are not found.
            if (points[i].info.id == id)
            {
                return points[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The areas with fill of that colour, in level order.
    /// </summary>
    public List<ColorArea> GetAreasByColor(string colorId)
    {
        List<ColorArea> result = new List<ColorArea>();
        for (int i = 0; i < areas.Count; i++)
        {
            if (areas[i].info.hasFill && areas[i].info.colorId == colorId)
            {
                result.Add(areas[i]);
            }
        }
        return result;
    }

    public void OnPauseButtonClick()
    {
        SoundManager.PlaySoundFX("button_tap");

        WindowsManager.ShowWindow("PauseWindow");
    }

    public void OnReplayButtonClick()
    {
        SoundManager.PlaySoundFX("button_tap");

        // Replay reloads the Level scene with the same current level.
        ScenesManager.LoadScene("Level", Profile.currentLevel.info.backgroundColor);
    }

    #endregion

    #region Private methods

    private ColorArea AddArea(AreaInfo info)
    {
        ColorArea area = Clone(sourceColorArea, "Area" + info.id).GetComponent<ColorArea>();
        area.info = info;

        areas.Add(area);

        return area;
    }

    private ColorPoint AddPoint(PointInfo info)
    {
        ColorPoint point = Clone(sourceColorPoint, "Point" + info.id).GetComponent<ColorPoint>();
        point.info = info;
        // home starts at the level's coordinates; Start moves a child's home onto its parent's
        // position.
        point.home = new Vector3(info.x, info.y, 0);
        point.transform.position = point.home;

        return point;
    }

    /// <summary>
    /// A shown copy of a hidden template, beside it.
    /// </summary>
    private GameObject Clone(GameObject source, string name)
    {
        GameObject clone = Instantiate(source);
        clone.name = name;
        // Passing false keeps the template's local transform under the same parent; points are
        // then placed by setting their position.
        clone.transform.SetParent(source.transform.parent, false);
        clone.SetActive(true);

        return clone;
    }

    /// <summary>
    /// Touches count only while no window other than the tutorial message is open.
    /// </summary>
    private bool IsTouchBlocked()
    {
        List<Window> windows = WindowsManager.GetOpenedWindows();
        for (int i = 0; i < windows.Count; i++)
        {
            if (windows[i].type != "TutorialMessageWindow")
            {
                return true;
            }
        }
        return false;
    }

    private Vector3 GetTouchPosition()
    {
        Vector3 pos = levelCamera.ScreenToWorldPoint(Input.mousePosition);
        pos.z = 0;
        return pos;
    }

    private ColorPoint FindPoint(Vector3 pos)
    {
        ColorPoint nearest = null;
        // Starting at pickRadius limits the search to points within 0.6 units. Because the test is
        // <=, a later point at an equal distance wins. For points 0.5 and 0.3 away, the 0.3 one is
        // picked; with none within 0.6, the result is null.
        float nearestDistance = pickRadius;
        for (int i = 0; i < points.Count; i++)
        {
            float distance = Vector3.Distance(points[i].transform.position, pos);
            if (distance <= nearestDistance)
            {
                nearestDistance = distance;
                nearest = points[i];
            }
        }
        return nearest;
    }

    private void TouchDown(Vector3 touch)
    {
        ColorPoint point = FindPoint(touch);
        if (point == null)
        {
            return;
        }

        // The second down on the same point within the double tap time bursts it, if it holds
        // others.
        bool doubleTap = point == lastTapPoint && Time.unscaledTime - lastTapTime <= doubleTapTime;
        lastTapPoint = point;
        lastTapTime = Time.unscaledTime;

        if (doubleTap && HasChildren(point))
        {
            // Cleared so that a third quick down cannot pair with this one.
            lastTapPoint = null;
            Blow(point);
            return;
        }

        takenPoint = point;
        // Stops any MoveHome tween, which would otherwise pull the point back while it is dragged.
        point.StopMove();
        point.transform.position = touch;

        if (OnPointTake != null) { OnPointTake(point); }
    }

    private void Drop(Vector3 pos)
    {
        ColorPoint point = takenPoint;
        takenPoint = null;

        ColorArea area = FindTopArea(pos);
        // Only the topmost area under the drop is tried. If its colour differs, the point goes
        // home even when a matching area lies beneath it.
        if (area != null && area.info.colorId == point.info.colorId)
        {
            area.ShowFill(pos);
            area.ShowParticles(pos);
            // Linked areas fill together with it.
            for (int i = 0; i < area.info.linkedIds.Length; i++)
            {
                ColorArea linked = GetArea(area.info.linkedIds[i]);
                // Linked areas fill from the same drop position without a colour check; areas
                // already filled or without fill are skipped.
                if (linked != null && linked.info.hasFill && !linked.filled)
                {
                    linked.ShowFill(pos);
                }
            }

            points.Remove(point);
            Destroy(point.gameObject);

            // Runs after the linked fills so they count toward the win.
            CheckWin();
        }
        else
        {
            // The point starts from where it was dropped, then tweens back home over 0.2 s.
            point.transform.position = pos;
            point.MoveHome();
        }

        if (OnPointDrop != null) { OnPointDrop(point); }

        // The tutorial check is skipped on the winning drop.
        if (!won)
        {
            replayTutorial.Check();
        }
    }

    /// <summary>
    /// The topmost (highest layer, later in the list on a tie) unfilled area with fill under pos.
    /// </summary>
    private ColorArea FindTopArea(Vector3 pos)
    {
        ColorArea top = null;
        for (int i = 0; i < areas.Count; i++)
        {
            ColorArea area = areas[i];
            // Because of >=, a later area of equal layer replaces the earlier one. For areas of
            // layers 1, 2 and 2 under pos, the third is returned.
            if (area.info.hasFill && !area.filled && area.Contains(pos) && (top == null || area.info.layer >= top.info.layer))
            {
                top = area;
            }
        }
        return top;
    }

    private ColorArea GetArea(string id)
    {
        for (int i = 0; i < areas.Count; i++)
        {
            if (areas[i].info.id == id)
            {
                return areas[i];
            }
        }
        return null;
    }

    private bool HasChildren(ColorPoint point)
    {
        for (int i = 0; i < waitingPoints.Count; i++)
        {
            if (waitingPoints[i].info.parentId == point.info.id)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The point's children come onto the board at its place, spread as the level places them
    /// around it, and the point leaves the board.
    /// </summary>
    private void Blow(ColorPoint point)
    {
        Vector3 place = point.transform.position;
        // The parent's level coordinates are used, not its current place, so each child keeps its
        // level offset from the parent around the burst spot. With the parent at (2,3), a child at
        // (3,3) and a burst at (5,1), the child starts at (5,1) and moves home to (6,1).
        Vector3 parentHome = new Vector3(point.info.x, point.info.y, 0);

        List<ColorPoint> children = new List<ColorPoint>();
        for (int i = 0; i < waitingPoints.Count; i++)
        {
            if (waitingPoints[i].info.parentId == point.info.id)
            {
                children.Add(waitingPoints[i]);
            }
        }

        for (int i = 0; i < children.Count; i++)
        {
            ColorPoint child = children[i];
            waitingPoints.Remove(child);

            Vector3 offset = new Vector3(child.info.x, child.info.y, 0) - parentHome;
            // Children placed on their parent are spread on a small circle.
            if (offset.magnitude < 0.1f)
            {
                // Three such children get angles of 0, 120 and 240 degrees, each 0.8 units out.
                float angle = 2 * Mathf.PI * i / children.Count;
                offset = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0) * 0.8f;
            }

            // Each child starts at the burst spot, and MoveHome animates it out to its new home.
            child.transform.position = place;
            child.home = place + offset;
            child.gameObject.SetActive(true);
            child.MoveHome();

            points.Add(child);
        }

        // A burst fills nothing, so no win check follows.
        points.Remove(point);
        Destroy(point.gameObject);

        if (OnPointBlow != null) { OnPointBlow(point); }
    }

    /// <summary>
    /// The level is won once, when every area with fill is filled.
    /// </summary>
    private void CheckWin()
    {
        if (won)
        {
            return;
        }

        for (int i = 0; i < areas.Count; i++)
        {
            if (areas[i].info.hasFill && !areas[i].filled)
            {
                return;
            }
        }

        won = true;
        Profile.currentLevel.state = LevelState.Completed;
        winAnimation.Show();
    }

    private void OnWinAnimationComplete()
    {
        winComplete = true;

        // If the review window is shown, the touch message appears again only after that window
        // hides; otherwise it is shown right away.
        if (!Profile.reviewNeverShowAgain)
        {
            Window window = WindowsManager.ShowWindow("ReviewWindow");
            window.OnHideComplete += OnReviewHideComplete;
        }
        else
        {
            touchMessage.Show();
        }
    }

    private void OnReviewHideComplete(Window window)
    {
        window.OnHideComplete -= OnReviewHideComplete;

        if (touchMessage != null) { touchMessage.ShowAgain(); }
    }

    private void GoToNextLevel(Vector3 touch)
    {
        // Set first so that Update ignores further touches while the scene loads.
        leaving = true;

        Profile.currentLevel = Profile.nextLevel;
        // The next level's info is loaded here, before the reloaded scene reads
        // Profile.currentLevel.info.
        Profile.currentLevelsList.LoadLevelInfo(Profile.currentLevel.id);
        // The page index follows the episode that holds the new level.
        Profile.currentLevelsList.pageIndex = Info.GetEpisodeIndex(Info.GetEpisodeByLevel(Profile.currentLevel.id).id);

        ScenesManager.SetLastTouchPosition(touch);
        ScenesManager.LoadScene("Level", Profile.currentLevel.info.backgroundColor);
    }

    #endregion
}
