/*
 * Plays the intro sequence at a level's first start, but only from the component on the first
 * scene's first section. The coroutine disables input and hides the HUD, the character, the listed
 * objects and the abilities, then shows the intro animation. It can also switch to a start camera,
 * reset to the pose captured in Awake. The sound is timed against the animation by SoundOffset.
 * When the animation stops, everything is restored. AnimateCamera runs alongside, dolly-zooming
 * from the start camera and then re-enabling the main camera. CheckpointReset stops these
 * coroutines.
 */
using UnityEngine;
using System.Linq;
using System.Collections;

public class RunnerGameStartAnimation : BaseMonoBehaviour {
    public float WaitTime = 0.6F;
    public string Sound = "Intro lvl 1 3D";
    public float SoundOffset = -0.15F;

    public Animation StartAnimation;
    public Camera CameraStart;
    public float CameraTime;

    public GameObject[] HideWhileAnimating;

    Vector3 cameraStartPosition;
    Quaternion cameraStartRotation;
    float cameraStartFov;

    protected override void Awake() {
        initPriority = TickerPriority.Late;

        // The pose and field of view are captured once, so every run starts the camera from the
        // same place even after an earlier dolly zoom moved it.
        if (CameraStart != null) {
            cameraStartPosition = CameraStart.transform.localPosition;
            cameraStartRotation = CameraStart.transform.localRotation;
            cameraStartFov = CameraStart.GetComponent<CameraHorizontalFov>().HorizontalFieldOfView;
        }

        base.Awake();
    }

    public override void LevelFirstStart() {
        // Copies of this component on other sections return here and play nothing.
        if (Runner.Instance.Scenes[0].SectionSequence[0].Section
            != GetComponent<RunnerSection>()) {
            return;
        }

        RunCoroutine(CameraRoutine());
    }

    public override void CheckpointReset() {
        StopCoroutines();
    }

    IEnumerator CameraRoutine() {
        // Waits one update so the routine continues at first priority on the next tick.
        yield return TickerWait.ForUpdate(TickerPriority.First);

        Camera mainCamera = Camera.main;

        if (CameraStart != null) {
            CameraStart.transform.localPosition = cameraStartPosition;
            CameraStart.transform.localRotation = cameraStartRotation;
            CameraStart.GetComponent<CameraHorizontalFov>().HorizontalFieldOfView = cameraStartFov;

            mainCamera.enabled = false;
            CameraStart.gameObject.SetActive(true);
        }

        BBInput.Instance.enabled = false;
        Gui2.RunOnInstance(this, delegate {
                Gui2.Instance.CounterView.Hide();
                Gui2.Instance.PauseView.Hide();
            });

        ActivateRenderers(StartAnimation.gameObject, true);
        ActivateRenderers(BulletBoy.gameObject, false);
        foreach (GameObject go in HideWhileAnimating) {
            ActivateRenderers(go, false);
        }
        foreach (Ability ability in
                 PowerUpManager.Instance.GetComponentsInChildren<Ability>()) {
            ability.Visible = false;
        }

        // Demand-load the animation
        StartAnimation.Play();
        // Rewinding every state and sampling applies the first frame. Stopping then holds that
        // pose through WaitTime.
        foreach (AnimationState s in StartAnimation) {
            s.time = 0;
        }
        StartAnimation.Sample();
        StartAnimation.Stop();

        yield return TickerWait.ForSeconds(WaitTime);

        // With a negative offset the sound leads: for example, -0.15 starts the sound 0.15 s
        // before the animation. With a zero or positive offset the animation starts first and the
        // sound follows after SoundOffset seconds.
        if (SoundOffset < 0.0F) {
            MainAudio.PlaySound(Sound);
            yield return TickerWait.ForSeconds(-SoundOffset);
        }

        StartAnimation.Play();

        if (CameraStart != null) {
            RunCoroutine(AnimateCamera(mainCamera));
        }

        if (SoundOffset >= 0.0F) {
            yield return TickerWait.ForSeconds(SoundOffset);
            MainAudio.PlaySound(Sound);
        }

        // Polls once per first-priority update until the animation is no longer playing.
        while (StartAnimation.isPlaying) {
            yield return TickerWait.ForUpdate(TickerPriority.First);
        }

        // The counter is shown again only if the power-ups view is not visible.
        if (!Gui2.Instance.PowerUpsView.Visible) {
            Gui2.Instance.CounterView.ShowAnimated();
        }

        Gui2.Instance.PauseView.ShowAnimated();
        BBInput.Instance.enabled = true;

        ActivateRenderers(StartAnimation.gameObject, false);
        ActivateRenderers(BulletBoy.gameObject, true);
        foreach (GameObject go in HideWhileAnimating) {
            ActivateRenderers(go, true);
        }
        foreach (Ability ability in
                 PowerUpManager.Instance.GetComponentsInChildren<Ability>()) {
            ability.Visible = true;
        }
    }

    IEnumerator AnimateCamera(Camera mainCamera) {
        yield return TickerWait.ForCoroutine(CameraUtil.DollyZoom(CameraStart, mainCamera,
                                                                  CameraStart, CameraTime));

        // The main camera comes back only after the dolly zoom has finished.
        mainCamera.enabled = true;
        CameraStart.gameObject.SetActive(false);
    }

    void ActivateRenderers(GameObject gameObject, bool active) {
        // Passing true includes inactive children, so renderers under disabled objects are toggled
        // as well.
        foreach (var r in gameObject.transform.GetComponentsInChildren<Renderer>(true)) {
            r.enabled = active;
        }
    }
}
