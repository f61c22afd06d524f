/*
 * Shows one leaderboard row: position, the first word of the player name, high score, a name
 * colour that marks the current user, and the player's Facebook picture. When the picture is not
 * loaded yet, WaitForPicture is started on Game.Instance to load it and fill the texture once it
 * arrives.
 */
using System.Collections;
using Assets.BrateVex.Scripts.Infra;
using Assets.BrateVex.Scripts.Social;
using UnityEngine;

public class LeaderboardGUIEntry : MonoBehaviour
{
    public UITexture PlayerImageTexture;
    public UILabel PlayerPositionLabel;
    public UILabel PlayerNameLabel;
    public UILabel PlayerScoreLabel;

    private PlayerData _currentPlayerData;

    private Coroutine _waitForPictureCoroutine;

    public void UpdateEntry(int position, PlayerData playerData, bool isCurrentUser = false)
    {
        _currentPlayerData = playerData;

        if (_currentPlayerData.FacebookPicture != null)
            PlayerImageTexture.mainTexture = _currentPlayerData.FacebookPicture;
        else
            _waitForPictureCoroutine = Game.Instance.StartCoroutine(WaitForPicture());

        PlayerPositionLabel.text = string.Format("#{0}", position);
        // Split(null) splits on whitespace, so "Ann Lee" shows as "Ann", and an empty name gives
        // an empty label.
        PlayerNameLabel.text = _currentPlayerData.PlayerName.Split(null)[0];
        PlayerScoreLabel.text = _currentPlayerData.HighScore.ToString();
        PlayerNameLabel.color = isCurrentUser ? new Color(43f / 255f, 81f / 255f, 12f / 255f) : new Color(124f / 255f, 70f / 255f, 0f);
    }

    private IEnumerator WaitForPicture()
    {
        // The cache load is always started. The network load starts only when logged in to
        // Facebook, connected, and a picture URL is known.
        Game.Instance.StartCoroutine(_currentPlayerData.TryLoadPicturesFromCache());
        Debug.LogWarningFormat("Logged on facebook: {0}", ParseController.Instance.IsLoggedIn(ParseController.SocialPlatform.Facebook));
        Debug.LogWarningFormat("Facebook ID: {0}; Facebook Picture URL: {1}", _currentPlayerData.FacebookID, _currentPlayerData.FacebookPictureUrl);

        if (ParseController.Instance.IsLoggedIn(ParseController.SocialPlatform.Facebook))
        {
            var connected = InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified;

            // When logged in but without a verified connection, the coroutine ends at once and the
            // texture stays unchanged. When not logged in, it goes straight to the polling loop.
            if (!connected)
                yield break;

            if (!string.IsNullOrEmpty(_currentPlayerData.FacebookPictureUrl))
            {
                Game.Instance.StartCoroutine(_currentPlayerData.LoadPictureCoRoutine(ParseController.SocialPlatform.Facebook));
            }
        }

        // Polls once per frame with no timeout; it only ends when some loader assigns
        // FacebookPicture or when OnDisable stops it.
        while (_currentPlayerData.FacebookPicture == null)
            yield return null;

        if (_currentPlayerData.FacebookPicture != null)
            PlayerImageTexture.mainTexture = _currentPlayerData.FacebookPicture;
    }

    /// <summary>
    /// WaitForPicture runs on Game.Instance, as the entry may still be inactive when it is filled,
    /// so it is stopped here by its handle. The next UpdateEntry starts it again.
    /// </summary>
    public void OnDisable()
    {
        StopAllCoroutines();
        if (_waitForPictureCoroutine != null && Game.Instance)
            Game.Instance.StopCoroutine(_waitForPictureCoroutine);
    }
}
