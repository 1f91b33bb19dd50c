/// <summary>
/// Game settings.
/// </summary>
public static class GameVars
{
    public static int StartRevives = 3;
    public static bool CoinsEnabled = true;
    public static int CoinsPerCompleteStatue = 1000;
    public static bool EndlessCityEnabled = true;
    public static bool EndlessJunkEnabled = false;
    public static bool EndlessRuinsEnabled = false;
    public static bool EndlessMinesEnabled = false;

    /// <summary>
    /// One-based numbers of the levels that unlock the bounce helmet and the drill head.
    /// </summary>
    public static int EnableBounceLevel = 3;
    public static int EnableDrillHeadLevel = 5;
}
