using Assets.aaaGame.Scripts.States;

namespace Assets.aaaGame.States
{
    /// <summary>
    /// The screen after a round: GameFinishedGUI shows the result texts and the interstitial
    /// while this is the current state.
    /// </summary>
    public class GameResultState : PopeGameState
    {
    }
}
