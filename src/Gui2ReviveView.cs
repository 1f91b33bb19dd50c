using System.Collections;

/// <summary>
/// Offers the dying hero a revive while the player has revives.
/// </summary>
public class Gui2ReviveView : Gui2View
{
    private readonly Gui2Label revives;
    private readonly Gui2Button reviveButton;
    private readonly Gui2Button skipButton;

    public Gui2ReviveView()
    {
        revives = AddLabel("Revives");
        reviveButton = AddButton("ReviveButton");
        skipButton = AddButton("SkipButton");
    }

    public override void Refresh()
    {
        revives.text = RunnerSaveGame.Revives.ToString();
    }

    /// <summary>
    /// Ends at once without revives; else waits for a button. Taking the revive spends one and puts the hero
    /// back in play from the last cannon it entered.
    /// </summary>
    public IEnumerator ReviveCoroutine()
    {
        if (RunnerSaveGame.Revives <= 0)
        {
            yield break;
        }
        bool? revive = null;
        reviveButton.Click = delegate { revive = true; };
        skipButton.Click = delegate { revive = false; };
        Show();
        while (revive == null)
        {
            yield return TickerWait.ForUpdate();
        }
        Hide();
        if (revive.Value)
        {
            RunnerSaveGame.AddRevives(-1);
            Runner.Instance.Revive();
        }
    }
}
