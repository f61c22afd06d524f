/*
 * Fans game events out to GameAnalytics, Unity Analytics, Parse and, when it is initialized,
 * Facebook. Callers may put extra parameters in CacheAnalyticsParametersDict before a Track call,
 * and every Track method clears it afterwards, so those parameters go with one event only. Parse
 * receives a string copy of the parameters, built by UpdateVariablesDictionary. Update polls the
 * state machine each frame and reports each new current state as a ChangedState event.
 */
using System.Collections.Generic;
using Assets.aaaGame.Scripts.Infra.Products;
using Facebook.Unity;
using GameAnalyticsSDK;
using Parse;
using UnityEngine.Analytics;

namespace Assets.BrateVex.Scripts.Infra
{
    public class AnalyticsController : SingletonMonoBehaviour<AnalyticsController>
    {
        private GameState _currentState = null;

        private readonly Dictionary<string, object> _cacheAnalyticsParametersDict = new Dictionary<string, object>();
        private readonly Dictionary<string, string> _parseVariablesDictionary = new Dictionary<string, string>();

        public Dictionary<string, object> CacheAnalyticsParametersDict
        {
            get { return _cacheAnalyticsParametersDict; }
        }

        /// <summary>
        /// Converts each cached value with ToString. Add throws on a key that is already present,
        /// so this must run once per event while the string dictionary is empty.
        /// </summary>
        private void UpdateVariablesDictionary()
        {
            foreach (var item in _cacheAnalyticsParametersDict)
            {
                _parseVariablesDictionary.Add(item.Key, item.Value.ToString ());
            }
        }

        public void Start()
        {
            ParseAnalytics.TrackAppOpenedAsync();
        }

        /// <summary>
        /// This compares by reference. While the machine's state is null, TrackStateChange returns
        /// without storing it, so this check fires again every frame until a state exists.
        /// </summary>
        public void Update()
        {
            if (GameStateMachine.Instance.CurrentState != _currentState)
            {
                TrackStateChange();
            }
        }

        public void TrackStateChange(string overrideStateName = null) 
        {
            if (GameStateMachine.Instance.CurrentState == null) //Double check.
            {
                return;
            }
            _currentState = GameStateMachine.Instance.CurrentState;

            // Example: with no override and a current state of class MenuState, GameAnalytics gets
            // the design event "ChangedState:MenuState".
            string stateName = string.IsNullOrEmpty(overrideStateName) ? _currentState.GetType().Name : overrideStateName;

            //Cache Dictionary.
            GameAnalytics.SettingsGA.SetCustomArea(stateName);
            GameAnalytics.NewDesignEvent(string.Format("{0}{1}{2}", "ChangedState", ":", stateName));
            // GameState is added before UpdateVariablesDictionary so the Parse copy carries it
            // too. If a caller already put GameState in the cache, Add throws.
            _cacheAnalyticsParametersDict.Add("GameState", stateName); 
            Analytics.CustomEvent("ChangedState", _cacheAnalyticsParametersDict);
            UpdateVariablesDictionary();
            ParseAnalytics.TrackEventAsync("ChangedState", _parseVariablesDictionary);

            if (FB.IsInitialized)
            {
                FB.LogAppEvent("ChangedState", null, _cacheAnalyticsParametersDict);
            }
            _cacheAnalyticsParametersDict.Clear();
            _parseVariablesDictionary.Clear();
        }

        public void TrackDesignEvent(string eventName)
        {
            GameAnalytics.NewDesignEvent(eventName);
            Analytics.CustomEvent(eventName, _cacheAnalyticsParametersDict);
            UpdateVariablesDictionary();

            // Parse gets the name with colons turned into dots, so "Level:Win" becomes
            // "Level.Win".
            ParseAnalytics.TrackEventAsync(eventName.Replace(':', '.'), _parseVariablesDictionary);

            if (FB.IsInitialized)
            {
                FB.LogAppEvent(eventName, null, null);
            }

            _cacheAnalyticsParametersDict.Clear();
            _parseVariablesDictionary.Clear();
        }

        public void TrackDesignEvent(string eventName, string parameterName, object parameterValue)
        {
            // A float goes to GameAnalytics as the numeric value of "event:parameter". Any other
            // value is folded into the name instead, as in "Shop:Item:Sword".
            if (parameterValue is float)
            {
                GameAnalytics.NewDesignEvent(string.Format("{0}:{1}", eventName, parameterName), (float)parameterValue);
            }
            else
            {
                GameAnalytics.NewDesignEvent(string.Format("{0}:{1}:{2}", eventName, parameterName, parameterValue));
            }
            // The copy is made before the parameter is added, so each dictionary gets
            // parameterName once. A key already cached under that name makes Add throw.
            UpdateVariablesDictionary();
            _parseVariablesDictionary.Add(parameterName, parameterValue.ToString());
            _cacheAnalyticsParametersDict.Add(parameterName, parameterValue);
            ParseAnalytics.TrackEventAsync(eventName.Replace(':', '.'), _parseVariablesDictionary);
            Analytics.CustomEvent(eventName, _cacheAnalyticsParametersDict);

            if (FB.IsInitialized)
            {
                FB.LogAppEvent(eventName, null, _cacheAnalyticsParametersDict);
            }
            _cacheAnalyticsParametersDict.Clear();
            _parseVariablesDictionary.Clear();
        }


        public void TrackBusinessEvent(string currency, decimal price, string itemCategory,
            string itemId, string cartType = null, string receipt = null, string signature = null)
        {
            // Convert.ToInt32 rounds to the nearest whole cent, so 4.99 becomes 499.
            int cents = System.Convert.ToInt32(price * 100);

            GameAnalytics.NewBusinessEventGooglePlay(currency, cents, itemCategory, itemId, cartType, receipt,
                signature);
            //Unity Analytics
            Analytics.Transaction(itemId, price, currency, receipt, signature);

            //Facebook
            if (FB.IsInitialized)
            {
                FB.LogPurchase(System.Convert.ToSingle(price), currency, _cacheAnalyticsParametersDict);
            }

            //Parse.
            ParseAnalytics.TrackEventAsync( ("Purchase:Complete:" + itemCategory).Replace(':', '.'), new Dictionary<string, string>()
            {
                {"currency", currency},
                {"amount", price.ToString(".00")},
                {"itemCategory", itemCategory},
                {"itemID", itemId}
            });

            _cacheAnalyticsParametersDict.Clear();
        }

        public void TrackPurchaseStart(BaseProduct baseProduct)
        {
            TrackDesignEvent("Purchase:Init:" + baseProduct.GetCategory(), "PackageID", baseProduct.PackageID);
        }
    }
}
