/// <summary>
/// Presents the endless levels once they are unlocked; until it is dismissed the map camera
/// does not drag (Gui2.OnlyTouchView).
/// </summary>
public class Gui2EndlessTutorialView : Gui2View
{
    public Gui2EndlessTutorialView()
    {
        AddButton("OkButton", delegate
        {
            Hide();
            Gui2.Instance.OnlyTouchView = null;
            RunnerSaveGame.EndlessTutorialComplete = true;
        });
    }

    public void DoTutorial()
    {
        bool unlocked = GameVars.EndlessCityEnabled || GameVars.EndlessJunkEnabled || GameVars.EndlessRuinsEnabled || GameVars.EndlessMinesEnabled;
        if (unlocked && !RunnerSaveGame.EndlessTutorialComplete)
        {
            Show();
            Gui2.Instance.OnlyTouchView = this;
        }
    }
}
