/*
 * Singleton component that moves the contents of RunnerSaveGame.Store between memory, a YAML file
 * in the persistent data folder, an iCloud document through JCloudDocument, and a Google Play
 * Games saved game. On Awake it merges the local file into the store and opens the Google save;
 * Start registers for iCloud external changes, each of which triggers a load. Every load merges
 * into the store rather than replacing it, and the loads end by writing the merged result back.
 * The Updating flag marks a cloud load in progress, during which iCloud saves are skipped.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using System.Text;

public class SaveGameBehaviour : BaseMonoBehaviour
{
    /// <summary>
    /// Set by Awake or found lazily by Instance; cleared in OnDestroy only by the object it points
    /// at.
    /// </summary>
    private static SaveGameBehaviour instance = null;
	/// <summary>
	/// Shared by all CreateInstance coroutines so that only the first creates a GameObject; reset
	/// in OnDestroy.
	/// </summary>
	private static bool creatingInstance = false;

    /// <summary>
    /// True while a cloud load runs; iCloudSaveCoroutine checks it and cancels.
    /// </summary>
    [HideInInspector]
    public bool Updating = false;

    /// <summary>
    /// Appended to Application.persistentDataPath, so the leading slash is part of the path.
    /// </summary>
    static string LocalPath = "/SaveGame.yaml";

    /// <summary>
    /// A second copy destroys its own GameObject and returns before loading, so only the first
    /// instance merges the local file. LoadLocal runs before GoogleCloudLoad, so the store already
    /// holds local data when the Google save opens and is written back.
    /// </summary>
    protected override void Awake() {
        if (instance != null && instance != this) {
            Debug.LogError("There are two instances of SaveGameBehaviour!");
            Destroy(this.gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(instance.gameObject);
        LoadLocal();
        GoogleCloudLoad();
    }

    /// <summary>
    /// Each external change notification runs a full iCloud load and merge followed by a save.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        JCloudDocument.RegisterExternalChangesCallback(iCloudDocumentExternalChangesCallbackFunction);
    }

    /// <summary>
    /// Called when the object destroyed
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Only the current instance clears the static fields, so destroying a duplicate leaves
        // them alone; resetting creatingInstance lets a later RunOnInstance create a new object.
        if(instance == this) {
            instance = null;
            creatingInstance = false;
        }
    }

    /// <summary>
    /// Falls back to a scene search when the field is null and marks a found object to survive
    /// scene loads; it can still return null.
    /// </summary>
    public static SaveGameBehaviour Instance {
        get {
            if(instance == null) {
                instance = FindObjectOfType(typeof(SaveGameBehaviour)) as SaveGameBehaviour;
                if(instance != null)
                    DontDestroyOnLoad(instance.gameObject);
            }
            return instance;
        }
    }

    public static bool HasInstance()
    {
        return Instance != null;
    }

    /// <summary>
    /// Checks the field only, without the scene search that Instance and HasInstance perform.
    /// </summary>
    public static bool InstanceDestroyed
    {
        get
        {
            return instance == null;
        }
    }

    /// <summary>
    /// Runs the action at once when an instance exists; otherwise starts CreateInstance on the
    /// given context, so the context must be able to run coroutines and the action runs only after
    /// two frame ends.
    /// </summary>
    public static void RunOnInstance(MonoBehaviour context, Action onInstance)
    {
        if(Instance != null) {
            onInstance();
        }
        else {
            context.StartCoroutine(CreateInstance(onInstance));
        }
    }

    /// <summary>
    /// AddComponent runs the new component's Awake at once, so the local file is merged and the
    /// Google save opened before the waits begin.
    /// </summary>
    static IEnumerator CreateInstance(Action onInstance)
    {
        // While the flag is set, later calls only wait and never create a second object. It is
        // reset when the instance is destroyed, so the next call creates a new one.
        if(!creatingInstance) {
            creatingInstance = true;
            var go = new GameObject("SaveGame");
            go.AddComponent<SaveGameBehaviour>();
        }
        //Wait for end of frame twice so the instance initializes.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        onInstance();
    }

    /// <summary>
    /// Save the savegame to iCloud drive, if accesible.
    /// </summary>
    public void iCloudSave()
    {
        // Returns without writing when the cloud document store is unavailable; otherwise the
        // write runs asynchronously.
        if (!JCloudDocument.PollCloudDocumentAvailability())
        {
            return;
        }

        StartCoroutine(iCloudSaveCoroutine());
    }

    static string iCloudPath = "SaveGame.yaml";

    /// <summary>
    /// Takes its snapshot of the store when the coroutine runs, not when iCloudSave was called. The
    /// operation is polled once per frame, and its outcome is only logged.
    /// </summary>
    IEnumerator iCloudSaveCoroutine()
    {
        if(Updating) {
            Debug.Log("iCloud: cancel save while loading");
            yield break;
        }

        UTF8Encoding encoder = new UTF8Encoding();

        string text = RunnerSaveGame.Store.Save();
        byte[] textBytes = encoder.GetBytes(text);

        Debug.Log("iCloud saving document");

        JCloudDocumentOperation operation = JCloudDocument.FileWriteAllBytes(
            iCloudPath, textBytes
        );

        while (!operation.finished) yield return null;

        Debug.Log("iCloud save finished " + (operation.error.HasValue ? operation.error.Value.ToString() : "no error"));
    }

    private void iCloudLoad()
    {
        StartCoroutine(iCloudLoadCoroutine());
    }

    /// <summary>
    /// Updating stays set for the whole load and is cleared on every exit, including each error
    /// return, so later iCloud saves are not blocked.
    /// </summary>
    IEnumerator iCloudLoadCoroutine()
    {
        Debug.Log("iCloud Loading");
        Updating = true;

        JCloudDocumentOperation operation = JCloudDocument.FileHasConflictVersions(
            iCloudPath
        );

        while (!operation.finished) yield return null;

        // CloudUnavailable is not treated as fatal here; the coroutine continues past this check.
        if (operation.error.HasValue && operation.error.Value != JCloudDocumentError.CloudUnavailable)
        {
            HandleDocumentError(operation.error.Value);
            Updating = false;
            yield break;
        }

        // With conflicts, every version is read and merged in turn, so the greater-value and OR
        // rules of Merge combine all of them.
        if ((bool?)operation.result == true) {
            //iCloud Conflict
            Debug.Log("iCloud: Reading with conflicts");

            operation = JCloudDocument.FileFetchAllVersions(iCloudPath);

            while (!operation.finished) yield return null;

            if (operation.error.HasValue)
            {
                HandleDocumentError(operation.error.Value);
                Updating = false;
                yield break;
            }

            JCloudDocumentVersions versions = (JCloudDocumentVersions)operation.result;

            foreach(var metadata in versions.versionsMetadata) {
                operation = JCloudDocument.FileReadVersionBytes(
                    iCloudPath, metadata.uniqueIdentifier
                );

                while (!operation.finished) yield return null;

                if (operation.error.HasValue)
                {
                    HandleDocumentError(operation.error.Value);
                    Updating = false;
                    yield break;
                }

                byte[] saveBytes = operation.result as byte[];
                if(saveBytes != null) {
                    UTF8Encoding encoder = new UTF8Encoding();
                    // Each merge raises Store.Changed, so RunnerSaveGame clears its level cache
                    // once per version.
                    RunnerSaveGame.Store.Merge(new SaveGameStore(encoder.GetString(saveBytes)));
                }
            }
        }
        else {
            Debug.Log("iCloud: Reading without conflicts");
            operation = JCloudDocument.FileReadAllBytes(
                iCloudPath
            );

            while (!operation.finished) yield return null;

            if (operation.error.HasValue)
            {
                HandleDocumentError(operation.error.Value);
                Updating = false;
                yield break;
            }

            byte[] saveBytes = operation.result as byte[];
            if(saveBytes != null) {
                UTF8Encoding encoder = new UTF8Encoding();
                RunnerSaveGame.Store.Merge(new SaveGameStore(encoder.GetString(saveBytes)));
            }
            else {
                Debug.Log("iCloud no document found");
            }
        }

        // Updating is cleared before iCloudSave, since the save coroutine cancels while it is set;
        // the merged store then replaces the cloud document.
        Updating = false;
        Debug.Log("iCloud: save after merge load");
        iCloudSave();
    }

    private void HandleDocumentError(JCloudDocumentError documentError)
    {
        Debug.LogError("iCloud document error: " + documentError);
    }

    private void iCloudDocumentExternalChangesCallbackFunction(JCloudDocumentExternalChange[] changes)
    {
        Debug.Log("CloudDocumentExternalChanges");
        iCloudLoad();
    }

    /// <summary>
    /// Lets the player pick a saved game; GoogleCloudSelectSave merges it.
    /// </summary>
    public void GoogleCloudShowSelectSavedGame()
    {
        GooglePlayGames.BasicApi.SavedGame.SavedGameClient.ShowSelectSavedGameUI(GoogleCloudSelectSave);
    }

    /// <summary>
    /// Only a selected save that reads successfully is merged; nothing is written back from here.
    /// </summary>
    private void GoogleCloudSelectSave(GooglePlayGames.BasicApi.SavedGame.SelectUIStatus status, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata savedGame)
    {
        if (status != GooglePlayGames.BasicApi.SavedGame.SelectUIStatus.SavedGameSelected)
        {
            return;
        }
        GooglePlayGames.BasicApi.SavedGame.SavedGameClient.ReadBinaryData(savedGame, (readStatus, data) => {
            if (readStatus == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
            {
                RunnerSaveGame.Store.Merge(new SaveGameStore(System.Text.Encoding.UTF8.GetString(data)));
            }
        });
    }

    /// <summary>
    /// Null until the open callback runs; GoogleCloudSave does nothing while it is null.
    /// </summary>
    GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata googleSavedGame;

    /// <summary>
    /// Opens the save named "SaveGame" with conflicts sent to GoogleConflictCallback. The lambda
    /// stores the metadata before calling GoogleCompleteOpenCallback, so the GoogleCloudSave made
    /// there can use it.
    /// </summary>
    public void GoogleCloudLoad()
    {   
        Updating = true;
        GooglePlayGames.BasicApi.SavedGame.SavedGameClient.OpenWithManualConflictResolution("SaveGame", GoogleConflictCallback, (status, metadata) => {
            googleSavedGame = metadata;
            GoogleCompleteOpenCallback(status, metadata);
        });
    }

    /// <summary>
    /// Writes the store to the Google saved game once it is open.
    /// </summary>
    public void GoogleCloudSave()
    {
        if (googleSavedGame != null)
        {
            // Serializes a fresh snapshot of the store as UTF-8; OnGoogleSavedGameWritten only
            // logs the result.
            GooglePlayGames.BasicApi.SavedGame.SavedGameClient.CommitUpdate(googleSavedGame, System.Text.Encoding.UTF8.GetBytes(RunnerSaveGame.Store.Save()), OnGoogleSavedGameWritten);
        }
    }

    public void OnGoogleSavedGameWritten(GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata game)
    {
        if (status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
        {
            Debug.Log("GoogleCloud Save Success");
        }
        else
        {
            Debug.LogError("GoogleCloud error saving: " + status);
        }
    }

    /// <summary>
    /// Calls GoogleCloudSave whatever the status, then clears Updating.
    /// </summary>
    private void GoogleCompleteOpenCallback(GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata metadata)
    {
        Debug.Log("GoogleCloud CompleteOpenCallback " + status);

        GoogleCloudSave();
        Updating = false;
    }

    /// <summary>
    /// Both conflicting copies are merged into the live store, so it holds the greater counters and
    /// ORed level flags of the local state and both copies; choosing the original metadata settles
    /// the conflict.
    /// </summary>
    private void GoogleConflictCallback(GooglePlayGames.BasicApi.SavedGame.IConflictResolver resolver, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata original, byte[] originalData, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata unmerged, byte[] unmergedData)
    {
        Debug.Log("GoogleCloud ConflictCallback");

        RunnerSaveGame.Store.Merge(new SaveGameStore(System.Text.Encoding.UTF8.GetString(originalData)));
        RunnerSaveGame.Store.Merge(new SaveGameStore(System.Text.Encoding.UTF8.GetString(unmergedData)));

        resolver.ChooseMetadata(original);
    }

    /// <summary>
    /// Overwrites the file with the full YAML of the store; exceptions from File.WriteAllText are
    /// not caught here.
    /// </summary>
    public static void SaveLocal()
    {
        string text = RunnerSaveGame.Store.Save();
        File.WriteAllText(Application.persistentDataPath + LocalPath, text);
    }

    /// <summary>
    /// Merges rather than replaces, so values already in the store combine with the file by Merge's
    /// rules; a missing file leaves the store as it is.
    /// </summary>
    public static void LoadLocal()
    {
        string filePath = Application.persistentDataPath + LocalPath;
        if(File.Exists(filePath)) {
            string text = File.ReadAllText(filePath);
            RunnerSaveGame.Store.Merge(new SaveGameStore(text));
        }
    }
}
