using System;
using System.Collections;
using Assets.BrateVex.Scripts.Infra;
using Facebook.Unity;
using Parse;
using UnityEngine;

namespace Assets.BrateVex.Scripts.Social
{
	/// <summary>
	/// Facebook session: init, log-in followed by the Parse log-in and the online save, invites and
	/// log-out. The panels hear of it through onFacebookLoginStatus and OnFacebookFriendsRefresh.
	/// </summary>
	public class FacebookController : SingletonMonoBehaviour<FacebookController>
	{
		public const string LoginStatusEvent = "onFacebookLoginStatus";
		public const string FriendsRefreshEvent = "OnFacebookFriendsRefresh";

		private const string ProfileQuery = "/me?fields=id,name,gender,email,friends";

		private static readonly string[] ReadPermissions = { "public_profile", "email", "user_friends" };

		/// <summary>
		/// Set when the friends' high scores arrive; the panels are told on the next Update.
		/// </summary>
		public static bool ShouldBroadcastFriendRefreshEvt;

		public void Update()
		{
			if (!ShouldBroadcastFriendRefreshEvt) return;

			ShouldBroadcastFriendRefreshEvt = false;
			PanelController.Instance.BroadcastMessage(FriendsRefreshEvent, SendMessageOptions.DontRequireReceiver);
		}

		public void CallFBInit()
		{
			FB.Init(OnInitComplete);
		}

		private void OnInitComplete()
		{
			Debug.Log(string.Format("[FacebookController] Facebook initialized. Logged in: {0}", FB.IsLoggedIn));

			// A session kept from an earlier run is live again, so the log-in is finished without asking.
			if (FB.IsLoggedIn)
				StartCoroutine(PostLoginCoRoutine(null));
		}

		public void CallFBLogin(Action<bool> callback = null)
		{
			FB.LogInWithReadPermissions(ReadPermissions, result =>
			{
				if (result.Cancelled || result.Error != null)
				{
					Debug.LogWarning(string.Format("[FacebookController] Login failed. Cancelled: {0}; Error: {1}", result.Cancelled, result.Error));

					if (callback != null) callback(false);
					BroadcastLoginStatus();
					return;
				}

				StartCoroutine(PostLoginCoRoutine(callback));
			});
		}

		private IEnumerator PostLoginCoRoutine(Action<bool> callback)
		{
			PanelController.Instance.LoadingController.SetLoadingState(true);

			var playerData = Game.Instance.CurrentPlayerData;
			var accessToken = AccessToken.CurrentAccessToken;

			var parseLoginTask = ParseFacebookUtils.LogInAsync(accessToken.UserId, accessToken.TokenString, accessToken.ExpirationTime);
			while (!parseLoginTask.IsCompleted)
				yield return null;

			if (parseLoginTask.IsFaulted || parseLoginTask.IsCanceled)
			{
				Debug.LogError(string.Format("[FacebookController] Parse login failed: {0}", parseLoginTask.Exception));

				PanelController.Instance.LoadingController.SetLoadingState(false);
				if (callback != null) callback(false);
				BroadcastLoginStatus();
				yield break;
			}

			// Another account than the one the data was kept for (a log-out keeps it): the old
			// email, gender and picture must not pass into the new account's profile and save.
			if (!string.IsNullOrEmpty(playerData.FacebookID) && playerData.FacebookID != accessToken.UserId)
				playerData.ClearFacebookData();

			playerData.SetParseRelatedData(parseLoginTask.Result);

			var profileAnswered = false;
			FB.API(ProfileQuery, HttpMethod.GET, result =>
			{
				if (result.Error != null)
					Debug.LogError(string.Format("[FacebookController] Profile request failed: {0}", result.Error));
				else
					playerData.PopulateDataFromFacebookJSON(result.RawResult);

				profileAnswered = true;
			});
			while (!profileAnswered)
				yield return null;

			Game.Instance.StartCoroutine(playerData.LoadPictureCoRoutine(ParseController.SocialPlatform.Facebook));

			// The loading screen goes first: its collider would cover the conflict window that the
			// online save may open, and the player could not choose.
			PanelController.Instance.LoadingController.SetLoadingState(false);

			// The online save may open the conflict window and wait for the player's choice.
			yield return StartCoroutine(playerData.UpdateSocialNetworkPlayerDataFromParse());

			BroadcastLoginStatus();

			if (callback != null) callback(true);
		}

		public void InviteFriends()
		{
			FB.AppRequest(Language.Get("Dialog_InviteFriends"), callback: result =>
				Debug.Log(string.Format("[FacebookController] Invite friends. Cancelled: {0}; Error: {1}; Result: {2}", result.Cancelled, result.Error, result.RawResult)));
		}

		public void Logout(bool clearData)
		{
			FB.LogOut();

			if (clearData)
				Game.Instance.CurrentPlayerData.ClearFacebookData();

			BroadcastLoginStatus();
		}

		private static void BroadcastLoginStatus()
		{
			PanelController.Instance.BroadcastMessage(LoginStatusEvent, SendMessageOptions.DontRequireReceiver);
		}
	}
}
