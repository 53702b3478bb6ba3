/*
 * Loads Firebase Remote Config settings once the scene starts. After a short delay it checks the
 * Firebase dependencies and, when they are available or can be repaired, installs local default
 * values and then starts a fetch. When the fetch ends, the Remote Config info decides the outcome:
 * on success the fetched values are activated and subscribers are notified. On failure or while
 * pending it only logs, and every log message depends on the debug flag.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Firebase;
using Firebase.RemoteConfig;

public class FirebaseRemoteControlInit : MonoBehaviour
{

    /// <summary>
    /// Subscribers are not told about failed, throttled, pending or canceled fetches, so handlers
    /// must not wait on it to proceed.
    /// </summary>
    public event Action FetchCompleteSuccess;

    /// <summary>
    /// When false, nothing is logged, including the error for dependencies that could not be
    /// resolved.
    /// </summary>
    public bool debug = false;

    /// <summary>
    /// Holds UnavailableOther until Initialize stores the first CheckDependencies result.
    /// </summary>
    private DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;

	void Start ()
    {
        StartCoroutine(Initialize());
	}

    IEnumerator Initialize()
    {
        // Waits 0.2 seconds before the first dependency check.
        yield return new WaitForSeconds(0.2f);

        dependencyStatus = FirebaseApp.CheckDependencies();
        if (dependencyStatus != DependencyStatus.Available)
        {
            // The repair runs asynchronously, and its continuation sets the defaults and fetches
            // only if the dependencies are then available.
            FirebaseApp.FixDependenciesAsync().ContinueWith(task =>
            {
                // Checks the dependencies again instead of reading the repair task's result, so
                // the task's own outcome is never inspected.
                dependencyStatus = FirebaseApp.CheckDependencies();
                if (dependencyStatus == DependencyStatus.Available)
                {
                    // Defaults go in before the fetch in both branches, so the keys have values
                    // even if the fetch fails.
                    InitializeFirebase();
                    FetchData();
                }
                else
                {
                    if (debug)
                    {
                        Debug.LogError(
                            "Could not resolve all Firebase dependencies: " + dependencyStatus);
                    }
                }
            });
        }
        else
        {
            InitializeFirebase();
            FetchData();
        }

        // Ends the coroutine at once; the asynchronous repair and fetch may still be running
        // afterwards.
        yield return null;
    }

    void FetchData()
    {
        Task fetchTask = FirebaseRemoteConfig.FetchAsync();
        // FetchComplete receives the task however it ended: canceled, faulted or completed.
        fetchTask.ContinueWith(FetchComplete);
    }

    /// <summary>
    /// The task's state only selects a debug message; whether values are activated depends only on
    /// Info.LastFetchStatus below.
    /// </summary>
    void FetchComplete(Task fetchTask)
    {
        if (fetchTask.IsCanceled)
        {
            if (debug)
            {
                Debug.Log("Fetch canceled.");
            }
        }
        else if (fetchTask.IsFaulted)
        {
            if (debug)
            {
                Debug.Log("Fetch encountered an error.");
            }
        }
        else if (fetchTask.IsCompleted)
        {
            if (debug)
            {
                Debug.Log("Fetch completed successfully!");
            }
        }

        var info = FirebaseRemoteConfig.Info;
        switch (info.LastFetchStatus)
        {
            case LastFetchStatus.Success:
                {
                    // Activation makes the fetched values the ones returned by reads, replacing
                    // the defaults set in InitializeFirebase.
                    FirebaseRemoteConfig.ActivateFetched();

                    if (debug)
                    {
                        Debug.Log(System.String.Format("Remote data loaded and ready (last fetch time {0}).",
                                       info.FetchTime));
                    }

                    // Raised once the fetched values are active, so handlers read them.
                    if(FetchCompleteSuccess != null)
                        FetchCompleteSuccess();
                    break;
                }
            case LastFetchStatus.Failure:
                {
                    // Failure reasons other than Error and Throttled match no case and do nothing.
                    switch (info.LastFetchFailureReason)
                    {
                        case FetchFailureReason.Error:
                            if (debug)
                            {
                                Debug.Log("Fetch failed for unknown reason");
                            }

                            break;
                        case FetchFailureReason.Throttled:

                            if (debug)
                            {
                                // ThrottledEndTime is when the library will accept another fetch.
                                Debug.Log("Fetch throttled until " + info.ThrottledEndTime);
                            }

                            break;
                    }
                    break;
                }
            case LastFetchStatus.Pending:
                {
                    if (debug)
                    {
                        Debug.Log("Latest Fetch call still pending.");
                    }

                    break;
                }
        }
    }

    void InitializeFirebase()
    {
        // These values apply until a successful fetch is activated; for example ad_frequency reads
        // as 50 if every fetch fails.
        System.Collections.Generic.Dictionary<string, object> defaults = new System.Collections.Generic.Dictionary<string, object>();
        defaults.Add("ad_frequency", 50);
        defaults.Add("adsDelayFirstStart", 0);
        defaults.Add("adsDelay", 0);

        FirebaseRemoteConfig.SetDefaults(defaults);
    }

}
