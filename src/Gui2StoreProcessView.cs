/// <summary>
/// Shown while a store transaction runs; shows the store's error when it fails.
/// </summary>
public class Gui2StoreProcessView : Gui2View
{
    private readonly Gui2Label message;

    public Gui2StoreProcessView()
    {
        message = AddLabel("Message");
        AddButton("OkButton", Hide);
    }

    public override void Show()
    {
        message.text = "Processing";
        base.Show();
    }

    public void StoreError(string error)
    {
        Show();
        message.text = error.Length > 0 ? "Store error: " + error : "Store error";
    }
}
