/*
 * Drives the hero through scripted play sessions and checks launching, flight, camera targeting,
 * bouncers, death, revives, invincibility and clones. Each test calls Play.Start for the "Game"
 * scene before anything else. It then advances the game with Play.Tap and Play.Do commands such as
 * "frames N", "touch X", "untouch X" and "click X". Assertions read state through the Hero
 * property, so every test depends on the BulletBoy singleton that the latest Play.Start left in
 * place.
 */
using UnityEngine;
using Xunit;

public class HeroTests
{
    /// <summary>
    /// Reads BulletBoy.Instance on each access instead of caching it, so it always returns the
    /// current singleton rather than one from an earlier test.
    /// </summary>
    private static BulletBoy Hero
    {
        get { return BulletBoy.Instance; }
    }

    [Fact]
    public void TapFiresTheHeroOnABallisticFlightWithItsTrailAndACheer()
    {
        Play.Start("Game", 1);
        Assert.Equal(CannoneerState.InCannon, Hero.State);
        Assert.Same(Play.Find<Cannon>("Cannon1"), Hero.CurrentCannon);
        // The tap switches the state from InCannon to Flying at once, before any frame is
        // advanced.
        Play.Tap();
        Assert.Equal(CannoneerState.Flying, Hero.State);
        // Starting from float.MinValue ensures the first sampled height is kept; the loop then
        // records the peak over 30 single frames.
        float highest = float.MinValue;
        for (int i = 0; i < 30; i++)
        {
            Play.Do("frames 1");
            highest = Mathf.Max(highest, Hero.transform.position.y);
        }
        // 20 along 45 degrees, against a gravity of 30, peaks near 14.14 * 14.14 / 60 = 3.3.
        Assert.InRange(highest, 3.1f, 3.4f);
        // 14.14 is 20 times cos 45°; checking it after 30 frames shows the horizontal speed stays
        // the same while only y changes.
        Assert.Equal(14.14f, Hero.Speed.x, 2);
        // The camera matches the hero exactly in x and y and sits 20 units behind on z.
        Assert.Equal(Camera.main.transform.position, Hero.transform.position + new Vector3(0, 0, -20));
        TrailRenderer trail = GameObject.Find("BulletBoyTrail").GetComponent<TrailRenderer>();
        // Comparing the tuples checks the trail lifetime and that the trail sits on the hero in
        // one assertion.
        Assert.Equal((0.12f, Hero.transform.position), (trail.time, trail.transform.position));
        // The cheer has not started after 30 frames, but it is playing after 15 more.
        Assert.DoesNotContain("Voz BB Cheer", MainAudio.Playing);
        Play.Do("frames 15");
        Assert.Contains("Voz BB Cheer", MainAudio.Playing);
    }

    [Fact]
    public void LaunchStraightUpFlipsTheHero()
    {
        Play.Start("Game", 1);
        // Identity rotation is the straight-up launch case, and one frame after the tap the hero's
        // orientation is pinned to Vector3.up.
        Hero.CurrentCannon.transform.rotation = Quaternion.identity;
        Play.Tap();
        Play.Do("frames 1");
        Assert.Equal(Vector3.up, Hero.FixedOrientation);
        // After 76 frames in all, the pinned orientation is cleared and the rotation speed limit
        // is -20.
        Play.Do("frames 75");
        Assert.Null(Hero.FixedOrientation);
        Assert.Equal(-20, Hero.MaxRotationSpeed);
    }

    [Fact]
    public void CameraLooksAtTheZoneTargetOfHighestPriority()
    {
        Play.Start("Game", 1);
        GameObject zone = new GameObject("LowZone");
        zone.AddComponent<CameraTarget>().Priority = 0;
        GameObject low = new GameObject("LowBody");
        low.transform.parent = zone.transform;
        low.AddComponent<Collider>();
        GameObject lowTrigger = new GameObject("LowTrigger");
        lowTrigger.transform.parent = low.transform;
        lowTrigger.AddComponent<Collider>();
        lowTrigger.AddComponent<CameraTrigger>();
        Collider target = GameObject.Find("Target").GetComponent<Collider>();
        Play.Tap();
        // Both triggers are entered in the same frame, and the scene's "Target" wins over the
        // priority-0 zone.
        Play.Do("touch CameraTrigger1", "touch LowTrigger", "frames 1");
        Assert.Same(target, Hero.CameraTarget);
        Assert.Equal(target.transform.position.x, Camera.main.transform.position.x, 3);
        // Leaving the winning trigger makes the camera fall back to the remaining zone.
        Play.Do("untouch CameraTrigger1", "frames 1");
        Assert.Same(low.GetComponent<Collider>(), Hero.CameraTarget);
        // With no triggers left, there is no target and the camera x follows the hero.
        Play.Do("untouch LowTrigger", "frames 1");
        Assert.Null(Hero.CameraTarget);
        Assert.Equal(Hero.transform.position.x, Camera.main.transform.position.x, 3);
    }

