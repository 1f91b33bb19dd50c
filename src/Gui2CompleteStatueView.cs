/// <summary>
/// A view of a completed statue, or of its reward, with a continue button.
/// </summary>
public class Gui2CompleteStatueView : Gui2View
{
    public readonly Gui2Label CoinsText;
    public readonly Gui2Button ContinueButton;

    public Gui2CompleteStatueView()
    {
        CoinsText = AddLabel("CoinsText");
        ContinueButton = AddButton("ContinueButton");
    }
}
