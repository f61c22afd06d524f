/*
 * Relic store modal that rebuilds its powerup grid from the products configuration on open and
 * holds a top banner count while open. Closing is ignored while a powerup purchase is in progress.
 */
using System.Collections;
using UnityEngine;

using Assets.BrateVex.Scripts.Infra;

using Assets.aaaGame.Scripts.GUI.GUIItems;
using Assets.BrateVex.Scripts.Ads;
using Assets.BrateVex.Scripts.Billing;

namespace Assets.aaaGame.Scripts.GUI
{
	public class RelicStoreModalGUI : PopeModalGUIController {

		public UIGrid PowerupGrid;
		public PowerupGUIItem BasePowerupItem; 	

		public void getCoins_ButtonClick() {
			
			GameStateMachine.Instance.CurrentState.SendMessage("showCoinStore");
		}

		public UIButton RestorePurchasesButton;

		public void restorePurchases_ButtonClick() {

			StartCoroutine (RestorePurchasesCoRoutine ());
		}

		private IEnumerator RestorePurchasesCoRoutine() {
		
			var dialogFuture = PanelController.Instance.ShowDialog("Deseja restaurar as compras feitas na App Store neste dispositivo?", "SIM", "NÃO", null);

			while (dialogFuture.IsFinished == false) { yield return new WaitForEndOfFrame(); }			

			var response = dialogFuture.Value;
			
			// Only a YES response starts the restore.
			if(response == (int)DIALOGRESPONSE.YES) {
			
				BillingController.Instance.RestoreTransactions();
			}
		}

		protected override void InitDialogTasks () {

			// The header is raised twice, once through HeaderGUI's static helper and once through
			// the base helper, which also enables the buy-coins button.
			HeaderGUI.SendHeaderToFront();

			refreshAvailablePowerups();
			
			TryBringHeaderPanelToFront ();

			AdMobController.Instance.IncreaseTopBannerStack();

			RestorePurchasesButton.gameObject.SetActive(false);
		}

		protected override IEnumerator ResolveModalWindowTasks () {

			// While a purchase is still running, this closing is flagged to be ignored; the store
			// stays open, so its banner stays up too.
			if (BillingController.Instance.PowerupPurchaseInProgress) {

				IgnoreCurrentWindowResolution = true;
				yield break;
			}
			
			AdMobController.Instance.DecreaseTopBannerStack();			

			yield break;
		}

		public void refreshAvailablePowerups() {

			var currentPowerupItems = GetComponentsInChildren<PowerupGUIItem>();

			for(var i=0; i<currentPowerupItems.Length; i++) {

				// Destroy takes effect at the end of the frame, so the items still exist when the
				// coroutine below starts.
				Destroy(currentPowerupItems[i].gameObject);
			}

			StartCoroutine(	WaitFrameAndReposition() );
		}

		private IEnumerator WaitFrameAndReposition() {

			// Two end-of-frame waits let the destroyed items leave the hierarchy before new ones
			// are added and the grid is repositioned.
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			
			// Populate grid
			for(var i=0; i<Game.Instance.ProductsConfiguration.PowerupObjects.Length; i++) {
				
				var currentPowerupObject = Game.Instance.ProductsConfiguration.PowerupObjects[i];
				
				// Items follow the configuration's array order, skipping powerups not enabled in
				// game.
				if(currentPowerupObject.EnabledInGame == false) continue;

				BasePowerupItem.InstantiatePowerupItem(currentPowerupObject);
			}
			
			PowerupGrid.Reposition();

		}
	}
}