    [Fact]
    public void BouncerSendsTheHeroOffByItsFields()
    {
        Play.Start("Game", 1);
        Play.Tap();
        Play.Do("frames 5");
        Vector3 before = Hero.Speed;
        Play.Do("touch Bouncer1");
        // With its defaults, the bouncer negates only the vertical speed and keeps x.
        Assert.Equal(new Vector3(before.x, -before.y, 0), Hero.Speed);
        Assert.True(GameObject.Find("Bouncer1").GetComponent<Animation>().isPlaying);
        Bouncer bouncer = Play.Find<Bouncer>("Bouncer1");
        // With Return set and Efficiency 0.5, the whole velocity reverses at half size; for
        // example, (14, -2, 0) becomes (-7, 1, 0).
        bouncer.Return = true;
        bouncer.Efficiency = 0.5f;
        before = Hero.Speed;
        Play.Do("touch Bouncer1");
        Assert.Equal(before * -0.5f, Hero.Speed);
    }

    [Fact]
    public void ObstacleKillsTheHeroWhoRestartsInTheStartCannonWhenTheReviveIsSkipped()
    {
        Play.Start("Game", 1);
        Play.Tap();
        // Hitting the obstacle kills the hero. The visible BB model is swapped for RagdollBB,
        // exactly one particle is emitted and the focus camera gets a nonzero offset.
        Play.Do("frames 5", "touch Obstacle1");
        Assert.Equal(CannoneerState.Dying, Hero.State);
        Assert.True(Hero.FindChild("RagdollBB").gameObject.activeSelf);
        Assert.False(Hero.FindChild("BB").gameObject.activeSelf);
        Assert.Equal(1, Hero.GetComponentInChildren<ParticleEmitter>().particleCount);
        Assert.NotEqual(Vector3.zero, FocusCamera.Instance.Offset);
        // Skipping the revive returns the hero to the start cannon and leaves the revive count
        // untouched.
        Play.Do("frames 60", "click ReviveView.SkipButton", "frames 2");
        Assert.Equal(CannoneerState.InCannon, Hero.State);
        Assert.Same(Play.Find<Cannon>("Cannon1"), Hero.CurrentCannon);
        Assert.True(Hero.FindChild("BB").gameObject.activeSelf);
        Assert.Equal(GameVars.StartRevives, RunnerSaveGame.Revives);
    }

    [Fact]
    public void ReviveSpendsOneAndPutsTheHeroInItsLastCannon()
    {
        Play.Start("Game", 1);
        Play.Tap();
        // Touching Cannon2 loads the hero into it, so the second tap launches from there.
        Play.Do("frames 5", "touch Cannon2", "frames 1");
        Play.Tap();
        // Reviving spends one revive and places the hero in Cannon2, the last cannon it entered.
        Play.Do("frames 5", "touch Obstacle1", "frames 60", "click ReviveView.ReviveButton", "frames 2");
        Assert.Equal(CannoneerState.InCannon, Hero.State);
        Assert.Same(Play.Find<Cannon>("Cannon2"), Hero.CurrentCannon);
        Assert.Equal(GameVars.StartRevives - 1, RunnerSaveGame.Revives);
        Assert.False(Gui2.Instance.ReviveView.Visible);
    }

    [Fact]
    public void WithoutRevivesABoundaryFallRestartsTheLevel()
    {
        Play.Start("Game", 1);
        // With zero revives, the boundary puts the hero in Falling with the fall voice. After 90
        // frames the hero is back in a cannon and the revive view was never shown.
        RunnerSaveGame.ResetRevives(0);
        Play.Tap();
        Play.Do("frames 5", "touch Boundary");
        Assert.Equal(CannoneerState.Falling, Hero.State);
        Assert.Contains("Voz BB Fall", MainAudio.Playing);
        Play.Do("frames 90");
        Assert.Equal(CannoneerState.InCannon, Hero.State);
        Assert.False(Gui2.Instance.ReviveView.Visible);
    }

    [Fact]
    public void InvincibleHeroFliesThroughObstacles()
    {
        Play.Start("Game", 1);
        Play.Tap();
        // Invincibility is set after the launch, and the obstacle then leaves the hero in Flying.
        Hero.Invincible = true;
        Play.Do("frames 5", "touch Obstacle1");
        Assert.Equal(CannoneerState.Flying, Hero.State);
    }

    [Fact]
    public void ClonesReportTheirHitsAndCannonsAndWearTheHerosGear()
    {
        Play.Start("Game", 1);
        BulletBoyClone clone = Play.Find<BulletBoyClone>("BulletBoyClone");
        GameObject cloneCollider = clone.FindChild("Collider").gameObject;
        clone.Waiting = false;
        // SendMessage calls the clone collider's OnTriggerEnter directly with the chosen collider.
        // Entering the cannon trigger sets Waiting and records Cannon2 as CloneCannon.
        cloneCollider.SendMessage("OnTriggerEnter", GameObject.Find("Cannon2Trigger").GetComponent<Collider>());
        Assert.True(clone.Waiting);
        Assert.Same(Play.Find<Cannon>("Cannon2"), clone.CloneCannon);
        // An obstacle marks the clone as Expired and makes its rigidbody non-kinematic.
        cloneCollider.SendMessage("OnTriggerEnter", GameObject.Find("Obstacle1").GetComponent<Collider>());
        Assert.True(clone.Expired);
        Assert.False(cloneCollider.GetComponent<Rigidbody>().isKinematic);
        // The hero's gear is copied onto the clone within one frame.
        Hero.Gear.DrillHelmet[1].SetActive(true);
        Play.Do("frames 1");
        Assert.True(clone.GetComponent<BulletBoyGear>().DrillHelmet[1].activeSelf);
    }
}
