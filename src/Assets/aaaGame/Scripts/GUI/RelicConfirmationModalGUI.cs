/*
 * Confirmation modal for buying a powerup's next rank: SetTargetPowerup fills the labels, and the
 * confirm or cancel button writes true or false into a Future and resolves the modal.
 */
using System.Collections;
using UnityEngine;
using Assets.BrateVex.Scripts.Infra;
using Assets.BrateVex.Scripts.GUI;

namespace Assets.aaaGame.Scripts.GUI
{
	public class RelicConfirmationModalGUI : ModalGUIController {

		public UILabel TitleLabel;
		public UITexture RelicIcon;
		public UILabel DescriptionLabel;
		public UILabel PriceLabel;

		Future<bool> _currentConfirmationFuture;

		public Future<bool> CurrentConfirmationFuture { get { return _currentConfirmationFuture;} }
	
		public void OnEnable() {

			// A fresh Future per enable, so callers must read CurrentConfirmationFuture after the
			// modal is enabled to get this showing's answer.
			_currentConfirmationFuture = new Future<bool>();
		}
		
		public void SetTargetPowerup(PowerupObject targetPowerupObject) {
			
			TitleLabel.text = Language.Get(targetPowerupObject.Name);

			// The description shown is the next rank's, matching the price and duration below.
			var currentRank = targetPowerupObject.CurrentPowerupRank + 1;

			var description = targetPowerupObject.GetDescription(currentRank);
			
			// Only instantiable powerups get the next-rank duration appended, joined to the
			// description by one space.
			if(targetPowerupObject.Instantiable) {
			
				var rankDuration = string.Format(Language.Get("Powerup_General_Duration"), targetPowerupObject.GetNextDuration());
					
				DescriptionLabel.text = string.Format("{0} {1}", description, rankDuration);
			} else {

				DescriptionLabel.text = description;
			}

			PriceLabel.text = targetPowerupObject.GetNextRankPrice().ToString();			

			RelicIcon.mainTexture = targetPowerupObject.Icon;
		}
		
		protected override void InitDialogTasks () {
		
			return;
		}
		
		protected override IEnumerator ResolveModalWindowTasks () {
		
			yield break;
		}

		public void confirmPurchase_ButtonClick() {
		
			// The value is set before ResolveModalWindow so anyone waiting on the future already
			// sees the answer.
			CurrentConfirmationFuture.Value = true;
			
			ResolveModalWindow();
		}
		
		public void cancelPurchase_ButtonClick() {
			
			CurrentConfirmationFuture.Value = false;
		
			ResolveModalWindow();
		}
	}
}
