// Stand-in for the Parse SDK (Parse): the game's server. Users live in <persistentDataPath>/parse.json
// ({"users":[{"objectId":..., "authData":{"facebook":{"id":...}}, ...fields...}]}); values read back as JSON gives them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Parse
{
    /// <summary>The JSON store file and the JSON round trip that turns values into what the server hands back.</summary>
    internal static class ParseStore
    {
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "parse.json"); } }

        internal static JToken Read(string json)
        {
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
                return JToken.ReadFrom(reader);
        }

        internal static JArray LoadUsers()
        {
            var root = File.Exists(FilePath) ? (JObject)Read(File.ReadAllText(FilePath)) : new JObject();
            return root["users"] as JArray ?? new JArray();
        }

        internal static void SaveUsers(JArray users)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, new JObject { ["users"] = users }.ToString());
        }

        /// <summary>Values as the server gives them back: the same plain types as Facebook's Json.</summary>
        internal static object Plain(JToken token)
        {
            return Facebook.MiniJSON.Json.ToPlain(token);
        }

        internal static object RoundTrip(object value) { return Plain(Read(JsonConvert.SerializeObject(value))); }
    }

    public class ParseObject : IEnumerable<KeyValuePair<string, object>>
    {
        internal readonly Dictionary<string, object> fields = new Dictionary<string, object>();

        public string ObjectId { get; internal set; }

        public object this[string key]
        {
            get { return fields[key]; }
            set { fields[key] = ParseStore.RoundTrip(value); }
        }

        public bool ContainsKey(string key) { return fields.ContainsKey(key); }

        public T Get<T>(string key)
        {
            object value;
            if (!fields.TryGetValue(key, out value)) throw new KeyNotFoundException("Key not found: " + key);
            return Convert<T>(value);
        }

        static T Convert<T>(object value)
        {
            if (value == null || value is T) return (T)value;
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (value is IConvertible && (type.IsPrimitive || type == typeof(decimal)))
                return (T)System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            return (T)value;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() { return fields.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ParseUser : ParseObject
    {
        static ParseUser() { EngineHost.Resetting += () => CurrentUser = null; }

        internal JObject authData = new JObject();
        bool _authenticated;

        public static ParseUser CurrentUser { get; internal set; }
        public bool IsAuthenticated { get { return _authenticated && CurrentUser == this; } }
        public static ParseQuery<ParseUser> Query { get { return new ParseQuery<ParseUser>(); } }

        internal static ParseUser FromStore(JObject entry, bool authenticated = false)
        {
            var user = new ParseUser { ObjectId = (string)entry["objectId"], authData = entry["authData"] as JObject ?? new JObject(), _authenticated = authenticated };
            foreach (var p in entry.Properties().Where(p => p.Name != "objectId" && p.Name != "authData"))
                user.fields[p.Name] = ParseStore.Plain(p.Value);
            return user;
        }

        /// <summary>Writes this user's fields into its entry of the store; completes at once.</summary>
        public Task SaveAsync()
        {
            // Writes only to the local parse.json and completes at once, where the Parse SDK sends
            // the save to the Parse server.
            if (!IsAuthenticated)
                return Task.FromException(new InvalidOperationException("A user cannot be saved unless it is the authenticated current user."));
            try
            {
                var users = ParseStore.LoadUsers();
                var entry = users.OfType<JObject>().FirstOrDefault(u => (string)u["objectId"] == ObjectId);
                if (entry == null) users.Add(entry = new JObject { ["objectId"] = ObjectId });
                entry["authData"] = authData;
                foreach (var kv in fields) entry[kv.Key] = kv.Value == null ? JValue.CreateNull() : JToken.FromObject(kv.Value);
                ParseStore.SaveUsers(users);
                Debug.Log("[Parse] Saved user " + ObjectId);
                return Task.CompletedTask;
            }
            catch (Exception e) { return Task.FromException(e); }
        }

        public static void LogOut()
        {
            if (CurrentUser != null) { CurrentUser._authenticated = false; Debug.Log("[Parse] Logged out " + CurrentUser.ObjectId); }
            CurrentUser = null;
        }
    }

    public static class ParseFacebookUtils
    {
        /// <summary>Finds the user linked to that Facebook id or creates one, and makes it the current user.</summary>
        public static Task<ParseUser> LogInAsync(string facebookId, string accessToken, DateTime expiration)
        {
            // The link is looked up and recorded only in the local store, and accessToken and
            // expiration are kept but never checked, while the Parse SDK sends them to the Parse
            // server, which verifies them with Facebook.
            var users = ParseStore.LoadUsers();
            var entry = users.OfType<JObject>().FirstOrDefault(u => (string)u.SelectToken("authData.facebook.id") == facebookId);
            if (entry == null)
            {
                entry = new JObject { ["objectId"] = Guid.NewGuid().ToString("N").Substring(0, 10) };
                users.Add(entry);
            }
            entry["authData"] = new JObject { ["facebook"] = new JObject { ["id"] = facebookId, ["access_token"] = accessToken, ["expiration_date"] = expiration.ToUniversalTime().ToString("o") } };
            ParseStore.SaveUsers(users);
            ParseUser.CurrentUser = ParseUser.FromStore(entry, true);
            Debug.Log(string.Format("[Parse] Facebook log-in {0} -> user {1}", facebookId, ParseUser.CurrentUser.ObjectId));
            return Task.FromResult(ParseUser.CurrentUser);
        }

        public static bool IsLinked(ParseUser user)
        {
            return user != null && user.authData["facebook"] is JObject;
        }
    }
}
