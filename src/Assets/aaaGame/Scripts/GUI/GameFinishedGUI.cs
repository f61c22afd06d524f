/*
 * Drives the results and leaderboards panel. On open it picks the title and play-button text by
 * whether the current state is GameResultState, fills the last and best scores, refreshes the
 * leaderboard and raises the top-banner count. It also shows an ad only after a finished game and
 * switches off the main camera. On close it lowers the banner count, turns the camera back on and
 * resumes music if enabled, so each open must be matched by a close to keep the banner count
 * balanced. Button handlers forward to the current state by SendMessage.
 */
using Assets.aaaGame.States;
using Assets.BrateVex.Scripts.Ads;
using Assets.BrateVex.Scripts.GUI;
using Assets.BrateVex.Scripts.Infra;
using Facebook.Unity;
using UnityEngine;

namespace Assets.aaaGame.Scripts.GUI
{
    public class GameFinishedGUI : GUIController
    {
        public UILabel TitleLabel;
        public UILabel PlayButtonLabel;
        public UILabel HighScoreLabel;
        public UILabel LastScoreLabel;

        public LeaderboardGUIItem LeaderboardGuiItem;

        public UIButton LeaderboardsScopeButton;
        public UIButton ShareButton;


        public TweenColor PowerupsTweenColor;

        private Camera _camera;

        public void relicStore_ButtonClick()
        {
            GameStateMachine.Instance.CurrentState.SendMessage("showRelicsStore");
        }

        public void onFacebookLoginStatus()
        {
            // The scope and share buttons appear only while logged in to Facebook. The same check
            // also runs each time the panel opens.
            LeaderboardsScopeButton.gameObject.SetActive(FB.IsLoggedIn);
            ShareButton.gameObject.SetActive(FB.IsLoggedIn);
        }

        public void backToMainMenu_ButtonClick()
        {
            GameStateMachine.Instance.CurrentState.SendMessage("backToMainMenu", SendMessageOptions.DontRequireReceiver);
        }

        public void startGame_ButtonClick()
        {
            GameStateMachine.Instance.CurrentState.SendMessage("startGame", SendMessageOptions.DontRequireReceiver);
        }

        public override void OnGUIEnabledTasks()
        {
            if(GameStateMachine.Instance.CurrentState is GameResultState)
            {
                TitleLabel.text = Language.Get("GameFinishedPanel_TitleGameFinished");
                PlayButtonLabel.text = Language.Get("GameFinishedPanel_Restart").ToUpper();
            }
            else
            {
                TitleLabel.text = Language.Get("GameFinishedPanel_TitleLeaderboards");
                PlayButtonLabel.text = Language.Get("MainMenuPanel_PlayButton").ToUpper();
            }

            LastScoreLabel.text = Game.Instance.LastScore.ToString();
            HighScoreLabel.text = Game.Instance.CurrentPlayerData.HighScore.ToString();

            LeaderboardGuiItem.UpdateLeaderboard();

            AdMobController.Instance.IncreaseTopBannerStack();

            if( GameStateMachine.Instance.CurrentState is GameResultState)
                Game.Instance.WaitFrameAndShowAd();

            LeaderboardsScopeButton.gameObject.SetActive(FB.IsLoggedIn);
            ShareButton.gameObject.SetActive(FB.IsLoggedIn);

            // The main camera is turned off while this panel is shown, and back on when it closes.
            _camera = Camera.main;
            // The camera reference is kept because Camera.main does not return a disabled camera,
            // so OnGUIDisabledTasks could not look it up again.
            if (_camera)
                _camera.enabled = false;

            var hardCurrencyAvailable = Game.Instance.ProductsConfiguration.CheckAvailablePowerups();
            if (PowerupsTweenColor)
            {
                PowerupsTweenColor.enabled = hardCurrencyAvailable;
                // When nothing is available, the tween stops and the label is set to its start
                // colour, so it does not freeze at a mid-tween colour.
                if (!hardCurrencyAvailable)
                {
                    PowerupsTweenColor.GetComponent<UILabel>().color = PowerupsTweenColor.from;
                }
            }
        }

        public override void OnGUIDisabledTasks()
        {
            if (Game.Instance.CurrentPlayerData.MusicEnabled)
                AudioController.UnpauseMusic();

            AdMobController.Instance.DecreaseTopBannerStack();
            if (_camera)
                _camera.enabled = true;
        }

        protected override void AwakeTasks()
        {

        }
    }
}
