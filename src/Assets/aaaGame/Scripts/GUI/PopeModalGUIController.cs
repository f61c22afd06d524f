/*
 * Abstract modal base that adds a helper to raise the shared header panel and set its buy-coins
 * button.
 */
using UnityEngine;
using Assets.BrateVex.Scripts.Infra;
using Assets.BrateVex.Scripts.GUI;

namespace Assets.aaaGame.Scripts.GUI
{
	public abstract class PopeModalGUIController : ModalGUIController {

		protected void TryBringHeaderPanelToFront (bool moreCoinsButtonEnabled = true) {
			
			HeaderGUI headerGUI = PanelController.Instance.GetComponentInChildren<HeaderGUI> ();

			// No-op if no HeaderGUI is found.
			if (headerGUI) {

				headerGUI.SendToFront (null);

				headerGUI.SetBuyCoinsEnabled (moreCoinsButtonEnabled);
			}
		}	
	}
}
