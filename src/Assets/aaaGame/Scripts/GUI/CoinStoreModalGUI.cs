using System.Collections;
using UnityEngine;

using Assets.BrateVex.Scripts.Infra;

using Assets.aaaGame.Scripts.GUI.GUIItems;

namespace Assets.aaaGame.Scripts.GUI
{
	/// <summary>
	/// Coin shop: a tile per enabled coin package and a rewarded video. The coin header stays in
	/// front, with its buy-coins button off while the shop is open.
	/// </summary>
	public class CoinStoreModalGUI : PopeModalGUIController {

		public UIGrid CoinPackageGrid;
		public CoinPackageGUIItem BaseCoinPackageItem;

		public void watchVideo_ButtonClick() {

			UnityAdsController.Instance.PlayVideo();
		}

		protected override void InitDialogTasks () {

			TryBringHeaderPanelToFront (false);

			// Populate grid
			for(var i=0; i<Game.Instance.ProductsConfiguration.CoinPackages.Length; i++) {

				var currentCoinPackage = Game.Instance.ProductsConfiguration.CoinPackages[i];

				if(currentCoinPackage.EnabledInGame == false) continue;

				BaseCoinPackageItem.InstantiateCoinPackageItem(currentCoinPackage);
			}

			CoinPackageGrid.Reposition();
		}

		protected override IEnumerator ResolveModalWindowTasks () {

			HeaderGUI headerGUI = PanelController.Instance.GetComponentInChildren<HeaderGUI> ();

			if (headerGUI) {

				headerGUI.SetBuyCoinsEnabled (true);
			}

			yield break;
		}
	}
}
