using UnityEngine;

public static class Performance
{
    /// <summary>
    /// A device with less than 1 GB of memory; the map turns its particles off there.
    /// </summary>
    public static bool IsSlowDevice
    {
        get { return SystemInfo.systemMemorySize < 1024; }
    }
}
