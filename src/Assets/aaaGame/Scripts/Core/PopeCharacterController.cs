using Assets.BrateVex.Scripts.Infra;
using UnityEngine;

namespace Assets.aaaGame.Scripts.Core
{
    /// <summary>
    /// The player's character: holds the censer and dies at an enemy's touch, unless in god mode.
    /// </summary>
    public class PopeCharacterController : MonoBehaviour {
        public CenserScript Censer;

        private bool _isDead;
        public bool IsDead { get { return _isDead; } }

        public void OnCollisionEnter2D(Collision2D col) {
            if (col.gameObject.GetComponent<BaseEnemy>() != null && !Game.Instance.GameConfiguration.GodMode) {
                _isDead = true;
            }
        }
    }
}
