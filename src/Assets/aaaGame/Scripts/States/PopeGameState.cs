/*
 * Gives the game's states a shared base whose load, enable, disable and reset hooks do nothing.
 * Its public methods switch the state machine to the in-game or main-menu state, or open the relic
 * or coin store modal through ShowModalWindow from GameState.
 */
using System.Collections;
using Assets.aaaGame.Scripts.GUI;
using Assets.BrateVex.Scripts.Infra;

namespace Assets.aaaGame.Scripts.States
{
    /// <summary>
    /// Base for the game's states: the messages that several screens send are answered here once.
    /// </summary>
    public abstract class PopeGameState : GameState
    {
        protected override void Init()
        {
        }

        /// <summary>
        /// This finishes on its first step and never touches future, so a subclass with loading
        /// work has to override it.
        /// </summary>
        public override IEnumerator LoadStateTasks(Future future)
        {
            yield break;
        }

        public override IEnumerator OnStateEnabledTasks()
        {
            yield break;
        }

        public override IEnumerator OnStateDisabledTasks(bool isRestart)
        {
            yield break;
        }

        public override void Reset()
        {
        }

        public void startGame()
        {
            GameStateMachine.Instance.ChangeState(typeof(InGameState));
        }

        public void backToMainMenu()
        {
            GameStateMachine.Instance.ChangeState(typeof(MainMenuState));
        }

        public void showRelicsStore()
        {
            ShowModalWindow(typeof(RelicStoreModalGUI));
        }

        public void showCoinStore()
        {
            ShowModalWindow(typeof(CoinStoreModalGUI));
        }
    }
}
