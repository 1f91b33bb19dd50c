/*
 * Plays level scenes and checks camera framing, the end-cannon sequence, the first level's intro
 * cutscene, generated bezier sections, weak spots, tutorial hints, signs and awards. Each test
 * starts a level with Play.Start and advances it with Play.Do commands that step frames or enter
 * and leave named triggers. It then asserts on the hero singleton, the cameras, the GUI views, the
 * save data and the audio that is playing.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests
{
    /// <summary>
    /// Reads the singleton on each access, so it follows whichever hero the last Play.Start
    /// created.
    /// </summary>
    private static BulletBoy Hero
    {
        get { return BulletBoy.Instance; }
    }

    [Fact]
    public void LevelCameraKeepsTheHeroNearTheLeftEdgeAndHoldsBelowTheSections()
    {
        Play.Start("Game", 1);
        // Half the view is 20 wide at the DefaultZ depth; EdgeDistance 5 puts the hero 15 left of the centre.
        Assert.Equal(new Vector3(15, 0, -20), Camera.main.transform.position);
        // The wind zone moves the camera x from 15 to 17 within one frame, and leaving the zone
        // clears Wind with no frame stepped.
        Play.Do("touch Wind1", "frames 1");
        Assert.NotNull(Hero.Wind);
        Assert.Equal(17, Camera.main.transform.position.x, 3);
        Play.Do("untouch Wind1");
        Assert.Null(Hero.Wind);
        Play.Tap();
        // After the boundary fall the camera stops following. Its position is unchanged 10 frames
        // later, while the hero is more than 10 units below it.
        Play.Do("frames 5", "touch Boundary", "frames 80");
        Vector3 held = Camera.main.transform.position;
        Play.Do("frames 10");
        Assert.Equal(held, Camera.main.transform.position);
        Assert.True(Hero.transform.position.y < held.y - 10);
    }

    [Fact]
    public void EndCannonCompletesTheLevelAndReturnsToTheMap()
    {
        Play.Start("Game", 1);
        Transform wall = GameObject.Find("Wall").transform;
        RunnerEndCannon end = Play.Find<RunnerEndCannon>("EndCannon");
        Play.Tap();
        // Entering the end cannon freezes the wall, makes the hero invincible and starts the
        // cannon animation. The cannon then fires the hero on its own after 45 frames, with no
        // tap.
        Play.Do("frames 5", "touch EndCannon", "frames 1");
        float wallX = wall.position.x;
        Play.Do("frames 10");
        Assert.Equal(wallX, wall.position.x);
        Assert.True(Hero.Invincible);
        Assert.True(end.GetComponent<Animation>().isPlaying);
        Assert.Equal(CannoneerState.InCannon, Hero.State);
        Play.Do("frames 45");
        Assert.Equal(CannoneerState.Flying, Hero.State);
        // On arrival the end-level camera replaces the main camera. The save marks level 1
        // completed with its piece grabbed, and it makes level 2 playable.
        Play.Do("frames 60");
        Assert.True(end.Arrived);
        Assert.True(Hero.EndLevelCamera.gameObject.activeSelf);
        Assert.False(Play.Find<Camera>("Main Camera").enabled);
        Assert.True(RunnerSaveGame.GetLevel(1).Completed && RunnerSaveGame.GetLevel(1).PieceGrabbed);
        Assert.True(RunnerSaveGame.GetLevel(2).Playable);
        Camera main = Play.Find<Camera>("Main Camera");
        Transform endCamera = Hero.EndLevelCamera.transform;
        // After 100 more frames the menu exists, the main camera is back, the ambience loop has
        // stopped and the end camera no longer moves.
        Play.Do("frames 100");
        Assert.NotNull(RunnerMenu.Instance);
        Assert.True(main.enabled);
        Assert.DoesNotContain("End Lvl 3D Ambience Loop", MainAudio.Playing);
        Vector3 still = endCamera.localPosition;
        Play.Do("frames 2");
        Assert.Equal(still, endCamera.localPosition);
    }

    [Fact]
    public void FirstLevelOpensWithTheIntroCutscene()
    {
        // Level 0 runs the intro: the intro camera replaces the main camera, and input and the
        // hero renderer stay off until the cutscene ends. After it, the pause and counter views
        // show and the level 1 intro music plays.
        Play.Start("Game", 0);
        Play.Do("frames 1");
        Assert.False(Play.Find<Camera>("Main Camera").enabled);
        Assert.NotNull(GameObject.Find("IntroCamera"));
        Assert.False(BBInput.Instance.enabled);
        Assert.False(Hero.FindChild("BB").GetComponent<Renderer>().enabled);
        Play.Do("frames 150");
        Assert.True(Play.Find<Camera>("Main Camera").enabled);
        Assert.Null(GameObject.Find("IntroCamera"));
        Assert.True(BBInput.Instance.enabled);
        Assert.True(Hero.FindChild("BB").GetComponent<Renderer>().enabled);
        Assert.True(Gui2.Instance.PauseView.Visible && Gui2.Instance.CounterView.Visible);
        Assert.Contains("Intro lvl 1 3D", MainAudio.Playing);
    }

    [Fact]
    public void GeneratedSectionChainsCurvesFromTheEndOfThePreviousSection()
    {
        Play.Start("Game", 1);
        Runner runner = Runner.Instance;
        // The runner takes its round distance and background option from level 1's table entry.
        Assert.Equal((450, "dusk"), (runner.RoundDistance, runner.Scenes[0].BackgroundOption));
        CameraPathBezier path = Play.Find<CameraPathBezier>("Section2");
        Vector3[] points = path.controlPoints.Select(point => point.transform.position).ToArray();
        // Three curves 20 long span the Distance of 60; each after the first starts on the last one's end.
        Assert.Equal(7, points.Length);
        // The section spans x 60 to 120. Its last control point is both its own End and the next
        // section's Start.
        Assert.Equal((new Vector3(60, 0, 0), new Vector3(120, 0, 0)), (points[0], points[6]));
        Assert.Equal(path.controlPoints[6].transform, Play.Find<RunnerSection>("Section2").End);
        Assert.Equal(points[6], Play.Find<RunnerSection>("Section3").Start.position);
        // The first mesh has 61 vertices and a texture scale x of 4.
        Assert.Equal(61, Play.Find<BezierMesh>("Section2").Vertices.Length);
        Assert.Equal(4, Play.Find<Renderer>("Section2").material.mainTextureScale.x);
        BezierGenerator generator = Play.Find<BezierGenerator>("Section2");
        // Generating again replaces the control points instead of appending to them, so the count
        // stays at 7.
        generator.Generate();
        Assert.Equal(7, path.controlPoints.Length);
        // Three given points become the control points. With this input, whose last point lies
        // left of the first, the texture scale x is -1 and the mesh keeps a single vertex.
        generator.GenerateFromPoints(new List<Vector3> { new Vector3(0, 0), new Vector3(10, 5), new Vector3(-15, 0) });
        Assert.Equal(new Vector3(10, 5), path.controlPoints[1].transform.position);
        Assert.Equal(-1, Play.Find<Renderer>("Section2").material.mainTextureScale.x);
        Assert.Single(Play.Find<BezierMesh>("Section2").Vertices);
    }

    [Fact]
    public void HittingTheOpenWeakSpotClosesIt()
    {
        Play.Start("Game", 1);
        Material spot = Play.Find<Renderer>("WeakSpot").material;
        // The weak spot starts green. A hit halves the green to 0.5, and it stays there 10 frames
        // later.
        Assert.Equal((0, 1), (spot.color.r, spot.color.g));
        Play.Do("touch WeakSpot");
        Assert.Equal(0.5f, spot.color.g);
        Play.Do("frames 10");
        Assert.Equal(0.5f, spot.color.g);
    }

    [Fact]
    public void BounceHintShowsOnceOnTheLevelThatUnlocksTheHelmet()
    {
        // Two levels before the bounce unlock the trigger shows no hint. One level before, it
        // shows on the first entry and stays hidden on the second.
        Play.Start("Game", GameVars.EnableBounceLevel - 2);
        Play.Do("touch BouncyTutorial");
        Assert.False(Gui2.Instance.BouncyHintView.Visible);
        Play.Start("Game", GameVars.EnableBounceLevel - 1);
        Play.Do("touch BouncyTutorial");
        Assert.True(Gui2.Instance.BouncyHintView.Visible);
        Play.Do("untouch BouncyTutorial", "touch BouncyTutorial");
        Assert.False(Gui2.Instance.BouncyHintView.Visible);
    }

    [Fact]
    public void DrillHeadHintHidesOnEveryExit()
    {
        // Leaving the drill trigger hides the hint at once.
        Play.Start("Game", GameVars.EnableDrillHeadLevel - 1);
        Play.Do("touch DrillTutorial");
        Assert.True(Gui2.Instance.DrillHeadHintView.Visible);
        Play.Do("untouch DrillTutorial");
        Assert.False(Gui2.Instance.DrillHeadHintView.Visible);
    }

    [Fact]
    public void SignFacesTheCameraAndTheAwardPulsesWhileVisible()
    {
        Play.Start("Game", 1);
        Transform sign = GameObject.Find("Sign").transform;
        // The sign's forward axis points at the camera to within 0.1 degrees.
        Assert.True(Vector3.Angle(sign.rotation * Vector3.forward, Camera.main.transform.position - sign.position) < 0.1f);
        Transform award = GameObject.Find("Award").transform;
        Vector3 scale = award.localScale;
        // The award starts near scale 1 and changes over 5 frames. Once its renderer is disabled,
        // the scale stays fixed.
        Assert.InRange(scale.x, 0.97f, 1.03f);
        Play.Do("frames 5");
        Assert.NotEqual(scale, award.localScale);
        award.GetComponent<Renderer>().enabled = false;
        scale = award.localScale;
        Play.Do("frames 5");
        Assert.Equal(scale, award.localScale);
    }
}
