using System;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// The game's wrapper of Unity Ads.
/// </summary>
public class UnityAds : MonoBehaviourSingleton<UnityAds>
{
    private string gameId = "YOUR_UNITY_ADS_GAME_ID";

    // GameEndSkip: skippable video, Revive: rewarded video
    private const string placementSkip = "video";
    private const string placementReward = "rewardedVideo";

    public void InitAds()
    {
        Advertisement.Initialize(gameId, true);
    }

    public bool CheckReady(AdManager.AdsType adsType)
    {
        return Advertisement.IsReady(GetPlacementId(adsType));
    }

    /// <summary>
    /// result: 1 when the video was watched to the end, 0 otherwise
    /// </summary>
    public void ShowRewardedAd(AdManager.AdsType adsType, Action<int> result)
    {
        var options = new ShowOptions();
        options.resultCallback = (showResult) =>
        {
            if (result != null)
            {
                result(showResult == ShowResult.Finished ? 1 : 0);
            }
        };
        Advertisement.Show(GetPlacementId(adsType), options);
    }

    string GetPlacementId(AdManager.AdsType adsType)
    {
        if (adsType == AdManager.AdsType.Revive)
            return placementReward;
        return placementSkip;
    }
}
