/// <summary>
/// The settings button, which opens and closes the settings panel.
/// </summary>
public class Gui2SettingsView : Gui2View
{
    private bool open;

    public Gui2SettingsView()
    {
        AddButton("Button", delegate { open = !open; });
    }

    public bool OpenOrPressed
    {
        get { return open; }
    }

    public override void Hide()
    {
        base.Hide();
        open = false;
    }
}
