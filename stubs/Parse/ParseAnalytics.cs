// Stand-in for the Parse SDK (Parse): analytics events and push notifications. Events are logged; a push is
// delivered by the host through ParsePush.Receive.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Parse
{
    public static class ParseAnalytics
    {
        /// <summary>
        /// Only writes a log line and completes at once, where the Parse SDK sends the app-open
        /// event to the Parse server.
        /// </summary>
        public static Task TrackAppOpenedAsync()
        {
            Debug.Log("[Parse] Analytics: AppOpened");
            return Task.CompletedTask;
        }

        public static Task TrackEventAsync(string name, IDictionary<string, string> dimensions = null)
        {
            Debug.Log(string.Format("[Parse] Analytics: {0} {{{1}}}", name,
                string.Join(", ", (dimensions ?? new Dictionary<string, string>()).Select(d => d.Key + "=" + d.Value))));
            return Task.CompletedTask;
        }
    }

    public class ParsePushNotificationEventArgs : EventArgs
    {
        public ParsePushNotificationEventArgs(string stringPayload)
        {
            StringPayload = stringPayload;
            try { Payload = ParseStore.Plain(ParseStore.Read(stringPayload)) as IDictionary<string, object>; }
            catch (Newtonsoft.Json.JsonException) { }
        }
        public string StringPayload { get; private set; }
        public IDictionary<string, object> Payload { get; private set; }
    }

    public static class ParsePush
    {
        static ParsePush() { EngineHost.Resetting += () => ParsePushNotificationReceived = null; }

        public static event EventHandler<ParsePushNotificationEventArgs> ParsePushNotificationReceived;

        /// <summary>Stand-in only: the host delivers a push with this JSON payload.</summary>
        public static void Receive(string jsonPayload)
        {
            Debug.Log("[Parse] Push received: " + jsonPayload);
            var handler = ParsePushNotificationReceived;
            if (handler != null) handler(null, new ParsePushNotificationEventArgs(jsonPayload));
        }
    }
}
