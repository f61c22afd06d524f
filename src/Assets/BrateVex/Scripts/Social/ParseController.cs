using Assets.BrateVex.Scripts.Infra;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Parse;
using UnityEngine;

namespace Assets.BrateVex.Scripts.Social
{
	public class ParseController : SingletonMonoBehaviour<ParseController>
	{
		public enum SocialPlatform
		{
			Parse,
			Facebook
		}
		
		public bool IsParseLoggedIn => ParseUser.CurrentUser != null && ParseUser.CurrentUser.IsAuthenticated;

		/// <summary>
		/// Use this method to check if it looks like a login attempt can work (i.e the user has the right login credentials)
		/// </summary>
		/// <param name="socialPlatform"></param>
		/// <param name="overrideCheckedPlayerData">Make sure you use this when user logs in (to let us access the parse user)</param>
		/// <returns></returns>
		[SuppressMessage("ReSharper", "ConvertIfStatementToReturnStatement")]
		public bool GotLoginCredentials(SocialPlatform socialPlatform, PlayerData overrideCheckedPlayerData = null)
		{
			// An explicit player data wins over the current one, which may not point at the
			// logging-in player yet.
			var playerData = overrideCheckedPlayerData ?? Game.Instance.CurrentPlayerData;

			if (playerData == null)
			{
				return false;
			}

			switch (socialPlatform)
			{
				case SocialPlatform.Parse:
				{
					return !string.IsNullOrEmpty(playerData.ParseID);
				}
				case SocialPlatform.Facebook:
				{
					return !string.IsNullOrEmpty(playerData.FacebookID);
				}
			}

			return false;
		}

		/// <summary>
		/// Use this method to check if user is actually logged in (parse id + facebook etc).
		/// </summary>
		/// <param name="socialPlatform"></param>
		/// <returns></returns>
		[SuppressMessage("ReSharper", "ConvertIfStatementToReturnStatement")]
		public bool IsLoggedIn(SocialPlatform socialPlatform)
		{
			switch (socialPlatform)
			{
				case SocialPlatform.Parse:
				{
					return IsParseLoggedIn;
				}
				case SocialPlatform.Facebook:
				{
					// Facebook counts as logged in only when the Parse user is authenticated,
					// linked to Facebook and the Facebook SDK session is live; any one missing
					// gives false.
					return IsParseLoggedIn && ParseFacebookUtils.IsLinked(ParseUser.CurrentUser) && Facebook.Unity.FB.IsLoggedIn;
				}
			}

			return false;
		}
		
		/// <summary>
		/// Debug printing of a parse user
		/// </summary>
		/// <param name="currentParseUser"></param>
		public static void DebugParseUser(ParseUser currentParseUser)
		{
			// Test iterate over user keys and values
			var stringBuilder = new StringBuilder("Parse Debug User Keys and Values:\n");
			foreach (var kvp in currentParseUser)
			{
				stringBuilder.AppendLine($"{kvp.Key}: {kvp.Value}");
			}

			Debug.LogWarning(stringBuilder);
		}

		public void Logout(bool clearData = true)
		{
			if (ParseUser.CurrentUser != null)
			{
				ParseUser.LogOut();
			}
			// Facebook logout runs whether or not a Parse user existed.
			FacebookController.Instance.Logout(clearData);

			if (clearData)
			{
				Game.Instance.CurrentPlayerData.FriendsPlayerDataAggregate.Clear();
				Game.Instance.CurrentPlayerData.FriendsPlayerDataByFbID.Clear();
			}
			// Saved even when clearData is false, so the logged-out state persists.
			Game.Instance.CurrentPlayerData.SaveDataToPlayerPrefs();
		}

		public void Start()
		{
			// Runs for every push while this object lives; the handler is never removed, so a
			// second Start on another instance would forward each push twice.
			ParsePush.ParsePushNotificationReceived += (object sender, ParsePushNotificationEventArgs args) =>
			{
				var pluginClass = new AndroidJavaClass("com.parse.ParseUnityHelper");
				var playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				var activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
				// The raw payload goes to the native helper before any checks, so the native side
				// still gets pushes with an empty or null parsed payload.
				pluginClass.CallStatic("handleParsePushNotificationReceived", activity, args.StringPayload);

				var data = args.Payload;

				if (data == null || data.Count <= 0)
					return;

				var aggregateMessageFromPayload = new StringBuilder("Received Push with the following Payload:");

				foreach (var kvp in data)
				{
					// AppendLine puts the break after "Key:", so each key lands on the line below
					// its label and the value follows on that same line.
					aggregateMessageFromPayload.AppendLine("Key:");
					aggregateMessageFromPayload.Append(kvp.Key);
					aggregateMessageFromPayload.Append("; Value:");
					aggregateMessageFromPayload.Append(kvp.Value);
				}

				Debug.Log(aggregateMessageFromPayload);
			};
		}
	}
}
