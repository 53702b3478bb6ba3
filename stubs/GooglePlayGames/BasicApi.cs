// Stand-in for the Google Play Games plugin's configuration (GooglePlayGames.BasicApi).

namespace GooglePlayGames.BasicApi
{
    public enum DataSource { ReadCacheOrNetwork, ReadNetworkOnly }

    public struct PlayGamesClientConfiguration
    {
        public bool EnableSavedGames { get; private set; }

        /// <summary>
        /// Only EnableSavedGames is offered; the plugin's builder has more options.
        /// </summary>
        public class Builder
        {
            private bool enableSavedGames;

            public Builder EnableSavedGames()
            {
                enableSavedGames = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration { EnableSavedGames = enableSavedGames };
            }
        }
    }
}
