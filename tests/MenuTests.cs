/*
 * Drives the menu scene with Play.Start and scripted Play.Do steps, then checks the results
 * through Host.Show text, Gui2 view visibility, camera state and RunnerSaveGame values. Each test
 * starts the scene fresh, sometimes with save text built from RunnerLevelSave records, so the
 * outcome depends only on that save and the steps given. Steps in one Play.Do call run in order.
 * The frame counts give animations and coroutines time to finish before the asserts read their
 * result.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void GrabbedPieceIsRevealedAndCompletesItsStatueWithAReward()
    {
        // Levels 0 and 1 are done, and level 2 has its piece grabbed but not yet checked. Opening
        // the menu therefore shows the chest view with the head piece, on a statue that still
        // shows only two parts.
        RunnerLevelSave last = new RunnerLevelSave { LevelIndex = 2, Playable = true, Completed = true, PieceGrabbed = true };
        Play.Start("Menu", 0, Play.SaveGame(Play.Done(0), Play.Done(1), last));
        Assert.Contains("view OpenChestView Piece=\"Head\"", Host.Show());
        Assert.Contains("Statue1 shows Part1 Part2\n", Host.Show());
        // After the chest view is dismissed, 80 frames let the piece join the statue as Part3,
        // which completes it.
        Play.Do("click OpenChestView.NextButton", "frames 80");
        Assert.Contains("Statue1 shows Part1 Part2 Part3\n", Host.Show());
        Assert.True(Gui2.Instance.CompleteStatueView.Visible);
        GameObject statueCamera = Play.Find<RunnerMenuCamera>("MenuCamera").CompleteStatueCamera.gameObject;
        Assert.True(statueCamera.activeSelf);
        // This is the bit for the Statues layer. While the statue camera is active, the main
        // camera must have this bit cleared, and after the reward it must have it set again.
        int statues = 1 << LayerMask.NameToLayer("Statues");
        Assert.Equal(0, Camera.main.cullingMask & statues);
        Play.Do("click CompleteStatueView.ContinueButton");
        Assert.Equal("1,000 coins", Gui2.Instance.CompleteStatueRewardView.CoinsText.text);
        Play.Do("click CompleteStatueRewardView.ContinueButton");
        // The reward is credited only after the reward view's continue button, and the total then
        // equals exactly the per-statue constant.
        Assert.Equal(GameVars.CoinsPerCompleteStatue, RunnerSaveGame.TotalCoins);
        Assert.False(statueCamera.activeSelf);
        Assert.Equal(statues, Camera.main.cullingMask & statues);
        Assert.Contains("CompleteStatue1", Achievements.AchievementManager.Instance.Unlocked);
        // Both checked flags for level 2 are stored once the whole sequence ends.
        Assert.True(RunnerSaveGame.GetLevel(2).PieceChecked && RunnerSaveGame.GetLevel(2).CompletedChecked);
    }

    [Theory]
    [InlineData(1, null)]
    [InlineData(3, "RateUsMessageView")]
    [InlineData(5, "EndGameView")]
    public void NewlyCompletedLevelDecidesWhatFollows(int newest, string view)
    {
        // Enumerable.Range(0, newest + 1) yields 0..newest. For newest = 3, it gives four done
        // levels, indexed 0 to 3.
        RunnerLevelSave[] levels = Enumerable.Range(0, newest + 1).Select(Play.Done).ToArray();
        // Only the newest completion is left unchecked, so the menu treats it as new. Level 1
        // shows neither view, level 3 shows the rate-us prompt and level 5 shows the end-game
        // view.
        levels[newest].CompletedChecked = false;
        Play.Start("Menu", 0, Play.SaveGame(levels));
        Play.Do("frames 110");
        // Collecting whichever of the two views are visible makes the assert fail if both appear
        // or if the wrong one appears.
        string[] shown = new[] { "RateUsMessageView", "EndGameView" }.Where(name => Gui2.Instance.Views[name].Visible).ToArray();
        Assert.Equal(view == null ? new string[0] : new[] { view }, shown);
    }

    [Fact]
    public void PlayableLevelButtonOpensItsLevelAndPlayLoadsIt()
    {
        Play.Start("Menu");
        // The default save has not unlocked this level, so clicking its button leaves the level
        // view closed.
        Play.Do("click LevelButtons.1");
        Assert.False(Gui2.Instance.LevelView.Visible);
        Play.Do("click LevelButtons.0");
        Assert.Contains("view LevelView Title=\"Level 1: Pedestal, Harbour\"", Host.Show());
        Play.Do("click LevelView.PlayButton", "frames 1");
        // Button indexes are zero-based, while the selected level number is one-based: button 0
        // loads level 0 and stores 1.
        Assert.Equal(0, Runner.Instance.LoadLevel);
        Assert.Equal(1, RunnerSaveGame.SelectedLevelNumber);
    }

    [Fact]
    public void LevelInAContentBundleWaitsForItsDownload()
    {
        Play.Start("Menu", 0, Play.SaveGame(new RunnerLevelSave { LevelIndex = 4, Playable = true }));
        // This is checked before the click, so any download that follows comes from the level
        // button.
        Assert.Null(AssetBundlesDownloader.Instance.DownloadScene("RunnerCity"));
        Play.Do("click LevelButtons.4");
        Assert.Contains("view DownloadingView Bundle=\"" + AssetBundlesAndroid.Bundles[2] + "\"", Host.Show());
        Assert.False(Gui2.Instance.LevelView.Visible);
        // After five frames the download is finished, the downloading view is closed and the level
        // view is open in its place.
        Play.Do("frames 5");
        Assert.False(Gui2.Instance.DownloadingView.Visible);
        Assert.True(Gui2.Instance.LevelView.Visible);
    }

    [Fact]
    public void EndlessAndLevelsButtonsMoveTheCameraBetweenTheirViews()
    {
        Play.Start("Menu");
        // The endless tutorial must be dismissed first. Then the endless button moves the camera,
        // and 60 frames let the move finish.
        Play.Do("click EndlessTutorialView.OkButton", "click EndlessButtonView.Button", "frames 60");
        Assert.Equal(Play.Find<Camera>("CameraEndless").transform.position, Camera.main.transform.position);
        Assert.Equal(new[] { "endlessCity.yaml record 0" }, Play.Find<EndlessButtonsView>("EndlessButtons").Buttons);
        Assert.True(Gui2.Instance.LevelsButtonView.Visible);
        Play.Do("click LevelsButtonView.Button", "frames 60");
        Assert.Equal(new Vector3(0, 5, -30), Camera.main.transform.position);
        Assert.True(Gui2.Instance.EndlessButtonView.Visible);
        Assert.True(RunnerSaveGame.EndlessTutorialComplete);
        Play.Do("click EndlessButtonView.Button", "frames 60");
        // Moving straight back to the levels with false must leave the menu camera accepting
        // interaction.
        RunnerMenu.Instance.MoveCameraToCurrentLevels(false);
        Assert.True(RunnerMenuCamera.Instance.CanInteract);
    }

    [Fact]
    public void EscapeQuitsTheGame()
    {
        Play.Start("Menu");
        // Play.Do returns the host output of its steps, which here is only the quit request.
        Assert.Equal("quit\n", Play.Do("key Escape", "frames 1"));
    }

    [Fact]
    public void DragPansWithInertiaAndSpringsBackInsideTheMap()
    {
        Play.Start("Menu");
        Play.Do("click EndlessTutorialView.OkButton");
        Transform camera = Camera.main.transform;
        // A press, a five-frame hold and two 100-pixel moves to the left drag the camera toward
        // positive x, ending between 8 and 11.
        Play.Do("mouse 640 360", "press", "frames 5", "mouse 540 360", "frames 1", "mouse 440 360", "frames 1");
        float dragged = camera.position.x;
        Assert.InRange(dragged, 8, 11);
        // After release the camera keeps moving the same way, so x grows past the value it had at
        // release.
        Play.Do("release", "frames 30");
        Assert.True(camera.position.x > dragged);
        // Dragging 800 pixels the other way pushes x below -15, past the map edge.
        Play.Do("mouse 40 360", "press", "frames 5", "mouse 440 360", "frames 1", "mouse 840 360", "frames 1");
        float outside = camera.position.x;
        Assert.True(outside < -15);
        // Once the camera is past the edge, a further drag move leaves it where it was.
        Play.Do("mouse 1240 360", "frames 1");
        Assert.Equal(outside, camera.position.x);
        // On release the camera springs back and settles at -10, to two decimal places.
        Play.Do("release", "frames 60");
        Assert.Equal(-10, camera.position.x, 2);
    }

    [Fact]
    public void NoDragWhileATutorialTakesTheTouches()
    {
        Play.Start("Menu");
        // The endless tutorial is not dismissed here, so the same drag leaves x at 0.
        Play.Do("mouse 640 360", "press", "frames 5", "mouse 440 360", "frames 3", "release", "frames 1");
        Assert.Equal(0, Camera.main.transform.position.x);
    }
}
