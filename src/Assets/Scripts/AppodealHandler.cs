/*
 * Sets up rewarded video ads. Awake stores the instance, initializes Appodeal for rewarded video
 * with the configured key and registers itself for callbacks. ShowRewardedVideo shows an ad only
 * if one is loaded. Each finished video grants one balloon, whatever amount it reports, and
 * disables the ad button for m_cooldownMinutes.
 */
using System;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using UnityEngine;

public class AppodealHandler : MonoBehaviour, IRewardedVideoAdListener
{
    public static AppodealHandler Instance;

    [SerializeField] private string m_appKey;
    // Minutes before the next rewarded video can be watched
    [SerializeField] private int m_cooldownMinutes = 30;

    private void Awake()
    {
        Instance = this;
        Appodeal.initialize(m_appKey, Appodeal.REWARDED_VIDEO);
        Appodeal.setRewardedVideoCallbacks(this);
    }

    public void ShowRewardedVideo()
    {
        if (Appodeal.isLoaded(Appodeal.REWARDED_VIDEO))
        {
            Appodeal.show(Appodeal.REWARDED_VIDEO);
        }
    }

    public void onRewardedVideoFinished(double amount, string name)
    {
        PlayFabHandler.Instance.AddBalloons(1);
        GameManager.Instance.AdButton.interactable = false;
        GameManager.Instance.AdTime = new TimeSpan(0, m_cooldownMinutes, 0);
    }
}
