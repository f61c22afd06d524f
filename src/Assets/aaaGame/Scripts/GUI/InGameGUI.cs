/*
 * Drives the in-game HUD each frame by polling player data, the current InGameState and the
 * character's censer, then pushing coins, score, combo and ammo gauge into the widgets.
 * OnGUIEnabledTasks captures the state and censer that Update reads, so those parts show defaults
 * until it runs. Coin and score labels are rewritten only when the cached value changes. A static
 * pointer set in AwakeTasks lets other code reach the pause widgets without a reference.
 */
using System;
using UnityEngine;
using Assets.BrateVex.Scripts.Infra;
using Assets.aaaGame.Scripts.States;
using Assets.BrateVex.Scripts.GUI;

namespace Assets.aaaGame.Scripts.GUI
{
	public class InGameGUI : GUIController {

		public UILabel ScoreLabel;
		public UILabel ComboLabel;
		public UILabel CoinsLabel;

		public UI2DSprite BarHighlightSprite;

		public UISlider AmmoGaugeSlider;
		
		InGameState _currentInGameState;

		CenserScript _currentCenserScript;

		[Header("Powerups")]
		public UILabel PowerupObtainedLabel;
		public TweenAlpha PowerupTweenAlhpa;
		public TweenScale PowerupTweenScale;

		[Header("Pause Widget")]
		public UIButton PauseButton;
		public UIPanel PausePanel;

		/// <summary>
		/// Set in AwakeTasks; the static helpers below do nothing until an instance has awakened.
		/// </summary>
		static InGameGUI _current;

		public static void DisablePauseButton() {

			if (_current == null) return;

			_current.PauseButton.isEnabled = false;
		}

		public static void SendPauseButtonToFront() {

			if (_current == null) return;

			_current.SendToFront(_current.PausePanel);
		}

