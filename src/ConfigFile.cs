using System;
using System.IO;

public static class ConfigFile
{
    /// <summary>
    /// The text of a config file shipped with the game, or null when there is none.
    /// </summary>
    public static string Read(string fileName)
    {
        string path = Path.Combine(AppContext.BaseDirectory, "Config", fileName);
        return File.Exists(path) ? File.ReadAllText(path) : null;
    }
}
