/*
 * Trigger zones that show an animated power-up hint when the matching cannoneer enters and hide it
 * on exit; a checkpoint reset hides the view instantly and lets the hint show again.
 */
using UnityEngine;

public class BouncyInGameTutorial : BaseMonoBehaviour
{
    /// <summary>
    /// Static, as is played, so every bouncy trigger shares one show and one hide until reset.
    /// </summary>
    private static bool hidden;
    
    static bool played = false;

    public override void CheckpointReset()
    {
        base.CheckpointReset();
        Gui2.RunOnInstance(this, () => Gui2.Instance.BouncyHintView.Hide());
        played = false;
        hidden = false;
    }

    void OnTriggerEnter(Collider other)
    {
        if (Cannoneer.FromCollider(other) != BulletBoy)
            return;

        // Only on the level just before the enable level, e.g. enable level 5 means LoadLevel 4,
        // while the power-up is enabled.
        if (Runner.Instance.LoadLevel != GameVars.EnableBounceLevel - 1
            || !PowerUpManager.Instance.Bouncy.Enabled || played)
            return;

        played = true;
        Gui2.Instance.BouncyHintView.ShowAnimated();
    }

    void OnTriggerExit(Collider other)
    {
        if (Cannoneer.FromCollider(other) != BulletBoy)
            return;

        if (hidden)
            return;

        Gui2.Instance.BouncyHintView.HideAnimated();
        hidden = true;
    }
}

public class HotHeadInGameTutorial : BaseMonoBehaviour
{
    /// <summary>
    /// Per instance, so each trigger shows its hint once.
    /// </summary>
    bool played;
    
    public override void CheckpointReset()
    {
        base.CheckpointReset();
        Gui2.RunOnInstance(this, () => Gui2.Instance.DrillHeadHintView.Hide());
        played = false;
    }
    
    void OnTriggerEnter(Collider other)
    {
        if (Cannoneer.FromCollider(other) != BulletBoy)
            return;

        if (Runner.Instance.LoadLevel != GameVars.EnableDrillHeadLevel - 1
            || !PowerUpManager.Instance.DrillHead.Enabled || played)
            return;

        played = true;
        Gui2.Instance.DrillHeadHintView.ShowAnimated();
    }

    void OnTriggerExit(Collider other)
    {
        if (Cannoneer.FromCollider(other) != BulletBoy)
            return;
        // With no hidden flag, every exit hides the view again.
        Gui2.Instance.DrillHeadHintView.HideAnimated();
    }
}
