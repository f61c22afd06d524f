namespace Assets.aaaGame.Scripts.States
{
    /// <summary>
    /// Shows GameFinishedGUI outside GameResultState, so it gets the leaderboard texts; the base
    /// answers its buttons.
    /// </summary>
    public class LeaderboardsState : PopeGameState
    {
    }
}
