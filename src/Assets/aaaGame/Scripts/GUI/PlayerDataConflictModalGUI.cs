/*
 * Shows local and online player data side by side when they conflict, and on close hands the
 * chosen copy to the waiting future on Game. Each frame it keeps its panel drawn above the fade
 * controller's panel.
 */
using System.Collections;
using UnityEngine;
using Assets.BrateVex.Scripts.Infra;
using Assets.BrateVex.Scripts.GUI;

namespace Assets.aaaGame.Scripts.GUI
{
	public class PlayerDataConflictModalGUI : ModalGUIController {

		public UIToggle LocalToggle;
		public UIToggle OnlineToggle;
		public UILabel LocalSaveDate;
		public UILabel LocalScore;
		public UILabel LocalCoins;
		public UILabel OnlineSaveDate;
		public UILabel OnlineScore;
		public UILabel OnlineCoins;

		private UIPanel _panel;
		private UIPanel _fadeControllerPanel;

		protected override void InitDialogTasks () {

			Debug.Log ("[PlayerDataConflictModalGUI] Init dialog tasks");

			LocalSaveDate.text = Game.Instance.ConflictLocalPlayerData.LastSaveDate;
			LocalScore.text = Game.Instance.ConflictLocalPlayerData.HighScore.ToString();
			LocalCoins.text = Game.Instance.ConflictLocalPlayerData.Coins.ToString();
			OnlineSaveDate.text = Game.Instance.ConflictOnlinePlayerData.LastSaveDate;
			OnlineScore.text = Game.Instance.ConflictOnlinePlayerData.HighScore.ToString();
			OnlineCoins.text = Game.Instance.ConflictOnlinePlayerData.Coins.ToString();

			var fadeController = PanelController.Instance.GetComponentInChildren<FadeController> ();

			if (fadeController) {

				_fadeControllerPanel = fadeController.GetComponent<UIPanel> ();
			}

			_panel = GetComponent<UIPanel>();
		}

		public override void Update() {

			base.Update ();

			// Example: fade depth 10 and this panel at 10 gives this panel 11; if no fade
			// controller was found at init, the check is skipped.
			if (_fadeControllerPanel != null && _panel.depth <= _fadeControllerPanel.depth) {

				_panel.depth = _fadeControllerPanel.depth + 1;

			}
		}

		protected override IEnumerator ResolveModalWindowTasks () {

			// Local wins only when its toggle is on; in every other case, including neither toggle
			// on, the online data is chosen.
			if (LocalToggle.value) {

				Game.Instance.ConflictFuturePlayerData.Value = Game.Instance.ConflictLocalPlayerData;
			} else {

				Game.Instance.ConflictFuturePlayerData.Value = Game.Instance.ConflictOnlinePlayerData;
			}

			yield break;
		}
	}
}
