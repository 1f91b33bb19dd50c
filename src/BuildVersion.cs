/// <summary>
/// Holds static, platform-specific lists of asset bundle file names for Android and iOS, plus a
/// build identifier string and a bundle version string, all as public mutable static fields.
/// </summary>
public static class AssetBundlesAndroid
{
    public static string[] Bundles = new string[]
    {
        "runnerindustrial_055f5893ae097d65ec5da8603cf85b62.default",
        "runnermines_91fea2b3d662a7c01ad29e2d8d13ad76.default",
        "runnerruins_086c2f656ab76144e6e750ff19e8a56c.default"
    };
}
public static class AssetBundlesiOS
{
    public static string[] Bundles = new string[]
    {
        "runnerindustrial_0bf753dd243077de12c79944ed77095a.default",
        "runnermines_be5959e8e5cc8fb36c81cf5a9ad73576.default",
        "runnerruins_8407a7f93034c69825174ee3770105bc.default"
    };
}
public static class Build
{
    public static string VersionString = "10 2015-10-09T19:27:15 289b4e2";
    public static string BundleVersion = "10";
}
