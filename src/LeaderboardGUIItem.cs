/*
 * Fills a fixed set of row entries with the current player and Facebook friends, sorted by high
 * score. Login and friend events only set a flag, and Update rebuilds on the next frame, so
 * several events in one frame lead to one rebuild. Without Facebook credentials the rows stay
 * hidden and only the login button is shown.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.BrateVex.Scripts.Infra;
using Assets.BrateVex.Scripts.Social;
using UnityEngine;

public class LeaderboardGUIItem : MonoBehaviour
{
    private const int TargetPlayersAmountHigherScore = 2;
    private const int TargetPlayersAmountLowerScore = 1;

    public UIButton FacebookLoginButton;
    public UILabel FacebookLoginLabel;
    public UIButton InviteFriendsButton;

    public LeaderboardGUIEntry[] SortedLeaderboardEntries;

    private bool _shouldUpdateLeaderboard;

    public void facebookLogin_ButtonClick()
    {
        FacebookController.Instance.CallFBLogin();
    }

    public void inviteFriends_ButtonClick()
    {
        FacebookController.Instance.InviteFriends();
    }

    public void onFacebookLoginStatus()
    {
        _shouldUpdateLeaderboard = true;
    }

    public void OnFacebookFriendsRefresh()
    {
        _shouldUpdateLeaderboard = true;
    }

    public void onZenmeToLoginStatusChanged()
    {
        _shouldUpdateLeaderboard = true;
    }

    public void Update()
    {
        if (_shouldUpdateLeaderboard)
            UpdateLeaderboard();
    }

    public void UpdateLeaderboard(LeaderboardScopeEnum leaderboardScope = LeaderboardScopeEnum.Friends)
    {
        _shouldUpdateLeaderboard = false;

        //Hide all entries
        foreach (var entry in SortedLeaderboardEntries)
        {
            entry.gameObject.SetActive(false);
        }

        if (!ParseController.Instance.GotLoginCredentials(ParseController.SocialPlatform.Facebook))
        {
            FacebookLoginButton.gameObject.SetActive(true);
            InviteFriendsButton.gameObject.SetActive(false);
            return;
        }

        //Show the invite if the user is logged in
        FacebookLoginButton.gameObject.SetActive(false);                
        InviteFriendsButton.gameObject.SetActive(ParseController.Instance.IsLoggedIn(ParseController.SocialPlatform.Facebook));

        var aux = new List<PlayerData>();
        // The World scope adds no one, so the list then holds only the current player.
        switch (leaderboardScope)
        {
            case LeaderboardScopeEnum.World:
                break;
            default:
                if (Game.Instance.CurrentPlayerData.FriendsPlayerDataAggregate != null)
                    aux.AddRange(Game.Instance.CurrentPlayerData.FriendsPlayerDataAggregate);
                break;
        }

        aux.Add(Game.Instance.CurrentPlayerData);

        // OrderByDescending is stable, so the current player, added last, ranks below friends with
        // the same score.
        aux = aux.OrderByDescending(x => x.HighScore).ToList();

        var currentPlayerIndex = aux.IndexOf(Game.Instance.CurrentPlayerData);
        var shownEntriesCount = Mathf.Min(SortedLeaderboardEntries.Length, aux.Count);

        // This holds exactly when the whole list fits in the rows, so every player is shown
        // starting from #1.
        if (aux.Count <= shownEntriesCount)
        {
            for (var i = 0; i < aux.Count; i++)
            {
                var entry = aux[i];
                SortedLeaderboardEntries[i].gameObject.SetActive(true);
                SortedLeaderboardEntries[i].UpdateEntry(i + 1, entry, entry == Game.Instance.CurrentPlayerData);
            }
        }        
        else
        {
            // Otherwise a window of rows is taken around the current player: up to two above, plus
            // one more above when no one is below, with the rows below filling what remains. With
            // 4 rows, 10 players and the player at index 5, it shows 2 above and 1 below, indices
            // 3 to 6, as #4 to #7. At index 9 it shows 3 above and 0 below. At index 0 it shows 0
            // above and 3 below.
            var availableHigherScores = currentPlayerIndex;
            var availableLowerScores = aux.Count - currentPlayerIndex - 1;

            var targetHighScoreAmount = Mathf.Min(availableHigherScores, TargetPlayersAmountHigherScore)
                                        + Mathf.Clamp(TargetPlayersAmountLowerScore - availableLowerScores, 0, 1);
            var targetLowScoreAmount = Mathf.Min(availableLowerScores, SortedLeaderboardEntries.Length - targetHighScoreAmount - 1);
            Debug.LogWarning(string.Format("FRIEND LIST COUNT: {0}; Available Higher Scores: {1}; Available Lower Scores: {2}; Target Higher Scores: {3}; Target Lower Scores: {4}", aux.Count-1, availableHigherScores, availableLowerScores, targetHighScoreAmount, targetLowScoreAmount));
            var leaderboardEntryIndex = 0;
            for (var auxListIndex = currentPlayerIndex - targetHighScoreAmount; auxListIndex <= currentPlayerIndex + targetLowScoreAmount; auxListIndex++)
            {
                Debug.LogFormat("CURRENT AUX LIST INDEX: {0}; Current Leaderboard Entry Index: {1}", auxListIndex, leaderboardEntryIndex);
                var entry = aux[auxListIndex];
                Debug.LogFormat("AUX USER LIST - CURRENT: {0}", entry.PlayerName);

                // The shown position is the index in the full sorted list plus one, so ranks stay
                // correct when the window starts below the top.
                SortedLeaderboardEntries[leaderboardEntryIndex].UpdateEntry(auxListIndex + 1, entry, entry == Game.Instance.CurrentPlayerData);
                SortedLeaderboardEntries[leaderboardEntryIndex].gameObject.SetActive(true);

                leaderboardEntryIndex++;
            }
        }
    }
}
