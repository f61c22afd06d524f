#if (UNITY_ANDROID || UNITY_IOS) && !UNITY_EDITOR
using System.Collections;
using UnityEngine;

namespace Assets.BrateVex.Scripts.Ads
{
    public class AdMobController : SingletonMonoBehaviour<AdMobController>
    {
        private const string BrateVexPublisherID = "pub-0000000000000000";
        private const string iOSAdUnitID = "ca-app-" + BrateVexPublisherID + "/0000000001";
        private const string AndroidAdUnitID = "ca-app-" + BrateVexPublisherID + "/0000000002";

        private const string iOSInterstitialUnitID = "ca-app-" + BrateVexPublisherID + "/0000000003";
        private const string AndroidInterstitialUnitID = "ca-app-" + BrateVexPublisherID +
                                                           "/0000000004";

        /// <summary>
        /// This will show an ad every X request
        /// </summary>
        public int ShowAdsEveryXRequests = 5;

        private int _currentRequest = 0;
        private bool _requestedInterstitial = false;
        private bool _showingTopBanner = false;
        private int _topBannerStack = 0;

        #region Standard MonoBehaviour

        public void Start()
        {
            AdMob.interstitialReceivedAdEvent += () =>
            {
                Debug.Log("Received Interstitial ad from AdMob!");
            };
        }

        public void Update()
        {
            if (!_requestedInterstitial)
                RequestInterstitial();

            if (_topBannerStack > 0 && !_showingTopBanner)
                CreateTopBanner();
            else if (_topBannerStack <= 0)
                TryDestroyTopBanner();
        }
        #endregion
        #region Public
        public void IncreaseTopBannerStack()
        {
            _topBannerStack++;
        }

        public void DecreaseTopBannerStack()
        {
            _topBannerStack--;
        }

        public void CreateTopBanner()
        {
            StartCoroutine(CreateTopBannerCoRoutine());
        }

        private IEnumerator CreateTopBannerCoRoutine()
        {
            Handheld.StartActivityIndicator();
            AdMob.createBanner(iOSAdUnitID, AndroidAdUnitID, AdMobBanner.SmartBanner, AdMobLocation.TopCenter);
            _showingTopBanner = true;
            Handheld.StopActivityIndicator();
            yield break;
        }

        public void TryDestroyTopBanner()
        {
            if (!_showingTopBanner)
            {
                return;
            }

            _showingTopBanner = false;

            AdMob.destroyBanner();
        }

        private void RequestInterstitial()
        {
            _requestedInterstitial = true;

            AdMob.requestInterstital(AndroidInterstitialUnitID, iOSInterstitialUnitID);
        }

        public bool TryShowInterstitialAd()
        {
            if (!AdMob.isInterstitalReady())
            {
                return false;
            }

            // The coroutine runs to its end at once; it resets the counter only when it displays.
            StartCoroutine(DisplayInterstitalCoRoutine());
            return _currentRequest == 0;
        }

        private IEnumerator DisplayInterstitalCoRoutine()
        {
            _currentRequest++;
            if (_currentRequest < ShowAdsEveryXRequests)
            {
                yield break;
            }

            _currentRequest = 0;

            Handheld.StartActivityIndicator();
            AdMob.displayInterstital();
            Handheld.StopActivityIndicator();
            _requestedInterstitial = false;
        }

        public void TagUserAsChild()
        {
            AdMob.setTagForChildDirectedTreatment(true);
        }

        #endregion
    }
}
#endif
