/*
 * Plays levels through screen touches. Helpers map world positions to pixels, find a drop spot
 * inside an area's fill, and win a level by dragging each point to an unfilled area of its colour
 * or double tapping it. The tests check the winning flow, tutorials, bursts, the pause window, the
 * review prompt, camera sizing and the drop rules. Every test boots fresh at 1080 wide through
 * StartFirstLevel, which also fixes the pixel mapping used by Touch.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Playing a level (jobs 7, 8, 9, 15, 17) and the rules of drops, bursts and the win.
/// </summary>
public class LevelTests
{
    //---------------------------------------------------------------------------------------
    // At 1080x1920 one world unit is 100 px and world (0,0) is pixel (540,960).
    static void Touch(string phase, Vector3 w) { Player.Touch(phase, 540 + 100 * w.x, 960 + 100 * w.y); }

    /// <summary>
    /// Two taps sent back to back with no wait between them make a double tap.
    /// </summary>
    static void Tap(Vector3 w) { Touch("down", w); Touch("up", w); }

    static void Drag(Vector3 from, Vector3 to)
    {
        // The midpoint move lets the point follow the finger. The wait gives a rejected point time
        // to return, or a fill time to play.
        Touch("down", from); Touch("move", (from + to) / 2); Touch("up", to);
        Player.Wait(0.5f);
    }

    static bool In(Vector3[] poly, Vector3 p)
    {
        bool inside = false;
        // Even-odd ray casting counts the edges crossed by a ray from p towards +x. The division
        // runs only when the edge's end y values differ, so it never divides by zero. For example,
        // take the square (0,0),(2,0),(2,2),(0,2) and p=(1,1): only the edge (2,0)-(2,2) crosses
        // to the right of p, at x=2, so the count is odd and p is inside.
        for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
            if ((poly[i].y > p.y) != (poly[j].y > p.y) && p.x < poly[j].x + (p.y - poly[j].y) * (poly[i].x - poly[j].x) / (poly[i].y - poly[j].y)) inside = !inside;
        return inside;
    }

    // A place inside the area's fill and outside every area with fill on a higher layer.
    static Vector3 Inside(AreaInfo area)
    {
        Vector3[] f = area.fillCoords;
        // The candidate spots are the mean of the fill's vertices, then points 80% of the way from
        // that mean to each vertex. First throws if none of them fits.
        Vector3 c = f.Aggregate(Vector3.zero, (s, v) => s + v) / f.Length;
        return new[] { c }.Concat(f.Select(v => Vector3.Lerp(c, v, 0.8f))).First(p => In(f, p) &&
            !Profile.currentLevel.info.areas.Any(a => a.hasFill && a.layer > area.layer && In(a.fillCoords, p)));
    }

    /// <summary>
    /// Returns null when every area of the point's colour is filled, and Win bursts such a point.
    /// </summary>
    static ColorArea Target(ColorPoint p) { return Level.instance.GetAreasByColor(p.info.colorId).FirstOrDefault(a => !a.filled); }

    // Plays the current level to its win; a point with no area left to fill is double tapped.
    static void Win()
    {
        // The count of 20 bounds the loop if a drag keeps failing. Points that have a target go
        // first, and otherwise the first point is burst so that its children appear.
        for (int n = 0; n < 20 && Level.instance.points.Count > 0; n++)
        {
            ColorPoint point = Level.instance.points.FirstOrDefault(p => Target(p) != null) ?? Level.instance.points[0];
            Vector3 at = point.transform.position;
            if (Target(point) != null) { Drag(at, Inside(Target(point).info)); }
            else { Tap(at); Tap(at); Player.Wait(0.5f); }
        }
        // The 4 s wait covers the win animation, until the review prompt opens.
        Player.Wait(4);
    }

    // Closes the review prompt with Later when it is open, then touches to go on.
    static void GoOn()
    {
        if (WindowsManager.IsWindowOpened("ReviewWindow")) { Assert.True(Player.Click("ReviewWindow", "OnLaterButtonClick")); }
        Player.Wait(1);
        // World (0,0) is the screen centre, so this tap lands mid-screen.
        Tap(Vector3.zero); Player.Wait(2);
    }

    /// <summary>
    /// Prefs start empty here, so after the logo the first run goes straight into level 1. The 7 s
    /// wait covers both scenes.
    /// </summary>
    static void StartFirstLevel(int height = 1920) { TestGame.Boot(false, 1080, height); Player.Wait(7); }

    //---------------------------------------------------------------------------------------
    [Fact]
    public void Job7_LevelOneIsWonByDragsAndATouchGoesOnToLevelTwo()
    {
        StartFirstLevel();
        Assert.Equal("Level", ScenesManager.currentScene);
        Assert.Equal("1", Profile.currentLevel.id);
        Assert.Equal(LevelState.OPENED, Profile.currentLevel.state);

        Win();
        Assert.All(Level.instance.areas.Where(a => a.info.hasFill), a => Assert.True(a.filled));
        Assert.Equal(LevelState.Completed, Profile.currentLevel.state);
        // Answering No is what makes reviewNeverShowAgain true after the restart.
        Assert.True(Player.Click("ReviewWindow", "OnNoButtonClick"));
        GoOn();
        Assert.Equal("2", Profile.currentLevel.id);
        Assert.Equal("Level", ScenesManager.currentScene);
        Assert.Equal(Profile.currentLevel.info.points.Length, Level.instance.points.Count);

        // Progress outlives a restart: level 1 stays won and the next run starts in the Lobby.
        TestGame.Boot(keepPrefs: true);
        Player.Wait(7);
        Assert.Equal(LevelState.Completed, Profile.preset.levels[0].state);
        Assert.True(Profile.reviewNeverShowAgain);
        Assert.Equal("Lobby", ScenesManager.currentScene);
    }

    [Fact]
    public void Job8_TutorialsShowOnTheirLevels_AndABurstBringsTheChildren()
    {
        StartFirstLevel();
        Assert.Contains("HandAnimation", Player.Show());
        Assert.True(WindowsManager.IsWindowOpened("TutorialMessageWindow"));
        Win();
        GoOn();

        Assert.Contains("StartMessageChapter", Player.Show());
        Assert.True(WindowsManager.IsWindowOpened("TutorialMessageWindow"));
        Win();
        GoOn();

        // Level 3: point 1 holds points 2 and 3; one tap takes it, a double tap bursts it.
        Assert.Contains("DoubleTapAnimation", Player.Show());
        ColorPoint parent = Level.instance.GetPoint("1");
        Vector3 at = parent.transform.position;
        // Points 2 and 3 do not exist until their parent bursts.
        Assert.Null(Level.instance.GetPoint("2"));
        Tap(at); Player.Wait(1);
        Assert.NotNull(Level.instance.GetPoint("1"));
        Tap(at); Tap(at); Player.Wait(1);
        Assert.Null(Level.instance.GetPoint("1"));
        Assert.Equal(new[] { "2", "3" }, Level.instance.points.Select(p => p.info.id).OrderBy(id => id));
        // The children appear between 0.1 and 1.5 units from the parent, and the double-tap hint
        // is gone.
        Assert.All(Level.instance.points, p => Assert.InRange(Vector3.Distance(p.transform.position, at), 0.1f, 1.5f));
        Assert.DoesNotContain("DoubleTapAnimation", Player.Show());
        Win(); GoOn();
        Win(); GoOn();

        // Level 5: the replay hint shows in the state ReplayTutorial names for it, point 2 used
        // while point 3 is left.
        Assert.Equal("5", Profile.currentLevel.id);
        Assert.False(Level.instance.replayTutorial.animation.activeSelf);
        ColorPoint point2 = Level.instance.GetPoint("2");
        Drag(point2.transform.position, Inside(Target(point2).info));
        // The hint turns on only after point 2 fills its area.
        Assert.True(Level.instance.replayTutorial.animation.activeSelf);
    }

    [Fact]
    public void Job9_PauseShowsTitlesTogglesSoundAndExits()
    {
        StartFirstLevel();
        Assert.True(Player.Click("Level", "OnPauseButtonClick")); Player.Wait(1);
        string screen = Player.Show();
        Assert.Contains("FIRST STEPS", screen);
        Assert.Contains("Level 1. Square", screen);
        // The pause window shows the episode and level titles, and its skip button is on.
        Assert.True(((PauseWindow)WindowsManager.GetOpenedWindow("PauseWindow")).skipButton.activeSelf);

        ColorPoint point = Level.instance.points[0];
        Vector3 home = point.transform.position;
        Touch("down", home); Touch("move", Vector3.zero);
        // While paused, a drag leaves the point where it was.
        Assert.Equal(home, point.transform.position);
        Touch("up", Vector3.zero);

        // Each click flips soundEnabled, so two clicks restore it.
        Assert.True(Player.Click("PauseWindow", "OnSoundButtonClick"));
        Assert.False(SoundManager.soundEnabled);
        Assert.True(Player.Click("PauseWindow", "OnSoundButtonClick"));
        Assert.True(SoundManager.soundEnabled);
        Assert.True(Player.Click("PauseWindow", "OnContinueButtonClick"));
        Player.Wait(1);
        Assert.False(WindowsManager.IsWindowOpened("PauseWindow"));

        Assert.True(Player.Click("Level", "OnPauseButtonClick")); Player.Wait(1);
        Assert.True(Player.Click("PauseWindow", "OnExitButtonClick")); Player.Wait(2);
        Assert.Equal("LevelsList", ScenesManager.currentScene);
    }

    [Fact]
    public void Job15_TheReviewPromptFollowsEachWinUntilReview()
    {
        StartFirstLevel();
        Win();
        Assert.True(Player.Click("ReviewWindow", "OnLaterButtonClick"));
        Player.Wait(3);
        // After Later, the touch message fades in to full alpha within 3 s, checked to 2 decimals.
        Assert.Equal(1f, Level.instance.touchMessage.content.alpha, 2);
        GoOn();

        Win();
        Assert.True(Player.Click("ReviewWindow", "OnReviewButtonClick"));
        Player.Wait(1);
        Assert.True(Profile.reviewNeverShowAgain);
        // Review opens the store URL, which appears in the log, and stops the prompt from opening
        // after later wins.
        Assert.Contains(Settings.googlePlayUrl, TestGame.output.ToString());
        GoOn();

        Win();
        Player.Wait(2);
        Assert.False(WindowsManager.IsWindowOpened("ReviewWindow"));
        Assert.Equal(1f, Level.instance.touchMessage.content.alpha, 2);
    }

    [Fact]
    public void Job17_TheLevelCameraFollowsTheScreenShape()
    {
        // At 100 px per unit, 1920 gives 1920/200 = 9.6 and 2400 gives 12. At 1200 the size is
        // 8.6, larger than 1200/200 = 6, so short screens are not sized by height alone. The
        // bounds sit 2 units past each edge.
        foreach ((int height, float size) in new[] { (1920, 9.6f), (2400, 12f), (1200, 8.6f) })
        {
            StartFirstLevel(height);
            Assert.Equal(size, Camera.main.orthographicSize, 2);
            LevelCamerasAdjuster adjuster = Camera.main.transform.parent.GetComponent<LevelCamerasAdjuster>();
            Assert.Equal(size + 2, adjuster.topBound.transform.position.y, 2);
            Assert.Equal(-size - 2, adjuster.bottomBound.transform.position.y, 2);
        }
    }

    //---------------------------------------------------------------------------------------
    [Fact]
    public void DropsFillOnlyTheTopmostUnfilledAreaOfTheirColour_AndTheWinComesOnce()
    {
        StartFirstLevel();
        // Filled areas sorted by layer give the lowest as bottom and the highest as top. The spot
        // both lies inside both of them.
        ColorArea[] filled = Level.instance.areas.Where(a => a.info.hasFill).OrderBy(a => a.info.layer).ToArray();
        ColorArea bottom = filled.First(), top = filled.Last();
        ColorPoint bottomPoint = Level.instance.points.First(p => p.info.colorId == bottom.info.colorId);
        ColorPoint topPoint = Level.instance.points.First(p => p.info.colorId == top.info.colorId);
        Vector3 home = bottomPoint.transform.position;
        Vector3 both = Inside(top.info);
        Assert.True(In(bottom.info.fillCoords, both));

        // A wrong colour, an empty place, and an area covered by another all send the point back.
        foreach ((ColorPoint point, Vector3 to) in new[] { (topPoint, Inside(bottom.info)), (bottomPoint, new Vector3(4.5f, 7f, 0)), (bottomPoint, both) })
        {
            Vector3 from = point.transform.position;
            Drag(from, to);
            // Each rejected drop leaves the point within 0.01 of where it started and fills
            // nothing.
            Assert.True(Vector3.Distance(from, point.transform.position) < 0.01f);
            Assert.False(bottom.filled || top.filled);
        }

        Drag(topPoint.transform.position, both);
        Assert.True(top.filled);
        // A filled area's point is removed, so the bottom drag starts from the position saved
        // before.
        Assert.Null(Level.instance.GetPoint(topPoint.info.id));
        // With the top area filled, the one beneath is the topmost unfilled one there.
        Drag(home, both);
        Assert.True(bottom.filled);
        Assert.Equal(LevelState.Completed, Profile.currentLevel.state);

        // A touch during the win animation does not go on; the prompt and win sound come once.
        Tap(Vector3.zero);
        // The tap during the win animation is ignored, and level 1 stays current. After 5 s,
        // exactly one review window is open and the win sound has been logged once.
        Player.Wait(5);
        Assert.Equal("1", Profile.currentLevel.id);
        Assert.Single(WindowsManager.GetOpenedWindows(), w => w.type == "ReviewWindow");
        Assert.Single(TestGame.output.ToString().Split('\n'), line => line.Contains("win_very_short"));
    }
}