		public void pause_ButtonClick() {

			// DontRequireReceiver makes the click a no-op, with no error, when the current state
			// has no pauseGame method.
			GameStateMachine.Instance.CurrentState.SendMessage("pauseGame", SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>
		/// Starts at -1 so the first update always writes the label, even with zero coins.
		/// </summary>
		private int _lastCoinValue = -1;

		public override void OnGUIEnabledTasks () {

			UpdateCoins ();

			// The cast throws unless the state machine is in an InGameState when this GUI is
			// enabled.
			_currentInGameState = (InGameState)GameStateMachine.Instance.CurrentState;
		
			ComboLabel.enabled = false;

			// Captured once per enable; the gauge follows this censer until the GUI is enabled
			// again.
			_currentCenserScript = Game.Instance.CurrentCharacterController.Censer;
		
		}

		public override void OnGUIDisabledTasks () {
			return;
		}

		protected override void AwakeTasks () {
			_current = this;
		}

		private long _lastScore = -1;

		public void Update() {

			// Holding K replays the powerup feedback on every frame the key is down.
			if (Input.GetKey(KeyCode.K)) {

				onPowerupTriggered();
			}

			UpdateCoins ();

			UpdateScore ();
		
			UpdateAmmoGauge();
		}

		protected void onPowerupTriggered() {

			if (!PowerupTweenAlhpa.enabled) { PowerupTweenAlhpa.enabled = true; }

			if (!PowerupTweenScale.enabled) { PowerupTweenScale.enabled = true; }
			
			// With no active powerup the label keeps its previous text and colour, but the tweens
			// still replay.
			if (Game.Instance.CurrentActivePowerup != null) {

				PowerupObtainedLabel.text = Language.Get(Game.Instance.CurrentActivePowerup.PowerupObject.TriggerFeedbackLabel);
				PowerupObtainedLabel.color = Game.Instance.CurrentActivePowerup.PowerupObject.TriggerFeedbackLabelColor;

				if (!String.IsNullOrEmpty(Game.Instance.CurrentActivePowerup.PowerupObject.TriggerFeedbackAudio)) {

					AudioController.Play(Game.Instance.CurrentActivePowerup.PowerupObject.TriggerFeedbackAudio);
				}
			}

			// Rewinding before playing restarts the animation from the start even if a previous
			// trigger is still mid-tween.
			PowerupTweenAlhpa.ResetToBeginning();
			PowerupTweenScale.ResetToBeginning();

			PowerupTweenAlhpa.PlayForward();
			PowerupTweenScale.PlayForward();
			
		}

		private void UpdateCoins() {

			if(_lastCoinValue ==  Game.Instance.CurrentPlayerData.Coins) {

				return;
			}

			_lastCoinValue = Game.Instance.CurrentPlayerData.Coins;
				
			CoinsLabel.text = Game.Instance.CurrentPlayerData.Coins.ToString();
		}

		private void UpdateAmmoGauge() {
		
			// With no censer the slider shows full, and the colour and highlight below are left as
			// they were.
			AmmoGaugeSlider.value = _currentCenserScript ? _currentCenserScript.CurrentAmmoGaugeValue : 1.0f;

			float oneUnitAmount = 1.0f / Game.Instance.GameConfiguration.ShotsPerAmmoGauge;
			bool canShoot = _currentCenserScript && (_currentCenserScript.CurrentAmmoGaugeValue >= oneUnitAmount);


			if(_currentCenserScript) {

				// Checked in priority order: depletion wins over frenzy, frenzy over bounce, and
				// yellow is the fallback.
				if(_currentCenserScript.IsDepleted) {
				
					AmmoGaugeSlider.foregroundWidget.color = new Color(0.855f, 0.17f, 0.243f);

				} else if(_currentCenserScript.FrenzyActive) {
					
					AmmoGaugeSlider.foregroundWidget.color = new Color(1.0f, 0.80f, 0.368f);

				} else if(_currentCenserScript.BounceActive) {

					AmmoGaugeSlider.foregroundWidget.color = new Color(0.415f, 0.749f, 0.810f);
				
				} else {
				
					AmmoGaugeSlider.foregroundWidget.color = Color.yellow;
				}


				if (_currentCenserScript.FrenzyActive || _currentCenserScript.BounceActive  || _currentCenserScript.IsShakingDevice || Mathf.Approximately(AmmoGaugeSlider.value, 1.0f)){

					// With the defaults of 2 blinks over 0.3 s, blinkHertz is about 6.67;
					// |sin(π·f·t)| has period 1/f, so the highlight alpha rises from 0 to
					// AmmoGaugeBlinkMaxAlpha (0.3) and back about 6.67 times a second.
					float blinkHertz = Game.Instance.GameConfiguration.AmmoGaugeBarBlinkAmount / Game.Instance.GameConfiguration.AmmoGaugeBarBlinkDuration;
					
					float alpha = Mathf.Clamp01(Game.Instance.GameConfiguration.AmmoGaugeBlinkMaxAlpha * Mathf.Abs(Mathf.Sin(Mathf.PI * blinkHertz * Time.time))); 

					BarHighlightSprite.color = new Color(1.0f, 1.0f, 1.0f, alpha);
				} else {

					BarHighlightSprite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);	
				}
			}
		}

		void UpdateScore () {

			if (_currentInGameState == null) return;

			if (_currentInGameState.EnemyKillStreak > 1) {

				if (!ComboLabel.enabled) {
					
					ComboLabel.enabled = true;
				}

				ComboLabel.text = string.Format (Language.Get ("InGamePanel_Combo"), _currentInGameState.EnemyKillStreak);
			
			} else {
				if (ComboLabel.enabled) {

					ComboLabel.enabled = false;
				}
			}

			//Store temporarily as currentInGameState score is an interlocked value and may increase on the next iteration.
			if (_lastScore == _currentInGameState.Score) return;

			long score = _currentInGameState.Score;

			ScoreLabel.text = string.Format (Language.Get ("InGamePanel_Score"), score);

			_lastScore = score;
		}

	}
}
