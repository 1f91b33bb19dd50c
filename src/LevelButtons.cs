/// <summary>
/// The level buttons of the map, one a level.
/// </summary>
public class LevelButtons : SingletonMonoBehaviour<LevelButtons>
{
    public Gui2LevelButton[] Buttons = new Gui2LevelButton[0];
}
