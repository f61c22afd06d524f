// Stand-in for GameAnalytics (GameAnalyticsSDK): an analytics service that logs each event; keeps the custom area set.
namespace GameAnalyticsSDK
{
    public class Settings
    {
        public string CustomArea { get; private set; }

        public void SetCustomArea(string customArea)
        {
            CustomArea = customArea;
            UnityEngine.Debug.Log("[GameAnalytics] SetCustomArea " + customArea);
        }
    }

    public static class GameAnalytics
    {
        static GameAnalytics() { UnityEngine.EngineHost.Resetting += () => SettingsGA = new Settings(); }

        public static Settings SettingsGA { get; private set; } = new Settings();

        /// <summary>
        /// Events are only logged; the SDK queues them and sends them to the GameAnalytics servers.
        /// </summary>
        public static void NewDesignEvent(string eventName)
        {
            UnityEngine.Debug.Log("[GameAnalytics] DesignEvent " + eventName);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            UnityEngine.Debug.Log(string.Format("[GameAnalytics] DesignEvent {0} = {1}", eventName, eventValue));
        }

        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
        {
            UnityEngine.Debug.Log(string.Format("[GameAnalytics] BusinessEvent {0} {1} itemType={2} itemId={3} cartType={4} receipt={5} signature={6}",
                currency, amount, itemType, itemId, cartType, receipt, signature));
        }
    }
}
