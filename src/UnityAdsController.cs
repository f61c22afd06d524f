/*
 * Plays Unity Ads rewarded videos and grants the configured coin reward after one is watched in
 * full. OnVideoFinished only sets _shouldRewardPlayer when the result is Finished. The next Update
 * then clears the flag, adds the coins, plays a sound, tells the panels to refresh the coin
 * display, shows a dialog and saves the player data. IsPlayingVideo is true from a successful
 * PlayVideo call until the result callback runs.
 */
using System;
using Assets.BrateVex.Scripts.Billing;
using Assets.BrateVex.Scripts.Infra;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Handles playing rewarded video ads.
/// </summary>
public class UnityAdsController : SingletonMonoBehaviour<UnityAdsController>
{
    private const string AppIdiOS = "0000000";
    private const string ZoneIdiOS = "rewardedVideo";

    private const string AppIdAndroid = "0000000";
    private const string ZoneIdAndroid = "rewardedVideo";

    private bool _isPlayingVideo;
    private bool _shouldRewardPlayer;

    public bool IsPlayingVideo
    {
        get { return _isPlayingVideo; }
    }

    // Check if a video is available
    public bool IsVideoAvailable(string zoneID = null)
    {
        return Advertisement.IsReady();
    }

    /// <summary>
    /// Returns false and logs a failed-open event when no ad is ready. Otherwise it starts the ad
    /// and returns true before any result arrives.
    /// </summary>
    public bool PlayVideo(Action<ShowResult> callback = null, string zoneID = null)
    {
        if (!Advertisement.IsReady())
        {
            Debug.Log("[UnityAdsController] Video Not Available");
            AnalyticsController.Instance.TrackDesignEvent("VideoAdFailedToOpen");
            return false;
        }

        string placement = string.Empty;

        // The second assignment wins, and both zone constants hold "rewardedVideo", so that is the
        // placement shown.
        placement = ZoneIdiOS;
        placement = ZoneIdAndroid;

        Debug.LogFormat("[UnityAdsController] Playing Video Ad at Zone: {0}", placement);
        _isPlayingVideo = true;

        var options = new ShowOptions();
        // A caller-supplied callback replaces OnVideoFinished, so no coins are granted for that
        // video here; the video still ends the playing state.
        options.resultCallback = callback == null ? (Action<ShowResult>)OnVideoFinished : result => { _isPlayingVideo = false; callback(result); };

        Advertisement.Show(placement, options);


        return true;
    }

    public void OnVideoFinished(ShowResult showResult)
    {
        Debug.Log(string.Format("[UnityAdsController] Video Ad Finished. Video Ad result: {0}", showResult));
        _isPlayingVideo = false;

        if (showResult == ShowResult.Finished)
        {
            _shouldRewardPlayer = true;
            AnalyticsController.Instance.TrackDesignEvent("VideoAdCoinsComplete");
        }
        else
        {
            // Skipped and failed results log the same event that PlayVideo uses when no ad is
            // ready.
            AnalyticsController.Instance.TrackDesignEvent("VideoAdFailedToOpen");
        }
    }

    public void Update()
    {
        if (_shouldRewardPlayer)
        {
            // The flag is cleared first so that each finished video grants coins once.
            _shouldRewardPlayer = false;

            if (Game.Instance == null)
            {
                Debug.LogWarning("Game.Instance == null");
            }

            if (Game.Instance.CurrentPlayerData == null)
            {
                Debug.LogWarning("Game.Instance.CurrentPlayerData == null");
            }

            if (Game.Instance.GameConfiguration == null)
            {
                Debug.LogWarning(Game.Instance.GameConfiguration == null);
            }

            Game.Instance.CurrentPlayerData.Coins += Game.Instance.GameConfiguration.CoinRewardPerWatchedVideo;

            AudioController.Play("BuyItem");
            PanelController.Instance.BroadcastMessage(BillingController.RefreshCoinsEvent, SendMessageOptions.DontRequireReceiver);

            // The localized dialog text is a format string whose {0} receives the reward amount,
            // so a reward of 50 shows 50 there.
            PanelController.Instance.ShowDialog(string.Format(Language.Get("Dialog_GotCoins"), Game.Instance.GameConfiguration.CoinRewardPerWatchedVideo), Language.Get("Misc_Ok"));
            Game.Instance.CurrentPlayerData.SaveData();
        }
    }
}
