// Stand-in for the Play Games saved-games service (GooglePlayGames.BasicApi.SavedGame): one saved game whose
// bytes are kept in memory. A conflicting copy exists only when a test adds one with AddConflict.
using System;

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SelectUIStatus
    {
        SavedGameSelected,
        UserClosedUI
    }

    public enum SavedGameRequestStatus
    {
        Success,
        InternalError
    }

    public interface ISavedGameMetadata
    {
        string Filename { get; }
    }

    public interface IConflictResolver
    {
        void ChooseMetadata(ISavedGameMetadata chosenMetadata);
    }

    public delegate void ConflictCallback(IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData, ISavedGameMetadata unmerged, byte[] unmergedData);

    public static class SavedGameClient
    {
        private class Metadata : ISavedGameMetadata
        {
            public string Filename { get; set; }
        }

        private class Resolver : IConflictResolver
        {
            public ISavedGameMetadata Chosen;

            public void ChooseMetadata(ISavedGameMetadata chosenMetadata)
            {
                Chosen = chosenMetadata;
            }
        }

        private static readonly Metadata game = new Metadata { Filename = "SaveGame" };
        private static byte[] conflict;

        /// <summary>
        /// The saved game's bytes, null until written.
        /// </summary>
        public static byte[] Data { get; private set; }

        /// <summary>
        /// Another device's copy, offered as a conflict at the next open; only tests call this.
        /// </summary>
        public static void AddConflict(byte[] data)
        {
            conflict = data;
        }

        public static void OpenWithManualConflictResolution(string filename, ConflictCallback conflictCallback, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
        {
            // Every filename opens the same single game, so all names share one set of bytes,
            // while the real service keeps a separate saved game per filename.
            game.Filename = filename;
            if (conflict != null)
            {
                Resolver resolver = new Resolver();
                byte[] unmerged = conflict;
                conflict = null;
                conflictCallback(resolver, game, Data ?? new byte[0], new Metadata { Filename = filename }, unmerged);
                if (resolver.Chosen == null)
                {
                    completedCallback(SavedGameRequestStatus.InternalError, null);
                    return;
                }
            }
            completedCallback(SavedGameRequestStatus.Success, game);
        }

        public static void CommitUpdate(ISavedGameMetadata metadata, byte[] data, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            Data = data;
            callback(SavedGameRequestStatus.Success, metadata);
        }

        public static void ShowSelectSavedGameUI(Action<SelectUIStatus, ISavedGameMetadata> callback)
        {
            callback(Data == null ? SelectUIStatus.UserClosedUI : SelectUIStatus.SavedGameSelected, game);
        }

        public static void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> callback)
        {
            callback(Data == null ? SavedGameRequestStatus.InternalError : SavedGameRequestStatus.Success, Data);
        }
    }
}
