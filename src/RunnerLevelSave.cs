using System.Text.Json;

/// <summary>
/// The saved state of one level, kept in the save game as JSON text.
/// </summary>
public class RunnerLevelSave
{
    private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

    public int LevelIndex;
    public bool Playable;
    public bool PlayableCheck;
    public bool Completed;
    public bool CompletedChecked;
    public bool PieceGrabbed;
    public bool PieceChecked;

    /// <summary>
    /// Throws on text that is not such JSON.
    /// </summary>
    public static RunnerLevelSave FromJson(string json)
    {
        return JsonSerializer.Deserialize<RunnerLevelSave>(json, options);
    }

    public string ToJson()
    {
        return JsonSerializer.Serialize(this, options);
    }
}
