/*
 * Each tick after the player character updates, this picks the point the focus camera aims at. If
 * the character supplies its own camera target, the custom target is cleared. Once the character
 * is below the sections, the level has ended, or it has been dying longer than
 * FollowAfterDeathTime, the camera freezes on the last recorded target. While flying or dying it
 * follows by default and records that position. Otherwise it aims ahead of the character,
 * optionally following the wind path and staying clear of the wall.
 */
using UnityEngine;

public class RunnerCamera : SingletonMonoBehaviour<RunnerCamera>
{
    public float EdgeDistance = 5.0f;
    public float FollowAfterDeathTime = 0.6F;

    float dieTime = 0.0F;
    FocusCamera focusCamera;
    Vector3 lastTargetNotFalling;

    public override void Init()
    {
        base.Init();

        focusCamera = FocusCamera.Instance;

        LocalTickerAdd(TickerPriority.AfterBulletBoy, Tick);
    }

    public override void CheckpointReset()
    {
        base.CheckpointReset();

        dieTime = 0.0F;
    }

    public override void ReviveReset()
    {
        base.ReviveReset();

        dieTime = 0.0F;
    }

    void Tick()
    {
        // A dieTime of zero means no death has been recorded. It is latched on the first dying
        // tick, so later ticks measure elapsed time from that moment. Checkpoint and revive clear
        // it back to zero.
        if ((BulletBoy.State == CannoneerState.Dying) && (dieTime == 0.0F)) {
            dieTime = GameTime.FixedTime;
        }

        if (BulletBoy.CameraTarget != null) {
            focusCamera.CustomTarget = null;
            return;
        }

        if (Runner.Instance.IsBelowSections(BulletBoy) ||
            Runner.Instance.LevelEnded ||
            ((dieTime != 0.0F) && (GameTime.FixedTime - dieTime > FollowAfterDeathTime))) {
            focusCamera.CustomTarget = lastTargetNotFalling;
            return;
        } else if ((BulletBoy.State == CannoneerState.Flying) ||
                   (BulletBoy.State == CannoneerState.Dying)) {
            focusCamera.CustomTarget = null;
            // Moves back from the current focus point along the camera's view axis by DefaultZ.
            // This gives a position that can later be reused as a frozen custom target.
            lastTargetNotFalling = focusCamera.target - focusCamera.DefaultZ *
                (focusCamera.transform.localRotation * Vector3.back);
            return;
        }

        // The horizontal distance from the viewport's left edge to the camera centre at the
        // default depth, which is half the visible world width.
        float distanceFromCenter = Mathf.Abs(focusCamera.GetComponent<Camera>().ViewportToWorldPoint(
                new Vector3(0.0F, 0.0F, focusCamera.DefaultZ)).x - focusCamera.transform.position.x);

        var target = BulletBoy.transform.position;
        // Places the character EdgeDistance units from the left edge. For example, a half width of
        // 12 and an EdgeDistance of 5 put the target 7 units right of the character.
        target.x += distanceFromCenter - EdgeDistance;

        var path = Runner.Instance.CurrentScene.Path;

        if ((path != null) && (BulletBoy.Wind != null) &&
            !Runner.Instance.IsEndCannonFired) {
            target.x += 2.0F;
            // While the character is in wind and the end cannon has not fired, the target height
            // follows the path, sampled one unit ahead of the shifted x.
            target.y = path.GetPathPosition(path.GetPointAtX(target.x + 1.0F)).y;
        }

        if (Runner.Instance.Wall != null) {
            var wallX = Runner.Instance.Wall.transform.position.x +
                distanceFromCenter - 3.0F;
            // Clamps the target so the left edge of the view stays no more than 3 units behind the
            // wall.
            if (target.x < wallX) {
                target.x = wallX;
            }
        }

        if (target.z > 1.0F) {
            target.z = 0.0F;
        }

        focusCamera.CustomTarget = lastTargetNotFalling = target;
    }
}
