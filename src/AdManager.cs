using System;
using Firebase.RemoteConfig;
using UnityEngine;
using UnityEngine.Advertisements;
using Random = UnityEngine.Random;

/// <summary>
/// Interstitials at game over and the rewarded ad of the unlock button. The remote config keys:
/// ad_frequency - chance of an interstitial at a game over, in percent;
/// adsDelayFirstStart - seconds after the launch before the first one;
/// adsDelay - seconds after an interstitial before the next one.
/// </summary>
public class AdManager : MonoBehaviour
{
    public const string InterstitialPlacement = "video";
    public const string RewardedPlacement = "rewardedVideo";

    public static AdManager Instance { get; private set; }

    [SerializeField] private string gameId = "0000000";
    [SerializeField] private bool testMode = true;

    /// <summary>
    /// True from the start of an interstitial until it ends. GameOverDialog waits on it.
    /// </summary>
    public bool IsInterstitialShowing { get; private set; }

    private bool isRewardedShowing;
    private float lastInterstitialTime = float.NegativeInfinity;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        Advertisement.Initialize(gameId, testMode);
    }

    public void OnGameOver()
    {
        if (IsInterstitialDue())
        {
            IsInterstitialShowing = true;
            Advertisement.Show(InterstitialPlacement, new ShowOptions { resultCallback = OnInterstitialResult });
        }
    }

    // None after a purchase, nor while an ad plays, nor before the delays have passed; then by chance.
    private bool IsInterstitialDue()
    {
        if (SaveManager.Instance.unlockType == UnlockType.Purchase || IsInterstitialShowing || isRewardedShowing)
            return false;

        if (Time.time < FirebaseRemoteConfig.GetValue("adsDelayFirstStart").DoubleValue)
            return false;

        if (Time.time - lastInterstitialTime < FirebaseRemoteConfig.GetValue("adsDelay").DoubleValue)
            return false;

        if (!Advertisement.IsReady(InterstitialPlacement))
            return false;

        return Random.Range(0, 100) < FirebaseRemoteConfig.GetValue("ad_frequency").DoubleValue;
    }

    private void OnInterstitialResult(ShowResult result)
    {
        Debug.Log("Interstitial: " + result);

        if (result != ShowResult.Failed)
            lastInterstitialTime = Time.time;

        IsInterstitialShowing = false;
    }

    /// <summary>
    /// onFinished runs only when the ad was watched to its end.
    /// </summary>
    public void ShowRewardedAd(Action onFinished)
    {
        if (isRewardedShowing || IsInterstitialShowing)
            return;

        if (!Advertisement.IsReady(RewardedPlacement))
        {
            Debug.Log("Rewarded ad is not ready");
            return;
        }

        isRewardedShowing = true;
        Advertisement.Show(RewardedPlacement, new ShowOptions
        {
            resultCallback = result =>
            {
                Debug.Log("Rewarded ad: " + result);
                isRewardedShowing = false;

                if (result == ShowResult.Finished && onFinished != null)
                    onFinished();
            }
        });
    }
}
