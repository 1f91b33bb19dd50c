using System.Collections;

/// <summary>
/// The end of the game, after the last level.
/// </summary>
public class Gui2EndGameView : Gui2View
{
    public float Delay = 2;

    public void ShowWithDelay()
    {
        GlobalTicker.Run(ShowLater());
    }

    private IEnumerator ShowLater()
    {
        yield return TickerWait.ForSeconds(Delay);
        Show();
    }
}
