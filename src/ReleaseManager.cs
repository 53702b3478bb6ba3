using Sirenix.OdinInspector;
using UnityEngine;
#if UNITY_IOS
using UnityEngine.iOS;
#endif

public class ReleaseManager : MonoBehaviour
{
    public static ReleaseManager instance = null;
    public AppStore store;
    private static string[] marketLinks = {
        "market://details?id=com.example.aqueducts",
        "https://itunes.apple.com/us/app/id0000000000", // iTunes link
        "https://www.amazon.com/gp/product/B000000000", // Amazon link
        "http://app.mi.com/details?id=com.example.aqueducts" // Mi link
    };

    private void Awake()
    {
        // Check if instance already exists
        if (instance == null)
        {
            // if not, set instance to this
            instance = this;
        }
        // If instance already exists and it's not this:
        //so Destroy this (enforce our singleton pattern so there can only be one instance).
        else if (instance != this)
        {
            // Destroy this
            Destroy(gameObject);
        }

        // Sets this to not be destroyed when reloading scene
        DontDestroyOnLoad(this);
    }

    public string GetAppLink()
    {
        return marketLinks[(int)store];
    }

    public string GetAppLinks()
    {
        string links = string.Empty;

        switch (store)
        {
            case AppStore.GooglePlay:
                links += marketLinks[(int)AppStore.GooglePlay] + " " + marketLinks[(int)AppStore.iTunesAppStore];
                break;
            case AppStore.iTunesAppStore:
                links += marketLinks[(int)AppStore.iTunesAppStore] + " " + marketLinks[(int)AppStore.GooglePlay];
                break;
            case AppStore.Amazon:
                links += marketLinks[(int)AppStore.Amazon] + " " + marketLinks[(int)AppStore.GooglePlay] + " " + marketLinks[(int)AppStore.iTunesAppStore];
                break;
            case AppStore.MiMarket:
                links += marketLinks[(int)AppStore.MiMarket] + " " + marketLinks[(int)AppStore.GooglePlay] + " " + marketLinks[(int)AppStore.iTunesAppStore];
                break;
        }

        return links;
    }
}
