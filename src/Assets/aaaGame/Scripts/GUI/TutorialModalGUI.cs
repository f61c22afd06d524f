/*
 * Marks the tutorial complete and saves player data when the modal closes normally; a forced
 * resolution leaves the flag unchanged.
 */
using System.Collections;
using UnityEngine;
using Assets.BrateVex.Scripts.Infra;
using Assets.BrateVex.Scripts.GUI;

namespace Assets.aaaGame.Scripts.GUI
{
	public class TutorialModalGUI : ModalGUIController {

		protected override void InitDialogTasks () {

			return;
		}

		protected override IEnumerator ResolveModalWindowTasks () {

			if(ResolutionWasForced == false) {
			
				Game.Instance.CurrentPlayerData.TutorialComplete = true;
				Game.Instance.CurrentPlayerData.SaveData();
			}

			yield break;
		}
	}
}
