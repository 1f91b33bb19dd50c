/*
 * Builds and runs the statue map menu. Restart reads the save data for every level, shows each
 * collected statue part, and holds back the last collected part that has not been shown yet. It
 * then starts one follow-up: the intro, the reveal animation, the end game, or an instant camera
 * move. StatueAnimation is the reveal: it waits on chest and statue GUI buttons, then ends with
 * the same end-game, rate-us and camera choice. A selected level may first wait for a scene
 * download, and its play button loads the level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using UnityEngine;

public class RunnerMenu : SingletonMonoBehaviour<RunnerMenu> {

    public GameObject StatuesParent;
    public Camera CameraEndGame;
    public ParticleSystem EndGameParticles;
    public Camera CameraEndless;

    public EndlessButtonsView EndlessButtons;

    private List<RunnerStatue> Statues;

    /// <summary>
    /// Child object names of statue parts, indexed by a level's zero-based Part value, so Part 0
    /// maps to "Part1".
    /// </summary>
    public static string[] partNames = new string[] { "Part1", "Part2", "Part3", "Part4", "Part5", "Part6", "Part7", "Part8", "Part9", "Part10", "Part11", "Part12", "Part13", "Part14", "Part15" };

    /// <summary>
    /// True while a back button, completed-statue or open-chest view is showing;
    /// RunnerMenuCamera.CanInteract refuses drag input while this holds.
    /// </summary>
    public bool GuiOnTop {
        get {
            return Gui2.HasInstance() &&
            (Gui2.Instance.BackButtonView.Visible || Gui2.Instance.CompleteStatueView.Visible || Gui2.Instance.OpenChestView.Visible);
        }

    }

    protected override void Awake() {
        base.Awake();
        CreateMainAudio();
    }

    protected override void Start() {
        Restart();
        Debug.Log("System Memory Size: " + SystemInfo.systemMemorySize);
        // On slow devices, every particle system under the parent object, inactive ones included,
        // is switched off.
        if (Performance.IsSlowDevice) {
            var particles = transform.parent.GetComponentsInChildren<ParticleSystem>(true);
            foreach (var particle in particles) {
                particle.gameObject.SetActive(false);
            }
        }
        StatueMeshes.Instance.LocalizePartNames();
    }

    void Update() {
        // Pressing "Escape" quits the app.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            Application.Quit();
        }
    }

    public void Restart() {
        RunnerSaveGame.EnableSave = true;
        if (ElderIntro.HasInstance()) {
            ElderIntro.Instance.Reset();
        }
        transform.parent.gameObject.SetActive(true);
        Statues = StatuesParent.GetComponentsInChildren<RunnerStatue>().ToList();

        Gui2.RunOnInstance(this, () => {
            ShowTreeGui();
            Gui2.Instance.MainCamera = RunnerMenuCamera.Instance.GetComponent<Camera>();
        });

        // partLevel and partComponent end up as the last level, in index order, whose collected
        // piece has not yet been shown; newCompletedLevel is the last level whose completion has
        // not yet been acknowledged.
        RunnerLevel partLevel = null, newCompletedLevel = null;
        Component partComponent = null;
        for (var i = 0; i < RunnerLevels.LevelCount; i++) {
            var level = RunnerLevels.GetLevel(i);
            var save = RunnerSaveGame.GetLevel(level.Index);
            var part = GameObjectExtension.FindChild(Statues[level.Statue].transform, partNames[level.Part]);
            if (save.Completed) {
                if (save.PieceGrabbed) {
                    // A later unseen piece replaces the earlier candidate, whose part is made
                    // visible again. For example, with unseen pieces on levels 3 and 7, level 3's
                    // part shows and only level 7's is held back. The checked flag is saved at
                    // once, so each reveal plays once.
                    if (!save.PieceChecked) {
                        if (partComponent != null) {
                            EnablePartRenderers(partComponent, true);
                        }
                        partComponent = part;
                        partLevel = level;
                        save.PieceChecked = true;
                        RunnerSaveGame.SaveLevel(save);
                    }
                }
                // Completion is acknowledged and saved once, so the end-game or rate-us choice
                // below fires only on the first Restart after a level is finished.
                if (!save.CompletedChecked) {
                    save.CompletedChecked = true;
                    RunnerSaveGame.SaveLevel(save);
                    newCompletedLevel = level;
                }
            }
            // Collected parts are visible, except the held-back part, which stays hidden until its
            // reveal plays.
            if (part != null) {
                EnablePartRenderers(part, save.PieceGrabbed && part != partComponent);
            }
        }

        for (var i = 0; i < Statues.Count; i++) {
            var complete = true;
            List<RunnerLevel> levels = RunnerLevels.GetLevelsForStatue(i);
            for (var j = 0; j < levels.Count; j++) {
                var save = RunnerSaveGame.GetLevel(levels[j].Index);
                // A statue counts as complete here only if every piece is grabbed, already shown
                // and not the one about to be revealed. A statue finished by this reveal is
                // handled in StatueAnimation instead.
                complete = complete && save.PieceGrabbed && save.PieceChecked && levels[j] != partLevel;
            }
            if (complete) {
                Achievements.AchievementManager.Instance.CompleteStatue(i + 1);
                Animation statueAnimation = Statues[i].gameObject.GetComponentInChildren<Animation>();
                if (statueAnimation != null) {
                    // Sampling the last frame of the "End" clip poses a completed statue in its
                    // final state without playing the animation.
                    AnimationClip endClip = statueAnimation.GetClip("End");
                    if (endClip != null) {
                        endClip.SampleAnimation(statueAnimation.gameObject, endClip.length);
                    }
                }
            }
        }

        if (partComponent != null) {
            // Level 0's piece is revealed only through ElderIntro, and only when it exists.
            if (partLevel.Index == 0) {
                if (ElderIntro.HasInstance()) {
                    ElderIntro.Instance.Run(partLevel, partComponent);
                }
            } else {
                RunCoroutine(StatueAnimation(partLevel, partComponent, newCompletedLevel));
            }
        } else if (newCompletedLevel != null && newCompletedLevel.Index == RunnerLevels.LevelCount - 1) {
            ShowEndGame();
        } else {
            ShowRateUs(newCompletedLevel);
            MoveCameraToCurrentLevels(false);
        }

        UpdateLevelButtons();
        MainAudio.FadeIn("musicFadeVolume", 0.3f);

        RunnerMenuCamera.Instance.Restart();

        EndlessButtons.Setup();
    }

    public void UpdateLevelButtons() {
        for (var i = 0; i < LevelButtons.Instance.Buttons.Length; i++) {
            var levelButton = LevelButtons.Instance.Buttons[i];
            levelButton.Setup();
        }
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        // Clears the continue handler set by StatueAnimation, whose closure refers to this menu
        // and its statue.
        if (Gui2.HasInstance()) {
            Gui2.Instance.CompleteStatueView.ContinueButton.Click = null;
        }
    }

    /// <summary>
    /// If the downloader reports a pending download for the level's first scene with no bundle yet,
    /// the downloading view is shown instead. The level view then opens from the success callback,
    /// which clears itself so it fires once.
    /// </summary>
    public void SelectLevel(int levelIndex) {
        RunnerLevel level = RunnerLevels.GetLevel(levelIndex);
        if (AssetBundlesDownloader.Instance != null) {
            var downloadStatus = AssetBundlesDownloader.Instance.DownloadScene(level.Scenes[0].Name);
            if (downloadStatus != null && downloadStatus.AssetBundle == null) {
                Gui2.Instance.DownloadingView.DownloadSuccess = () => {
                    Gui2.Instance.DownloadingView.DownloadSuccess = null;
                    ShowLevelView(levelIndex);
                };
                Gui2.Instance.DownloadingView.ShowAnimated(downloadStatus);
                HideTreeGui();
                return;
            }
        }
        ShowLevelView(levelIndex);
    }
    
    public void ShowLevelView(int levelIndex) {
        RunnerLevel level = RunnerLevels.GetLevel(levelIndex);
        Gui2.Instance.LevelView.ShowWithLevel(level);
        HideTreeGui();
        // Stored one-based, so index 4 saves 5; MoveCameraToCurrentLevels subtracts one again.
        RunnerSaveGame.SelectedLevelNumber = levelIndex + 1;
        Gui2.Instance.LevelView.PlayButton.Click = () => PlayLevel(levelIndex);
    }

    public void MoveCameraToCurrentLevels(bool animated = true) {
        // Clamps to the last level; with 20 levels, a saved 21 becomes index 19.
        var levelIndex = RunnerSaveGame.SelectedLevelNumber - 1;
        if (levelIndex >= RunnerLevels.LevelCount) {
            levelIndex = RunnerLevels.LevelCount - 1;
        }

        var level = RunnerLevels.GetLevel(levelIndex);
        if (level != null) {
            var statuePos = GameObjectExtension.FindChild(Statues[level.Statue].transform, "CameraLevels");
            RunnerMenuCamera.Instance.MoveBackTo(statuePos.GetComponent<Camera>(), animated);
        }
    }

    public void HideTreeGui() {
        Gui2.Instance.SettingsView.Hide();
        Gui2.Instance.CurrencyCounterView.HideAnimated();
        Gui2.Instance.PowerUpStoreButtonView.Hide();
        Gui2.Instance.EndlessButtonView.HideAnimated();
    }

    /// <summary>
    /// Each call also runs the endless tutorial and unlocks the achievement of every enabled
    /// endless mode; coins and the store button appear only when coins are enabled.
    /// </summary>
    public void ShowTreeGui() {
        Gui2.Instance.SettingsView.ShowAnimated();
        if (GameVars.CoinsEnabled) {
            Gui2.Instance.CurrencyCounterView.ShowAnimated();
            Gui2.Instance.PowerUpStoreButtonView.Show();
        }
        Gui2.Instance.EndlessButtonView.ShowAnimated();
        Gui2.Instance.EndlessTutorialView.DoTutorial();

        if (GameVars.EndlessCityEnabled) {
            Achievements.AchievementManager.Instance.UnlockEndlessCity();
        }

        if (GameVars.EndlessJunkEnabled) {
            Achievements.AchievementManager.Instance.UnlockEndlessWreck();
        }

        if (GameVars.EndlessRuinsEnabled) {
            Achievements.AchievementManager.Instance.UnlockEndlessRuins();
        }

        if (GameVars.EndlessMinesEnabled) {
            Achievements.AchievementManager.Instance.UnlockEndlessMines();
        }
    }

    /// <summary>
    /// Closes up on the statue and waits for the chest view's Next button. It then blinks the part
    /// and plays the animation named after the part object. If the statue is now complete, it plays
    /// "End" and chains the completion and coin reward views. Dragging stays disabled throughout.
    /// </summary>
    public IEnumerator StatueAnimation(RunnerLevel partLevel, Component part, RunnerLevel newCompletedLevel, bool animateCloseup = false) {
        RunnerMenuCamera.Instance.EnableDrag = false;
        var statue = Statues[partLevel.Statue];
        var closeup = GameObjectExtension.FindChild(statue.transform, "CameraCloseup");

        RunnerMenuCamera.Instance.CloseUpTo(closeup.GetComponent<Camera>(), animateCloseup);

        bool openChestFinished = false;
        Gui2.RunOnInstance(this, () => {
            Gui2.Instance.LevelView.Hide();
            HideTreeGui();
            Gui2.Instance.OpenChestView.ShowAnimated(partLevel.Statue, partLevel.Part);
            Gui2.Instance.OpenChestView.NextButton.Click = () => openChestFinished = true;
        });

        while (!openChestFinished) {
            yield return TickerWait.ForUpdate(TickerPriority.First);
        }

        Gui2.Instance.OpenChestView.HideAnimated();

        // Unlike Restart, this needs only PieceGrabbed, so the piece being revealed counts toward
        // completion.
        var completeStatue = true;
        List<RunnerLevel> levelsForStatue = RunnerLevels.GetLevelsForStatue(partLevel.Statue);
        for (var i = 0; i < levelsForStatue.Count; i++) {
            completeStatue = completeStatue && RunnerSaveGame.GetLevel(levelsForStatue[i].Index).PieceGrabbed;
        }

        EnablePartRenderers(part, false);
        yield return TickerWait.ForSeconds(0.3f);
        EnablePartRenderers(part, true);
        MainAudio.PlaySound("SFX Map New Part");

        statue.transform.PlayAnimation(part.name);

        if (completeStatue) {
            Achievements.AchievementManager.Instance.CompleteStatue(partLevel.Statue + 1);
            // The reward chain runs on later button clicks. Continue shows the coin reward. Its
            // own Continue pays CoinsPerCompleteStatue and plays the outro, then takes the same
            // end-game or rate-us path as an incomplete statue.
            Gui2.Instance.CompleteStatueView.ContinueButton.Click = () => {
                Gui2.Instance.CompleteStatueView.HideAnimated();
                Gui2.Instance.CompleteStatueRewardView.ShowAnimated();
                var text = Gui2.Instance.CompleteStatueRewardView.CoinsText;
                // The amount is formatted with group separators in the current localization
                // culture and substituted for "{Coins}".
                text.text = ScriptLocalization.CoinsQuantity.Replace("{Coins}", GameVars.CoinsPerCompleteStatue.ToString("N0", LocalizationManager.CurrentCulture));

                Gui2.Instance.CompleteStatueRewardView.ContinueButton.Click = () => {
                    Gui2.Instance.CompleteStatueRewardView.HideAnimated();
                    Gui2.Instance.CoinCounterView.IncrementCoins(GameVars.CoinsPerCompleteStatue, true);
                    statue.RunCompleteSequenceOutro();

                    if (newCompletedLevel != null && newCompletedLevel.Index == RunnerLevels.LevelCount - 1) {
                        ShowEndGame();
                    } else {
                        ShowRateUs(newCompletedLevel);
                        MoveCameraToCurrentLevels();
                        ShowTreeGui();
                    }
                };
            };
        }

        yield return TickerWait.ForAnimation(statue.GetComponentInChildren<Animation>());

        if (completeStatue) {
            statue.transform.PlayAnimation("End");
            Gui2.Instance.CompleteStatueView.ShowAnimated();
            statue.RunCompleteSequence();
            yield return TickerWait.ForAnimation(statue.GetComponentInChildren<Animation>());
        }

        // For an incomplete statue, the follow-up runs right after the part animation; a complete
        // one waits for the reward chain.
        if (!completeStatue) {
            if (newCompletedLevel != null && newCompletedLevel.Index == RunnerLevels.LevelCount - 1) {
                ShowEndGame();
            } else {
                ShowRateUs(newCompletedLevel);
                MoveCameraToCurrentLevels();
                ShowTreeGui();
            }
        }

        yield return TickerWait.ForUpdate(TickerPriority.First);
        // CanInteract still blocks panning while CloseUp or the completed-statue view is active.
        RunnerMenuCamera.Instance.EnableDrag = true;
    }

    /// <summary>
    /// Shows rate-us only when the newly completed level is the first of its statue and is not
    /// level 0, for example when finishing the opening level of the second statue. Errors are
    /// logged, not thrown.
    /// </summary>
    private void ShowRateUs(RunnerLevel newCompletedLevel) {
        if (newCompletedLevel == null) {
            return;
        }
        try {
            var firstLevelInStatue = RunnerLevels.Statues[newCompletedLevel.Statue].First();

            if (firstLevelInStatue.Index == newCompletedLevel.Index && newCompletedLevel.Index != 0) {
                Gui2.Instance.RateUsMessageView.ShowAnimated();
            }
        } catch (Exception e) {
            Debug.LogError("ShowRateUs error: " + e);
        }
    }

    void ShowEndGame() {
        RunnerMenuCamera.Instance.CloseUpTo(CameraEndGame, true, 2);
        Gui2.RunOnInstance(this, () => {
            HideTreeGui();
            Gui2.Instance.EndGameView.ShowWithDelay();
        });
    }

    public void PlayLevel(int levelNumber) {
        Gui2.Instance.LevelView.HideAnimated();
        // Receives the zero-based index bound to the level view's play button.
        Runner.NextLoadLevel = levelNumber;
        MainAudio.FadeOut("musicFadeVolume", 0.3f);
        LoadingScreen.Instance.LoadGameLevel();
    }

    private static void EnablePartRenderers(Component c, bool enabled) {
        var renderers = c.GetComponentsInChildren<Renderer>();
        foreach (var renderer in renderers) {
            renderer.enabled = enabled;
        }
    }

    public void StatueCloseup(Transform t) {
    }

    /// <summary>
    /// ShowLevels and ShowEndless mirror each other: each hides its own button, moves the camera,
    /// and shows the other button after half a second.
    /// </summary>
    public void ShowLevels() {
        Gui2.Instance.LevelsButtonView.HideAnimated();
        RunnerMenuCamera.Instance.MoveBack();
        RunWithDelay(Gui2.Instance.EndlessButtonView.ShowAnimated, 0.5f);
    }

    public void ShowEndless() {
        EndlessButtons.Setup();

        Gui2.Instance.EndlessButtonView.HideAnimated();
        RunnerMenuCamera.Instance.CloseUpTo(CameraEndless, true);
        RunWithDelay(Gui2.Instance.LevelsButtonView.ShowAnimated, 0.5f);
    }
}
