/// <summary>
/// The chest that holds a newly grabbed statue piece.
/// </summary>
public class Gui2OpenChestView : Gui2View
{
    public readonly Gui2Button NextButton;
    private readonly Gui2Label piece;
    /// <summary>
    /// Refresh reads the part name from StatueMeshes through these indices, so they must be valid
    /// there.
    /// </summary>
    private int statue;
    private int part;

    public Gui2OpenChestView()
    {
        piece = AddLabel("Piece");
        NextButton = AddButton("NextButton");
    }

    public void ShowAnimated(int statue, int part)
    {
        this.statue = statue;
        this.part = part;
        Show();
    }

    public override void Refresh()
    {
        // The text is looked up again on every refresh rather than stored once.
        piece.text = StatueMeshes.Instance.Statues[statue].PartNames[part];
    }
}
