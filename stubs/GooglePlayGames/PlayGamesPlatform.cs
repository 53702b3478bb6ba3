// Stand-in for the Google Play Games plugin (GooglePlayGames.PlayGamesPlatform): activation as
// Social.Active, and sign-in of a local player, which always works.
using System;
using System.IO;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        private static PlayGamesPlatform instance;
        private static PlayGamesClientConfiguration configuration;
        private static string savedGamesFolder;
        private readonly SavedGameClient savedGameClient;

        private PlayGamesPlatform()
        {
            savedGameClient = new SavedGameClient(this);
        }

        /// <summary>Folder of the saved-game slots. Default: SavedGames under Application.persistentDataPath.</summary>
        public static string SavedGamesFolder
        {
            get { return savedGamesFolder ?? Path.Combine(Application.persistentDataPath, "SavedGames"); }
            set { savedGamesFolder = value; }
        }

        public static PlayGamesPlatform Instance
        {
            get { return instance ?? (instance = new PlayGamesPlatform()); }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration config)
        {
            configuration = config;
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        /// <summary>The player signed in on this device.</summary>
        public ILocalUser localUser { get { return this; } }

        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            Debug.Log("Play Games: local player signed in");
            callback(true);
        }

        /// <summary>Null unless the configuration enabled saved games.</summary>
        public SavedGameClient SavedGame
        {
            get { return configuration.EnableSavedGames ? savedGameClient : null; }
        }

        /// <summary>Test hook: signed out, no configuration, default folder, Social.Active local again.</summary>
        public static void ResetForTests()
        {
            instance = null;
            configuration = default(PlayGamesClientConfiguration);
            savedGamesFolder = null;
            Social.Active = null;
        }
    }
}
