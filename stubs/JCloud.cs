// Stand-in for the iCloud documents plug-in (JCloudDocument): documents are files in the folder "iCloud" under
// the persistent data path and every operation finishes at once. Conflict versions exist only when a test adds
// them with AddConflictVersion; writing a document resolves them. A change to a document made by anyone but
// this plug-in is reported, on the next frame, to the registered callback.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public enum JCloudDocumentError
{
    CloudUnavailable,
    DocumentNotFound
}

public class JCloudDocumentOperation
{
    public bool finished { get; internal set; }
    public JCloudDocumentError? error { get; internal set; }
    public object result { get; internal set; }
}

public class JCloudDocumentVersionMetadata
{
    public string uniqueIdentifier { get; internal set; }
}

public class JCloudDocumentVersions
{
    public JCloudDocumentVersionMetadata[] versionsMetadata { get; internal set; }
}

public class JCloudDocumentExternalChange
{
    public string path { get; internal set; }
}

public static class JCloudDocument
{
    private const string Current = "current";
    private static readonly Dictionary<string, List<byte[]>> conflicts = new Dictionary<string, List<byte[]>>();
    private static readonly Dictionary<string, DateTime> written = new Dictionary<string, DateTime>();
    private static Action<JCloudDocumentExternalChange[]> externalChanges;

    private static string Folder
    {
        get { return Path.Combine(Application.persistentDataPath, "iCloud"); }
    }

    private static JCloudDocumentOperation Done(object result, JCloudDocumentError? error = null)
    {
        return new JCloudDocumentOperation { finished = true, result = result, error = error };
    }

    public static bool PollCloudDocumentAvailability()
    {
        // Always true here, while the real plug-in reports whether iCloud documents can be reached
        // on the device.
        return true;
    }

    public static JCloudDocumentOperation FileWriteAllBytes(string path, byte[] bytes)
    {
        Directory.CreateDirectory(Folder);
        string file = Path.Combine(Folder, path);
        File.WriteAllBytes(file, bytes);
        written[path] = File.GetLastWriteTimeUtc(file);
        conflicts.Remove(path);
        return Done(true);
    }

    public static JCloudDocumentOperation FileReadAllBytes(string path)
    {
        string file = Path.Combine(Folder, path);
        return File.Exists(file) ? Done(File.ReadAllBytes(file)) : Done(null);
    }

    public static JCloudDocumentOperation FileHasConflictVersions(string path)
    {
        return Done(conflicts.ContainsKey(path));
    }

    public static JCloudDocumentOperation FileFetchAllVersions(string path)
    {
        List<JCloudDocumentVersionMetadata> versions = new List<JCloudDocumentVersionMetadata>();
        versions.Add(new JCloudDocumentVersionMetadata { uniqueIdentifier = Current });
        if (conflicts.TryGetValue(path, out List<byte[]> others))
        {
            for (int i = 0; i < others.Count; i++)
            {
                versions.Add(new JCloudDocumentVersionMetadata { uniqueIdentifier = i.ToString() });
            }
        }
        return Done(new JCloudDocumentVersions { versionsMetadata = versions.ToArray() });
    }

    public static JCloudDocumentOperation FileReadVersionBytes(string path, string uniqueIdentifier)
    {
        if (uniqueIdentifier == Current)
        {
            return FileReadAllBytes(path);
        }
        if (conflicts.TryGetValue(path, out List<byte[]> others) && int.TryParse(uniqueIdentifier, out int i) && i < others.Count)
        {
            return Done(others[i]);
        }
        return Done(null, JCloudDocumentError.DocumentNotFound);
    }

    /// <summary>
    /// Adds another device's version of a document; only tests call this.
    /// </summary>
    public static void AddConflictVersion(string path, byte[] bytes)
    {
        if (!conflicts.ContainsKey(path))
        {
            conflicts[path] = new List<byte[]>();
        }
        conflicts[path].Add(bytes);
    }

    public static void RegisterExternalChangesCallback(Action<JCloudDocumentExternalChange[]> callback)
    {
        if (externalChanges == null)
        {
            GameObject watcher = new GameObject("JCloudDocumentWatcher");
            UnityEngine.Object.DontDestroyOnLoad(watcher);
            watcher.AddComponent<JCloudDocumentWatcher>();
        }
        externalChanges = callback;
    }

    /// <summary>
    /// Reports the documents whose files changed since this plug-in last wrote or saw them.
    /// </summary>
    internal static void CheckExternalChanges()
    {
        if (!Directory.Exists(Folder))
        {
            return;
        }
        List<JCloudDocumentExternalChange> changes = new List<JCloudDocumentExternalChange>();
        foreach (string file in Directory.GetFiles(Folder))
        {
            string path = Path.GetFileName(file);
            DateTime time = File.GetLastWriteTimeUtc(file);
            if (!written.TryGetValue(path, out DateTime known) || known != time)
            {
                written[path] = time;
                changes.Add(new JCloudDocumentExternalChange { path = path });
            }
        }
        if (changes.Count > 0)
        {
            externalChanges(changes.ToArray());
        }
    }
}

public class JCloudDocumentWatcher : MonoBehaviour
{
    void Update()
    {
        JCloudDocument.CheckExternalChanges();
    }
}
