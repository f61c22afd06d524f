// Stand-in for the Facebook SDK (Facebook.Unity): a sign-in service. The account that logs in is read from
// <persistentDataPath>/facebook.json; Graph calls are answered from it; a live session is kept in facebook_session.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.MiniJSON;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public enum HttpMethod { GET, POST, DELETE }
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }
    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IGraphResult : IResult { IList<object> ResultList { get; } Texture2D Texture { get; } }
    public interface IAppRequestResult : IResult { string RequestID { get; } IEnumerable<string> To { get; } }

    public class AccessToken
    {
        public AccessToken(string tokenString, string userId, DateTime expirationTime)
        {
            TokenString = tokenString; UserId = userId; ExpirationTime = expirationTime;
        }
        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public DateTime ExpirationTime { get; private set; }
        public static AccessToken CurrentAccessToken { get; internal set; }
    }

    internal class FBResult : ILoginResult, IGraphResult, IAppRequestResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public IDictionary<string, object> ResultDictionary { get { return Json.Deserialize(RawResult) as Dictionary<string, object>; } }
        public IList<object> ResultList { get { return Json.Deserialize(RawResult) as List<object>; } }
        public AccessToken AccessToken { get; set; }
        public Texture2D Texture { get { return null; } }
        public string RequestID { get; set; }
        public IEnumerable<string> To { get; set; }
    }

    public static class FB
    {
        static FB() { EngineHost.Resetting += () => { IsInitialized = false; AccessToken.CurrentAccessToken = null; }; }

        static string DataPath(string file) { return Path.Combine(Application.persistentDataPath, file); }

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { var t = AccessToken.CurrentAccessToken; return t != null && t.ExpirationTime > DateTime.UtcNow; }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            var session = File.Exists(DataPath("facebook_session.json")) ? JObject.Parse(File.ReadAllText(DataPath("facebook_session.json"))) : null;
            if (session != null)
                AccessToken.CurrentAccessToken = new AccessToken((string)session["access_token"], (string)session["user_id"], (DateTime)session["expiration"]);
            Debug.Log("[Facebook] Init: logged in = " + IsLoggedIn);
            if (onInitComplete != null) onInitComplete();
        }

        /// <summary>The account that logs in, or null without the accounts file.</summary>
        static JObject Account()
        {
            return File.Exists(DataPath("facebook.json")) ? JObject.Parse(File.ReadAllText(DataPath("facebook.json"))) : null;
        }

        static JArray Friends(JObject account)
        {
            var friends = account["friends"];
            return friends is JObject ? (JArray)friends["data"] : (friends as JArray ?? new JArray());
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            var account = Account();
            var result = new FBResult();
            if (!IsInitialized) result.Error = "The Facebook SDK is not initialized";
            else if (account == null) { result.Cancelled = true; result.RawResult = "{\"cancelled\":true}"; }
            else
            {
                var token = new AccessToken(Guid.NewGuid().ToString("N"), (string)account["id"], DateTime.UtcNow.AddDays(60));
                AccessToken.CurrentAccessToken = token;
                var session = new JObject { ["user_id"] = token.UserId, ["access_token"] = token.TokenString, ["expiration"] = token.ExpirationTime };
                File.WriteAllText(DataPath("facebook_session.json"), session.ToString());
                session["permissions"] = new JArray((permissions ?? Enumerable.Empty<string>()).ToArray());
                result.RawResult = session.ToString(Newtonsoft.Json.Formatting.None);
                result.AccessToken = token;
            }
            Debug.Log(string.Format("[Facebook] LogInWithReadPermissions({0}): {1}", string.Join(",", permissions ?? Enumerable.Empty<string>()),
                result.Error ?? (result.Cancelled ? "cancelled" : "logged in as " + result.AccessToken.UserId)));
            if (callback != null) callback(result);
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            File.Delete(DataPath("facebook_session.json"));
            Debug.Log("[Facebook] LogOut");
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null)
        {
            var result = new FBResult();
            var account = IsLoggedIn ? Account() : null;
            var parts = query.TrimStart('/').Split(new[] { '?' }, 2);
            var path = parts[0].Split('/');
            var args = parts.Length > 1 ? parts[1].Split('&') : new string[0];
            var picture = path.Length == 2 && path[1] == "picture";
            var pictureFile = Path.Combine(Path.GetFullPath(Application.persistentDataPath), "pictures", path[0] + ".png");
            // A user's picture is public on the Graph API: with a picture file it is answered without a session too.
            if (account == null && !(picture && path[0] != "me" && File.Exists(pictureFile))) result.Error = "Not logged in";
            else if (method != HttpMethod.GET) result.Error = "Unsupported method " + method;
            else if (path.Length == 1 && path[0] == "me")
            {
                var fields = args.Where(a => a.StartsWith("fields=")).SelectMany(a => Uri.UnescapeDataString(a.Substring(7)).Split(','))
                    .Select(f => f.Split('.', '{', '(')[0].Trim()).ToList();
                var me = new JObject();
                foreach (var p in account.Properties())
                    if (fields.Count == 0 || p.Name == "id" || fields.Contains(p.Name))
                        me[p.Name] = p.Name == "friends" ? new JObject { ["data"] = Friends(account) } : p.Value;
                result.RawResult = me.ToString(Newtonsoft.Json.Formatting.None);
            }
            else if (picture)
            {
                var id = path[0] == "me" ? (string)account["id"] : path[0];
                if (account != null && id != (string)account["id"] && !Friends(account).Any(f => (string)f["id"] == id))
                    result.Error = "Unknown user " + id;
                else
                {
                    var file = Path.Combine(Path.GetFullPath(Application.persistentDataPath), "pictures", id + ".png");
                    result.RawResult = new JObject { ["data"] = new JObject { ["url"] = "file://" + file, ["is_silhouette"] = !File.Exists(file) } }
                        .ToString(Newtonsoft.Json.Formatting.None);
                }
            }
            else result.Error = "Unsupported Graph query " + query;
            Debug.Log(string.Format("[Facebook] API {0} {1}: {2}", method, query, result.Error ?? result.RawResult));
            if (callback != null) callback(result);
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
            int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            var result = new FBResult();
            var account = IsLoggedIn ? Account() : null;
            if (account == null) result.Error = "Not logged in";
            else
            {
                var ids = (to ?? Friends(account).Select(f => (string)f["id"])).Except(excludeIds ?? Enumerable.Empty<string>());
                result.To = ids.Take(maxRecipients ?? int.MaxValue).ToList();
                result.RequestID = Guid.NewGuid().ToString("N");
                result.RawResult = new JObject { ["request"] = result.RequestID, ["to"] = new JArray(result.To.ToArray()) }.ToString(Newtonsoft.Json.Formatting.None);
            }
            Debug.Log(string.Format("[Facebook] AppRequest \"{0}\" (title \"{1}\", data \"{2}\"): {3}", message, title, data, result.Error ?? result.RawResult));
            if (callback != null) callback(result);
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Debug.Log(string.Format("[Facebook] LogAppEvent {0} value={1} {2}", logEvent, valueToSum, Json.Serialize(parameters)));
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            Debug.Log(string.Format("[Facebook] LogPurchase {0} {1} {2}", logPurchase, currency, Json.Serialize(parameters)));
        }
    }
}
