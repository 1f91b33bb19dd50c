/// <summary>
/// A level's number, part name and place, with the button that plays it.
/// </summary>
public class Gui2LevelView : Gui2View
{
    public readonly Gui2Button PlayButton;
    private readonly Gui2Label title;

    public Gui2LevelView()
    {
        title = AddLabel("Title");
        PlayButton = AddButton("PlayButton");
    }

    public void ShowWithLevel(RunnerLevel level)
    {
        title.text = "Level " + level.Number + ": " + level.Title + ", " + level.Location;
        Show();
    }
}
