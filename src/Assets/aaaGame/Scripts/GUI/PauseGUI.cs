/*
 * Runs the pause screen: enabling it freezes time, pauses music, fills scores, settings toggles
 * and a friends leaderboard, raises a banner, shows an ad and disables the main camera. Disabling
 * it restores time, music, camera and banner. Restart goes through a confirmation dialog
 * coroutine; other buttons forward SendMessage calls to the current state, which must be an
 * InGameState when the screen is enabled.
 */
using Assets.BrateVex.Scripts.Ads;
using Facebook.Unity;

using System.Collections.Generic;
using System.Collections;

using UnityEngine;

using Assets.BrateVex.Scripts.Infra;
using Assets.BrateVex.Scripts.GUI;
using Assets.aaaGame.Scripts.Infra;
using Assets.aaaGame.Scripts.States;

namespace Assets.aaaGame.Scripts.GUI
{
	public class PauseGUI : GUIController {

		public UILabel HighScoreLabel;
		public UILabel LastScoreLabel;

		public LeaderboardGUIItem LeaderboardGuiItem;

		public UIButton LeaderboardsScopeButton;
		
		public UIButton ShareButton;

		public UIToggle MusicDisabledToggle;		
		public UIToggle SfxDisabledToggle;

		public void toggleValueChanged() {

			// Toggle events before Initialized are ignored, so values set before then don't write
			// settings.
			if (Initialized == false) return;

			var toggleStatus = UIToggle.current.value;

			// The toggles mean disabled, so their value is negated before being passed on.
			if(UIToggle.current == MusicDisabledToggle) {
			
				Game.Instance.SetMusicActive(!toggleStatus, true);	
			}
			
			if(UIToggle.current == SfxDisabledToggle) {
				
				Game.Instance.SetSfxActive(!toggleStatus, true);	
			}


		}

		public void onFacebookLoginStatus() {

			LeaderboardsScopeButton.gameObject.SetActive (FB.IsLoggedIn);
			ShareButton.gameObject.SetActive (FB.IsLoggedIn);
		}

		public void pause_ButtonClick() {

			GameStateMachine.Instance.CurrentState.SendMessage("pauseGame", SendMessageOptions.DontRequireReceiver);
		}

		public void startGame_ButtonClick() {

			StartCoroutine(	RestartGameConfirmationCoRoutine() );
		}

		private IEnumerator RestartGameConfirmationCoRoutine() {

			var dialogFuture = PanelController.Instance.ShowDialog(Language.Get("GameFinishedPanel_RestartConfirmation"), Language.Get("Misc_Yes"), Language.Get("Misc_No"), null);

			// WaitForEndOfFrame still yields each frame while timeScale is 0, which this screen
			// forces.
			while (dialogFuture.IsFinished == false) { yield return new WaitForEndOfFrame(); }			

			var response = dialogFuture.Value;
			
			// Only a YES response restarts; NO or any other response leaves the pause screen as it
			// is.
			if(response == (int)DIALOGRESPONSE.YES) { 
			
				GameStateMachine.Instance.CurrentState.SendMessage("restartGame", SendMessageOptions.DontRequireReceiver); 	
			}
		}

		public void mainMenu_ButtonClick() {

			GameStateMachine.Instance.CurrentState.SendMessage("backToMainMenu", SendMessageOptions.DontRequireReceiver);
		}

		public override void OnGUIEnabledTasks () {

			Time.timeScale = 0f;
			AudioController.PauseMusic (0.0f);

			SfxDisabledToggle.value = !Game.Instance.CurrentPlayerData.SFXEnabled;
			MusicDisabledToggle.value = !Game.Instance.CurrentPlayerData.MusicEnabled;
		
			LastScoreLabel.text = string.Format ("{0}", ((InGameState)GameStateMachine.Instance.CurrentState).Score);
			HighScoreLabel.text = string.Format ("{0}", Game.Instance.CurrentPlayerData.HighScore);

			// Share
			LeaderboardsScopeButton.gameObject.SetActive (FB.IsLoggedIn);
			ShareButton.gameObject.SetActive (FB.IsLoggedIn);
			LeaderboardGuiItem.UpdateLeaderboard (LeaderboardScopeEnum.Friends);

			// Paired with DecreaseTopBannerStack in OnGUIDisabledTasks.
			AdMobController.Instance.IncreaseTopBannerStack ();

			Game.Instance.WaitFrameAndShowAd ();

			SendToBack (null);

			//Ignore camera panning.
			_camera = Camera.main;
			_camera.enabled = false;
		}

		Camera _camera;

		public void Update() {

			if(Initialized) {

				// Reasserted every frame so time stays frozen even if other code resets timeScale
				// while paused.
				Time.timeScale = 0f;
			}
		}

		public override void OnGUIDisabledTasks () {
			
			if(_camera) {
				
				_camera.enabled = true;
			}

			// Started on Game rather than on this panel, so the coroutine doesn't depend on this
			// panel staying active.
			Game.Instance.StartCoroutine(InputManager.Instance.IgnoreFireInputShortPeriod ());

			Time.timeScale = 1f;

			// Music resumes only if the player has it enabled; otherwise it stays paused.
			if (Game.Instance.CurrentPlayerData.MusicEnabled) {
					
				AudioController.UnpauseMusic (0.0f);
			}

			AdMobController.Instance.DecreaseTopBannerStack ();
		}

		protected override void AwakeTasks () {
		
			return;
		}
	}

}
