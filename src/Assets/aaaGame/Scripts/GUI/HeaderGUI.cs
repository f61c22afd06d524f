/*
 * Keeps the top bar in sync with player data: the high score, the coin count and the sound
 * toggles. When shown, it also places its panel above or below the fade overlay. The high score is
 * polled every frame, but its label is rewritten only when the value changes. Start publishes the
 * instance through Current, which SendHeaderToFront uses and which stays null until then.
 */
using Assets.BrateVex.Scripts.GUI;
using Assets.BrateVex.Scripts.Infra;
using UnityEngine;

namespace Assets.aaaGame.Scripts.GUI
{
    public class HeaderGUI : GUIController
    {
        public static HeaderGUI Current;

        public UILabel HighscoreLabel;

        public UIToggle MusicDisabledToggle;
        public UIToggle SfxDisabledToggle;

        public UILabel CoinsLabel;

        public UILabel BuyCoinsLabel;
        public Collider BuyCoinsButtonCollider;

        /// <summary>
        /// The value -1 means "nothing shown yet", so the first check writes the label unless the
        /// high score itself is -1.
        /// </summary>
        private long _lastHighscore = -1;

        public static void SendHeaderToFront()
        {
            if (Current == null) return;
            Current.SendToFront();
        }

        public void Start()
        {
            Current = this;
        }

        public void SetBuyCoinsEnabled(bool state)
        {
            BuyCoinsLabel.enabled = state;
            BuyCoinsButtonCollider.enabled = state;
        }

        public void onCoinAmountChanged()
        {
            CoinsLabel.text = Game.Instance.CurrentPlayerData.Coins.ToString();
        }

        /// <summary>
        /// Both toggles share this handler, and UIToggle.current tells which one fired. They mean
        /// "disabled", so the stored setting is the inverse of the toggle value. Changes are
        /// ignored until the base controller reports Initialized.
        /// </summary>
        public void toggleValueChanged()
        {
            if (!Initialized) return;

            var state = UIToggle.current.value;
            if(UIToggle.current == MusicDisabledToggle)
                Game.Instance.SetMusicActive(!state);
            if(UIToggle.current == SfxDisabledToggle)
                Game.Instance.SetSfxActive(!state);
        }

        public void getCoins_ButtonClick()
        {
            // Only the device's reachability is checked here, not a verified connection.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Game.Instance.ShowOfflineDialog();
            }
            else
            {
                GameStateMachine.Instance.CurrentState.SendMessage("showCoinStore");
            }
        }

        private void TryUpdateHighscore()
        {
            if (_lastHighscore == Game.Instance.CurrentPlayerData.HighScore) return;

            _lastHighscore = Game.Instance.CurrentPlayerData.HighScore;
            HighscoreLabel.text = string.Format(Language.Get("MainMenuPanel_HighScore"), Game.Instance.CurrentPlayerData.HighScore);
        }

        public void Update()
        {
            TryUpdateHighscore();
        }

        public override void OnGUIEnabledTasks()
        {
            TryUpdateHighscore();

            SfxDisabledToggle.value = !Game.Instance.CurrentPlayerData.SFXEnabled;
            MusicDisabledToggle.value = !Game.Instance.CurrentPlayerData.MusicEnabled;

            onCoinAmountChanged();

            // With the fade fully opaque, the header goes two depths below the fade panel so the
            // fade covers it. Otherwise the header comes to the front, and the in-game panel, if
            // any, is placed one depth above it.
            if (Mathf.Approximately(PanelController.Instance.FadeController.FadeTexture.color.a, 1f))
                GetComponent<UIPanel>().depth = PanelController.Instance.FadeController.GetComponent<UIPanel>().depth - 2;
            else
            {
                SendToFront();

                var ingameGui = PanelController.Instance.GetComponentInChildren<InGameGUI>();
                if (ingameGui != null)
                    ingameGui.GetComponent<UIPanel>().depth = GetComponent<UIPanel>().depth + 1;
            }

        }

        public override void OnGUIDisabledTasks()
        {

        }

        protected override void AwakeTasks()
        {
        }
    }
}
