/*
 * One handler moves the state machine to the leaderboards state, and the other opens the tutorial
 * modal window.
 */
using Assets.aaaGame.Scripts.GUI;

namespace Assets.aaaGame.Scripts.States
{
    public class MainMenuState : PopeGameState
    {
        public void showLeaderBoards()
        {
            GameStateMachine.Instance.ChangeState(typeof(LeaderboardsState));
        }

        public void showTutorial()
        {
            ShowModalWindow(typeof(TutorialModalGUI));
        }
    }
}
