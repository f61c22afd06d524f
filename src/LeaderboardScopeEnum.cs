/// <summary>
/// Names the two scopes a leaderboard can be read in: Friends and World.
/// </summary>
public enum LeaderboardScopeEnum
{
    Friends,
    World
}
