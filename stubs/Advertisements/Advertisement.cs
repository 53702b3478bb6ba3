// Stand-in for Unity Ads (UnityEngine.Advertisements), the ad network. No ad is ever ready, and
// Show answers Failed, unless a test has called Advertisement.LoadAdForTests(placementId): then one
// ad of that placement is ready; shown, it plays for Advertisement.AdDurationSeconds of game time
// (an object "AdPlayer <placement>" counting frames) and ends Finished.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static float AdDurationSeconds = 2f;

        private static readonly HashSet<string> readyPlacements = new HashSet<string>();
        private static AdPlayer player;

        public static bool isInitialized { get; private set; }

        public static bool isShowing { get { return player != null; } }

        public static void Initialize(string gameId, bool testMode)
        {
            isInitialized = true;
        }

        public static bool IsReady(string placementId)
        {
            return isInitialized && !isShowing && readyPlacements.Contains(placementId);
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            var callback = showOptions != null ? showOptions.resultCallback : null;
            if (!IsReady(placementId))
            {
                Debug.Log("Ads: no ad ready for " + placementId);
                if (callback != null)
                    callback(ShowResult.Failed);
                return;
            }
            readyPlacements.Remove(placementId);
            Debug.Log("Ads: playing " + placementId);
            var playerObject = new GameObject("AdPlayer " + placementId);
            Object.DontDestroyOnLoad(playerObject);
            player = playerObject.AddComponent<AdPlayer>();
            player.callback = callback;
            player.timeLeft = AdDurationSeconds;
        }

        /// <summary>Test hook: one ad of the placement becomes ready.</summary>
        public static void LoadAdForTests(string placementId)
        {
            readyPlacements.Add(placementId);
        }

        /// <summary>Test hook: no ad ready or playing, not initialized.</summary>
        public static void ResetForTests()
        {
            readyPlacements.Clear();
            if (player != null)
                Object.Destroy(player.gameObject);
            player = null;
            isInitialized = false;
        }

        private sealed class AdPlayer : MonoBehaviour
        {
            public Action<ShowResult> callback;
            public float timeLeft;

            private void Update()
            {
                timeLeft -= Time.deltaTime;
                if (timeLeft > 0f)
                    return;
                player = null;
                Destroy(gameObject);
                Debug.Log("Ads: finished");
                if (callback != null)
                    callback(ShowResult.Finished);
            }
        }
    }
}
