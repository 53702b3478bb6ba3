/// <summary>
/// The store the build is released to; the order is the order of ReleaseManager's market links.
/// </summary>
public enum AppStore
{
    GooglePlay,
    iTunesAppStore,
    Amazon,
    MiMarket
}
