// Stand-in for the Google Play Games saved-game API (GooglePlayGames.BasicApi.SavedGame). A slot
// is the file <PlayGamesPlatform.SavedGamesFolder>/<name>. A file <name>.unmerged beside it is a
// second version not yet merged: opening then raises a conflict, the version the resolver chooses
// is kept as the slot, the other removed, and the open completes. Callbacks come at once.
using System;
using System.IO;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus { Success, TimeoutError, InternalError, AuthenticationError, BadInputError }

    /// <summary>
    /// Metadata here gives only IsOpen and Filename, while the plugin's also carries description,
    /// timestamps and played time.
    /// </summary>
    public interface ISavedGameMetadata
    {
        bool IsOpen { get; }
        string Filename { get; }
    }

    public interface IConflictResolver
    {
        void ChooseMetadata(ISavedGameMetadata chosenMetadata);
    }

    public delegate void ConflictCallback(IConflictResolver resolver, ISavedGameMetadata original,
        byte[] originalData, ISavedGameMetadata unmerged, byte[] unmergedData);

    public struct SavedGameMetadataUpdate
    {
        public class Builder
        {
            /// <summary>
            /// The update built here holds nothing and CommitUpdate ignores it, so description,
            /// cover image and played time are never saved, unlike the plugin.
            /// </summary>
            public SavedGameMetadataUpdate Build() { return new SavedGameMetadataUpdate(); }
        }
    }

    public sealed class SavedGameClient
    {
        private readonly ILocalUser user;

        internal SavedGameClient(ILocalUser user)
        {
            this.user = user;
        }

        /// <summary>
        /// The source argument is ignored here; the slot is always the local file.
        /// </summary>
        public void OpenWithManualConflictResolution(string filename, DataSource source, bool prefetchDataOnConflict,
            ConflictCallback conflictCallback, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
        {
            // Filenames are not checked here, while the plugin answers BadInputError for an
            // invalid name.
            if (!user.authenticated)
            {
                completedCallback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }
            Directory.CreateDirectory(PlayGamesPlatform.SavedGamesFolder);
            var original = new Metadata(filename, Path.Combine(PlayGamesPlatform.SavedGamesFolder, filename));
            var unmerged = new Metadata(filename, original.Location + ".unmerged");
            if (!File.Exists(unmerged.Location))
            {
                original.IsOpen = true;
                completedCallback(SavedGameRequestStatus.Success, original);
                return;
            }
            conflictCallback(new Resolver { original = original, unmerged = unmerged, completed = completedCallback },
                original, prefetchDataOnConflict ? ReadOrNull(original.Location) : null,
                unmerged, prefetchDataOnConflict ? ReadOrNull(unmerged.Location) : null);
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            var game = metadata as Metadata;
            if (game == null || !game.IsOpen)
                completedCallback(SavedGameRequestStatus.BadInputError, null);
            else
                completedCallback(SavedGameRequestStatus.Success, ReadOrNull(game.Location) ?? new byte[0]);
        }

        /// <summary>Writes the slot and closes it; the metadata handed back is closed.</summary>
        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata,
            byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            var game = metadata as Metadata;
            if (game == null || !game.IsOpen || updatedBinaryData == null)
            {
                callback(SavedGameRequestStatus.BadInputError, null);
                return;
            }
            File.WriteAllBytes(game.Location, updatedBinaryData);
            game.IsOpen = false;
            callback(SavedGameRequestStatus.Success, new Metadata(game.Filename, game.Location));
        }

        private static byte[] ReadOrNull(string path)
        {
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        private sealed class Metadata : ISavedGameMetadata
        {
            public readonly string Location;
            public bool IsOpen { get; set; }
            public string Filename { get; private set; }
            public Metadata(string filename, string location) { Filename = filename; Location = location; }
        }

        private sealed class Resolver : IConflictResolver
        {
            public Metadata original, unmerged;
            public Action<SavedGameRequestStatus, ISavedGameMetadata> completed;

            public void ChooseMetadata(ISavedGameMetadata chosenMetadata)
            {
                if (chosenMetadata != original && chosenMetadata != unmerged)
                {
                    completed(SavedGameRequestStatus.BadInputError, null);
                    return;
                }
                if (!File.Exists(unmerged.Location))
                    return;
                if (chosenMetadata == unmerged)
                    File.Copy(unmerged.Location, original.Location, true);
                File.Delete(unmerged.Location);
                original.IsOpen = true;
                completed(SavedGameRequestStatus.Success, original);
            }
        }
    }
}
