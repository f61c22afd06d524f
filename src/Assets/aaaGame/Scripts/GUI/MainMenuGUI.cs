/*
 * Runs the main menu: shows the high score, pulses the powerups label only while a powerup is
 * available, forwards button clicks to the current game state through SendMessage, and toggles the
 * Facebook session. The login label follows FB.IsLoggedIn by polling it every frame and rewriting
 * the text only when the cached status changes.
 */
using System.Linq;
using UnityEngine;

using Facebook.Unity;

using Assets.BrateVex.Scripts.Infra;
using Assets.BrateVex.Scripts.Social;
using Assets.BrateVex.Scripts.GUI;

namespace Assets.aaaGame.Scripts.GUI
{
	public class MainMenuGUI : GUIController {

		bool _facebookLoggedIn = false;
		
		public UILabel HighscoreLabel;

		[Header("Facebook")]

		public UIButton FacebookLoginButton;

		public UILabel FacebookLoginLabel;

		public UITexture UserPictureTexture;
		
		public TweenColor PowerupsTweenColor;

		/// <summary>
		/// Repeats the high score and powerup-highlight refresh done on enable, for calls made
		/// while the menu is already showing.
		/// </summary>
		public void onCoinAmountChanged() {

			HighscoreLabel.text = string.Format (Language.Get ("MainMenuPanel_HighScore"), Game.Instance.CurrentPlayerData.HighScore);

			var powerUpsAvailable = Game.Instance.ProductsConfiguration.CheckAvailablePowerups();

			PowerupsTweenColor.enabled = powerUpsAvailable;

			if(!powerUpsAvailable) {

				// Disabling the tween leaves the label at whatever colour it had reached, so it is
				// reset to the tween's start colour; this needs a UILabel on the tween's object.
				PowerupsTweenColor.GetComponent<UILabel>().color = PowerupsTweenColor.from;
			}
		}

		public void leaderboards_ButtonClick() {

			// Without DontRequireReceiver, Unity logs an error if the current state has no
			// receiving method.
			GameStateMachine.Instance.CurrentState.SendMessage("showLeaderBoards");
		}

		public void relicStore_ButtonClick() {
			GameStateMachine.Instance.CurrentState.SendMessage("showRelicsStore");
		}

		public void getCoins_ButtonClick() {
			GameStateMachine.Instance.CurrentState.SendMessage("showCoinStore");
		}

		public void facebookLogin_ButtonClick() {

			// Acts as a toggle: logged in means log out through ParseController, otherwise start
			// the Facebook login.
			if (FB.IsLoggedIn == true) {

				ParseController.Instance.Logout(false);							
			} else {

				FacebookController.Instance.CallFBLogin(null);
			}
		}

		public void showTutorial_ButtonClick() {

			GameStateMachine.Instance.CurrentState.SendMessage("showTutorial", SendMessageOptions.DontRequireReceiver);
		}

		
		public void startGame_ButtonClick() {
		
			GameStateMachine.Instance.CurrentState.SendMessage("startGame", SendMessageOptions.DontRequireReceiver);
		}

		public void TryUpdateFacebookLoginStatus(bool isInit = false) {

			// isInit forces the write: at enable the cached flag may already match FB.IsLoggedIn
			// (both false at start) while the label has never been set.
			if (FB.IsLoggedIn == this._facebookLoggedIn && !isInit) return;

			this._facebookLoggedIn = FB.IsLoggedIn;

			if (FB.IsLoggedIn) {

				FacebookLoginLabel.text = Language.Get ("Misc_Disconnect");

			} else {

				FacebookLoginLabel.text = Language.Get ("Misc_Login");
			}		
		}

		public override void OnGUIEnabledTasks () {

			HighscoreLabel.text = string.Format (Language.Get ("MainMenuPanel_HighScore"), Game.Instance.CurrentPlayerData.HighScore);

			var powerUpsAvailable = Game.Instance.ProductsConfiguration.CheckAvailablePowerups();
			
			PowerupsTweenColor.enabled = powerUpsAvailable;
			
			if(!powerUpsAvailable) {
				
				PowerupsTweenColor.GetComponent<UILabel>().color = PowerupsTweenColor.from;
			}

			if(Game.Instance.CurrentPlayerData.FacebookPicture != null) {

				SetUserPicture(Game.Instance.CurrentPlayerData.FacebookPicture);
			}

			TryUpdateFacebookLoginStatus (true);
		}

		public void Update() {

			TryUpdateFacebookLoginStatus ();
		}
		public void SetUserPicture(Texture userPicture) {


			if (!UserPictureTexture) { return; }
				
			UserPictureTexture.mainTexture = userPicture;

			UserPictureTexture.enabled = true;
		}

		public void DisableFacebookLoginButton() {
		}

		public override void OnGUIDisabledTasks () {
			return;
		}

		protected override void AwakeTasks () {
			return;
		}
	}
}
