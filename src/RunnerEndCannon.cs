/*
 * Drives the level-ending cannon. Start sets the attached Cannon to auto-fire after ConsumeTime
 * and hooks its enter and fire events. Entering stops the wall, makes the player invincible, and
 * switches music, ambience and animation. Firing starts Arrive, which waits FlyTime, takes control
 * from the player, swaps to the end-level camera and starts a shake. Reset re-enables the main
 * camera, stops the shake and stops the ambience loop.
 */
using System;
using System.Collections;
using UnityEngine;

public class RunnerEndCannon : BaseMonoBehaviour {
    public float ConsumeTime = 1.0F;
    public float FlyTime = 1.0F;

    IEnumerator shakeCoroutine;
    Cannon cannon;

    [HideInInspector]
    public bool Arrived;
    Camera mainCamera;

    protected override void Start() {
        base.Start();
        cannon = GetComponent<Cannon>();
        // Without a Cannon component nothing is configured and no events are hooked.
        if (cannon == null) {
            return;
        }

        cannon.AutoFire = true;
        cannon.AutoFireDelay = ConsumeTime;

        cannon.OnEnter += delegate {
            Runner.Instance.Wall.StopMoving();
            BulletBoy.Invincible = true;
            cannon.KeepAliveAlways = true;

            MainAudio.FadeOut("musicFadeVolume", 0.5F);
            MainAudio.PlaySound("CannonEndLevel");
            MainAudio.PlaySound("End Lvl 3D Ambience Loop");
            MainAudio.FadeIn("ambienceVolume", 1.0F);

            this.PlayAnimation("SuperFire");
        };

        cannon.Fired += delegate {
            GlobalTicker.Run(Arrive());
        };
    }

    IEnumerator Arrive() {
        // Stored so that Reset can re-enable the same camera that is disabled below.
        mainCamera = Camera.main;
        MainAudio.PlaySound("EndLevel Music Cue");

        yield return TickerWait.ForSeconds(FlyTime);

        Arrived = true;
        BulletBoy.CedeControl();

        mainCamera.enabled = false;
        BulletBoy.EndLevelCamera.gameObject.SetActive(true);

        MainAudio.PlaySound("Voz BB Long Cheer");

        yield return TickerWait.ForCoroutine(CameraUtil.Interpolate(mainCamera,
                BulletBoy.EndLevelCamera, BulletBoy.EndLevelCamera, 0.3F));

        // The coroutine is kept in a field so Reset can stop it and clear it.
        shakeCoroutine = CameraUtil.ShakeCamera(BulletBoy.EndLevelCamera.transform, -1.0F, 0.05F);
        GlobalTicker.Run(shakeCoroutine);
    }

    public void Leave(Action onEnd) {
        MainAudio.FadeOut("ambienceVolume", 0.5F, delegate {
                        MainAudio.StopSound("End Lvl 3D Ambience Loop");
                    });
        // onEnd runs immediately, not after the fade; only stopping the ambience loop waits for
        // the fade to finish.
        onEnd();
    }

    public void Reset() {
        if (mainCamera != null) {
            mainCamera.enabled = true;
        }

        Arrived = false;

        GlobalTicker.Stop(shakeCoroutine);
        shakeCoroutine = null;

        MainAudio.StopSound("End Lvl 3D Ambience Loop");
    }
}
