/*
 * Keeps one player's profile, settings, score, coins and powerup ownership, and moves it between
 * an encrypted PlayerPrefs copy, the current Parse user and the game's shared powerup
 * configuration. LoadData reads both saved copies and picks one by comparing ParseIDs and
 * save-date strings, or hands a conflict to a modal window together with the unfinished future.
 * SaveData stamps a date, writes locally and uploads; only after a successful upload is that date
 * recorded as LastInternetSaveDate and the local copy written again. The same class also stands
 * for Facebook friends and world players: the current player's instance parses Facebook JSON into
 * friend instances and fills their high scores from Parse queries. Each instance can load its
 * picture from a disk cache and then from Facebook, with coroutines run on Game.Instance, which
 * also supplies the current player and the products configuration.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Facebook.MiniJSON;
using System.Text;
using Assets.aaaGame.Scripts.GUI;

using System.IO;
using System.Threading.Tasks;
using Parse;
using System;
using System.Linq;
using Assets.BrateVex.Scripts.Infra;
using Assets.aaaGame.Scripts.Security;
using Assets.BrateVex.Scripts.Billing;
using Facebook.Unity;
using Assets.BrateVex.Scripts.Social;
using Newtonsoft.Json;

public class PlayerData
{
    #region Constants
    /// <summary>
    /// Used as the PlayerPrefs key for the local save and as the PlayerId given to fresh local
    /// data; it has no format placeholder, so GetPlayerPrefsKey returns it unchanged.
    /// </summary>
    public const string PlayerBaseKey = "Player_Popeman";
    /// <summary>
    /// Field names on the Parse user object, shared by load and save; KeyUserName, KeyGender and
    /// KeyEmail also serve as keys in Facebook's profile JSON, whose id is read as "id" instead.
    /// </summary>
    public const string KeyFacebookID = "facebook_id";
    public const string KeyUserName = "name";
    public const string KeyGender = "gender";
    public const string KeyEmail = "email";
    public const string KeyHighScore = "highscore";
    public const string KeyTutorialComplete = "tutorial_complete";
    public const string KeyMusicEnabled = "music_enabled";
    public const string KeySFXEnabled = "sfx_enabled";
    public const string KeyPowerupRanks = "PowerupRanks";
    public const string KeyHardCurrencyPowerups = "HardCurrencyPowerups";
    public const string KeyLastSaveDate = "LastSaveDate";
    public const string KeyCoins = "coins";
    #endregion

    #region Facebook
    /// <summary>
    /// URL for Facebook Picture
    /// </summary>
    public string FacebookPictureUrl;

    /// <summary>
    /// Texture for Facebook Picture
    /// </summary>
    private Texture _facebookPicture;

    public Texture FacebookPicture { get { return _facebookPicture; } }

    /// <summary>
    /// Forgets everything tied to the Facebook login, the friend map included, but keeps name,
    /// score, coins, settings and Parse ids.
    /// </summary>
    public void ClearFacebookData()
    {
        FacebookPictureUrl = null;
        _facebookPicture = null;

        if (FriendsPlayerDataByFbID != null)
            FriendsPlayerDataByFbID.Clear();

        FacebookID = null;
        Email = null;
        Gender = null;
    }

    public void SetFacebookPicture(Texture facebookPicture)
    {
        _facebookPicture = facebookPicture;
    }
    #endregion

    #region Parse
    public string PlayerId;
    public string ParseID;

    /// <summary>
    /// Only the object id is kept; it is what LoadData compares to detect a switch of Parse
    /// account.
    /// </summary>
    public void SetParseRelatedData(ParseUser parseUser)
    {
        ParseID = parseUser.ObjectId;
    }

    /// <summary>
    /// True with a stored ParseID even when no Parse session is active, for example for data
    /// restored from PlayerPrefs.
    /// </summary>
    public bool IsParseLoggedIn { get { return ParseUser.CurrentUser != null || !string.IsNullOrEmpty(ParseID); } }
    #endregion

    #region Data

    public string FacebookID;

    public string PlayerName;

    public string Gender;

    public string Email;

    public long HighScore;

    public bool TutorialComplete;

    public bool AudioEnabled = true;

    public bool MusicEnabled = true;

    public bool SFXEnabled = true;

    /// <summary>
    /// Stamped by SaveData in UTC as "MM/dd/yyyy H:mm:ss"; save dates here are only ever compared
    /// for equality, never ordered.
    /// </summary>
    public string LastSaveDate = string.Empty;

    /// <summary>
    /// The LastSaveDate of the last upload Parse confirmed, so it equals LastSaveDate when the
    /// newest local save is already online. Set only by WaitOnlineSaveCoRoutine and sent to
    /// PlayerPrefs, not to Parse.
    /// </summary>
    public string LastInternetSaveDate = string.Empty;

    /// <summary>
    /// Rank per non-hard-currency powerup id, kept in step with the configuration objects by the
    /// two UpdatePowerupRanks methods.
    /// </summary>
    public Dictionary<string, int> PowerupRankByID;

    public List<string> HardCurrencyPowerups;

    /// <summary>
    /// Stored shifted by a per-instance random offset so the raw field differs from the shown
    /// amount. With offset 37, setting 100 stores 63 and reading gives 63 + 37 = 100.
    /// </summary>
    public int Coins
    {
        get { return _coins + _coinsAntiCheatValue; }
        set { _coins = value - _coinsAntiCheatValue; }
    }

    /// <summary>
    /// Being private it is not serialized; JSON carries the Coins property, and deserializing
    /// re-applies it through the setter under the new instance's own offset.
    /// </summary>
    private int _coins;

    private readonly int _coinsAntiCheatValue;
    #endregion

    /// <summary>
    /// Used for Parse-loaded copies, friends, world players and JSON deserialization; like the
    /// other constructor it seeds powerup data from the configuration, so
    /// Game.Instance.ProductsConfiguration must already exist.
    /// </summary>
    public PlayerData()
    {
        _coinsAntiCheatValue = UnityEngine.Random.Range(0, 100);
        Coins = 0;

        UpdatePowerupRanksAtPlayerData();
    }

    /// <summary>
    /// Used for fresh local data, with PlayerBaseKey passed as the id.
    /// </summary>
    public PlayerData(string playerId)
    {
        PlayerId = playerId;

        _coinsAntiCheatValue = UnityEngine.Random.Range(0, 100);
        Coins = 0;

        UpdatePowerupRanksAtPlayerData();
    }

    /// <summary>
    /// True for data with no Facebook id or with the current player's id; it gates uploads and
    /// main-menu picture updates.
    /// </summary>
    protected bool IsCurrentUser
    {
        get { return string.IsNullOrEmpty(FacebookID) || FacebookID.Equals(Game.Instance.CurrentPlayerData.FacebookID); }
    }

    public static string GetPlayerPrefsKey(string playerId)
    {
        return string.Format(PlayerBaseKey, playerId);
    }

    /// <summary>
    /// Pushes loaded data into the shared configuration, the reverse of
    /// UpdatePowerupRanksAtPlayerData. A non-hard-currency id absent from PowerupRankByID throws
    /// KeyNotFoundException, and a null HardCurrencyPowerups throws at the first hard-currency
    /// item.
    /// </summary>
    public void UpdatePowerupRanksFromDataLoaded()
    {
        for (int i = 0; i < Game.Instance.ProductsConfiguration.PowerupObjects.Length; i++)
        {
            var powerup = Game.Instance.ProductsConfiguration.PowerupObjects[i];
            if (powerup.IsHardCurrencyItem)
                powerup.Purchased = HardCurrencyPowerups.Contains(powerup.PowerupID);
            else
                powerup.CurrentPowerupRank = PowerupRankByID[powerup.PowerupID];
        }
    }

    /// <summary>
    /// Pulls the configuration into this data. Ranks never drop below the starting rank: current 0
    /// with starting 1 stores 1. Hard-currency ids are only added, so a recorded purchase stays
    /// listed whatever the configuration later says.
    /// </summary>
    private void UpdatePowerupRanksAtPlayerData()
    {
        if (PowerupRankByID == null)
            PowerupRankByID = new Dictionary<string, int>();

        if (HardCurrencyPowerups == null)
            HardCurrencyPowerups = new List<string>();

        for (int i = 0; i < Game.Instance.ProductsConfiguration.PowerupObjects.Length; i++)
        {
            var powerup = Game.Instance.ProductsConfiguration.PowerupObjects[i];
            if (powerup.IsHardCurrencyItem)
            {
                if (powerup.Purchased && !HardCurrencyPowerups.Contains(powerup.PowerupID))
                    HardCurrencyPowerups.Add(powerup.PowerupID);
            }
            else
                PowerupRankByID[powerup.PowerupID] = Mathf.Max(powerup.CurrentPowerupRank, powerup.StartingRank);
        }
    }

    /// <summary>
    /// Waits frame by frame for LoadData, then copies progress and settings from the chosen copy;
    /// identity, name and Facebook fields stay as they are. In the conflict case it keeps waiting
    /// until the future held in Game.Instance.ConflictFuturePlayerData is finished elsewhere.
    /// </summary>
    public IEnumerator UpdateSocialNetworkPlayerDataFromParse(bool isZenmeTo = false)
    {
        var playerDataFuture = LoadData();

        while (!playerDataFuture.IsFinished)
            yield return new WaitForEndOfFrame();

        var updatedPlayerData = playerDataFuture.Value;

        HighScore = updatedPlayerData.HighScore;
        TutorialComplete = updatedPlayerData.TutorialComplete;
        MusicEnabled = updatedPlayerData.MusicEnabled;
        SFXEnabled = updatedPlayerData.SFXEnabled;
        LastSaveDate = updatedPlayerData.LastSaveDate;
        Coins = updatedPlayerData.Coins;
        // Takes the loaded dictionary itself, not a copy; HardCurrencyPowerups is not copied here.
        PowerupRankByID = updatedPlayerData.PowerupRankByID;

        BillingController.RefreshCoinsGUI();
    }

    /// <summary>
    /// Chooses between the local and online copies. Every branch but the conflict one gives the
    /// future its value before returning.
    /// </summary>
    public static Future<PlayerData> LoadData()
    {
        var future = new Future<PlayerData>();

        var localPlayerData = LoadDataFromPlayerPrefs();
        // Offline or logged out, the local copy wins outright.
        if (!ParseController.Instance.IsParseLoggedIn)
        {
            future.Value = localPlayerData;
            return future;
        }

        // LoadDataFromParse also writes the online ranks and purchases into the configuration
        // objects, even when the local copy is chosen afterwards.
        var onlinePlayerData = LoadDataFromParse();
        if (onlinePlayerData == null)
        {
            Debug.Log("Using Local Save Data, since Online User is null");

            future.Value = localPlayerData;
            return future;
        }

        #region Account Switch Detection
        // A local copy tied to a different Parse account gives way to the online copy.
        if (!string.IsNullOrEmpty(localPlayerData.ParseID) && !string.Equals(localPlayerData.ParseID, onlinePlayerData.ParseID))
        {
            Debug.Log(string.Format(
                "Choosing Online data: different parse account than current player data! Local Stored ID: {0}; Online ID: {1}",
                localPlayerData.ParseID, onlinePlayerData.ParseID));

            future.Value = onlinePlayerData;
            return future;
        }
        #endregion

        #region Not Online Save Date detection
        // Equal dates mean the newest local save was confirmed online, so local holds nothing
        // Parse lacks and the online copy, possibly newer from another device, is taken. Two empty
        // dates, as in brand-new local data, also match.
        if (string.Equals(localPlayerData.LastInternetSaveDate, localPlayerData.LastSaveDate))
        {
            Debug.Log(
                string.Format(
                    "Local Data is Outdated ({0}), using Last Online Save Data: {1}",
                    localPlayerData.LastInternetSaveDate,
                    onlinePlayerData.LastSaveDate));

            future.Value = onlinePlayerData;
            return future;
        }
        #endregion

        #region Online Save Date older than Last Playerprefs Sync
        // Parse still holds exactly the save this device last uploaded, so the local changes made
        // since then are the newer ones.
        if (onlinePlayerData.LastSaveDate.Equals(localPlayerData.LastInternetSaveDate))
        {
            Debug.Log(
                string.Format(
                    "Conflict between save files. Choosing Local Save File since Online Data is an old version of this save data. Previous Online Save Date: {0}",
                    onlinePlayerData.LastSaveDate));

            future.Value = localPlayerData;
            return future;
        }
        #endregion

        #region Save Date conflicts showing windows to user resolve it
        // Both sides changed since the last sync. Only differing coins or high score bring up the
        // window; otherwise the online copy is used.
        if (!string.Equals(localPlayerData.LastInternetSaveDate, onlinePlayerData.LastSaveDate))
        {
            if (localPlayerData.Coins != onlinePlayerData.Coins || localPlayerData.HighScore != onlinePlayerData.HighScore)
            {
                Debug.LogWarning(string.Format("Conflict between save files. Internet file last save date: {0}. Local file last internet save date: {1}", onlinePlayerData.LastSaveDate, localPlayerData.LastInternetSaveDate));

                // The window reads both copies and the future from Game.Instance; the future goes
                // back to the caller without a value.
                Game.Instance.ConflictLocalPlayerData = localPlayerData;
                Game.Instance.ConflictOnlinePlayerData = onlinePlayerData;
                Game.Instance.ConflictFuturePlayerData = future;

                PanelController.Instance.ShowModalWindow(typeof(PlayerDataConflictModalGUI));
                return future;
            }
        }
        #endregion

        future.Value = onlinePlayerData;
        return future;
    }

    /// <summary>
    /// Load Player Data from PlayerPrefs. Yay!
    /// </summary>
    public static PlayerData LoadDataFromPlayerPrefs()
    {
        // No save yet gives a fresh instance keyed by PlayerBaseKey.
        if (!PlayerPrefs.HasKey(PlayerBaseKey))
            return new PlayerData(PlayerBaseKey);

        var encryptedJsonData = PlayerPrefs.GetString(PlayerBaseKey);

        PlayerData playerData;

        // Any decrypt or parse failure also yields fresh data, which the next SaveData writes over
        // the unreadable save.
        try
        {
            var playerDataJson = SecurityHelper.Decrypt(encryptedJsonData);
            Debug.Log(string.Format("[GET] Player Data Json: \n{0}", playerDataJson));

            // Newtonsoft builds the object through the parameterless constructor, which draws a
            // new coin offset and seeds powerup data from the configuration before the stored
            // values are read.
            playerData = JsonConvert.DeserializeObject<PlayerData>(playerDataJson);

            if (playerData == null)
            {
                Debug.LogError(string.Format("Creating new player data, since previous one was corrupted"));
                return new PlayerData(PlayerBaseKey);
            }
        }
        catch (Exception)
        {
            return new PlayerData(PlayerBaseKey);
        }

        return playerData;

    }

    /// <summary>
    /// Load Player Data using Parse Framework. Yay!
    /// </summary>
    public static PlayerData LoadDataFromParse()
    {
        Debug.Log("Loading player data from Parse!");

        PlayerData playerData = new PlayerData();
        var parseUser = ParseUser.CurrentUser;

        if (parseUser == null)
            return null;

        playerData.ParseID = parseUser.ObjectId;

        var userKeyValuesSB = new StringBuilder("Parse User Keys and Values: ");

        foreach (var keyValuePair in parseUser)
            userKeyValuesSB.AppendLine(string.Format("{0}: {1}", keyValuePair.Key, keyValuePair.Value));

        Debug.Log(userKeyValuesSB);

        if (parseUser.ContainsKey(KeyFacebookID))
            playerData.FacebookID = parseUser.Get<string>(KeyFacebookID);

        if (parseUser.ContainsKey(KeyUserName))
            playerData.PlayerName = parseUser.Get<string>(KeyUserName);

        if (parseUser.ContainsKey(KeyGender))
            playerData.Gender = parseUser.Get<string>(KeyGender);

        if (parseUser.ContainsKey(KeyEmail))
            playerData.Email = parseUser.Get<string>(KeyEmail);

        if (parseUser.ContainsKey(KeyHighScore))
            playerData.HighScore = parseUser.Get<long>(KeyHighScore);

        if (parseUser.ContainsKey(KeyTutorialComplete))
            playerData.TutorialComplete = parseUser.Get<bool>(KeyTutorialComplete);

        if (parseUser.ContainsKey(KeyMusicEnabled))
            playerData.MusicEnabled = parseUser.Get<bool>(KeyMusicEnabled);

        if (parseUser.ContainsKey(KeySFXEnabled))
            playerData.SFXEnabled = parseUser.Get<bool>(KeySFXEnabled);

        if (parseUser.ContainsKey(KeyLastSaveDate))
            playerData.LastSaveDate = parseUser.Get<string>(KeyLastSaveDate);

        Debug.LogWarning(string.Format("Last Save Date from Loaded data: {0}", playerData.LastSaveDate));

        if (parseUser.ContainsKey(KeyCoins))
            playerData.Coins = parseUser.Get<int>(KeyCoins);

        if (parseUser.ContainsKey(KeyPowerupRanks))
        {
            // Values arrive as objects, so each goes through ToString and int.Parse, which throws
            // on a non-integer value. Ids unknown to the configuration are still kept in the
            // dictionary.
            var loadedRanks = parseUser.Get<Dictionary<string, object>>(KeyPowerupRanks);
            foreach (KeyValuePair<string, object> data in loadedRanks)
            {
                playerData.PowerupRankByID[data.Key] = int.Parse(data.Value.ToString());
            }

            // Only configured non-hard-currency powerups with a stored rank are updated; the rest
            // keep their current rank.
            for (int i = 0; i < Game.Instance.ProductsConfiguration.PowerupObjects.Length; i++)
            {
                var powerupObject = Game.Instance.ProductsConfiguration.PowerupObjects[i];
                if (powerupObject.IsHardCurrencyItem)
                    continue;

                if (playerData.PowerupRankByID.ContainsKey(powerupObject.PowerupID))
                    powerupObject.CurrentPowerupRank = playerData.PowerupRankByID[powerupObject.PowerupID];
            }
        }

        if (parseUser.ContainsKey(KeyHardCurrencyPowerups))
        {
            var loadedList = parseUser.Get<List<object>>(KeyHardCurrencyPowerups);

            playerData.HardCurrencyPowerups = new List<string>();

            for (int i = 0; i < loadedList.Count; i++)
            {
                playerData.HardCurrencyPowerups.Add(loadedList[i].ToString());
            }

            // Purchases are only ever set to true here, never cleared.
            for (int i = 0; i < Game.Instance.ProductsConfiguration.PowerupObjects.Length; i++)
            {
                var powerupObject = Game.Instance.ProductsConfiguration.PowerupObjects[i];
                if (!powerupObject.IsHardCurrencyItem)
                    continue;

                if (playerData.HardCurrencyPowerups.Contains(powerupObject.PowerupID))
                    powerupObject.Purchased = true;
            }
        }

        return playerData;
    }

    /// <summary>
    /// The date is stamped before both writes so local and online carry the same LastSaveDate; the
    /// local write keeps the old LastInternetSaveDate until the upload is confirmed.
    /// </summary>
    public void SaveData()
    {
        LastSaveDate = DateTime.UtcNow.ToString("MM/dd/yyyy H:mm:ss");

        UpdatePowerupRanksAtPlayerData();

        SaveDataToPlayerPrefs();
        SaveDataToParse();
    }

    public void SaveDataToPlayerPrefs()
    {
        Debug.Log("Saving player data to Player Prefs!");

        var playerDataJson = JsonConvert.SerializeObject(this);

        Debug.Log(string.Format("[SAVE] Player Data Json: \n{0}", playerDataJson));

        var encryptedJsonData = SecurityHelper.Encrypt(playerDataJson);
        // GetPlayerPrefsKey returns PlayerBaseKey for any id, so this is the key
        // LoadDataFromPlayerPrefs reads.
        PlayerPrefs.SetString(GetPlayerPrefsKey(this.PlayerId), encryptedJsonData);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns true once the upload has started, not when it completes. False when the data belongs
    /// to another user or no authenticated Parse user exists.
    /// </summary>
    public bool SaveDataToParse()
    {
        if (!IsCurrentUser)
        {
            Debug.LogError("You can't save data from another user. Aborting..");
            return false;
        }

        if (ParseUser.CurrentUser == null)
        {
            Debug.Log("Current Internet User is null. Aborting..");
            return false;
        }

        if (!ParseUser.CurrentUser.IsAuthenticated)
        {
            Debug.Log("Current User is not authenticated. Aborting..");
            return false;
        }

        Debug.Log("Saving data to Parse!");

        var currentUser = ParseUser.CurrentUser;

        currentUser[KeyFacebookID] = this.FacebookID;

        currentUser[KeyUserName] = this.PlayerName;

        currentUser[KeyGender] = this.Gender;

        // An empty email is not sent, so it never clears one already stored on Parse.
        if (!string.IsNullOrEmpty(this.Email))
            currentUser[KeyEmail] = this.Email;

        currentUser[KeyTutorialComplete] = this.TutorialComplete;

        currentUser[KeyMusicEnabled] = this.MusicEnabled;

        currentUser[KeySFXEnabled] = this.SFXEnabled;

        currentUser[KeyHighScore] = this.HighScore;

        currentUser[KeyCoins] = this.Coins;

        currentUser[KeyPowerupRanks] = PowerupRankByID;

        currentUser[KeyHardCurrencyPowerups] = HardCurrencyPowerups;

        currentUser[KeyLastSaveDate] = LastSaveDate;

        Debug.LogWarning(string.Format("[PARSE SAVE] Last Save Date: {0}", LastSaveDate));

        ParseController.DebugParseUser(currentUser);

        Task saveUserDataTask = currentUser.SaveAsync();
        // The coroutine runs on Game.Instance, since PlayerData is not a MonoBehaviour.
        Game.Instance.StartCoroutine(WaitOnlineSaveCoRoutine(saveUserDataTask, LastSaveDate));

        return true;
    }

    /// <summary>
    /// Polls the task once per frame. Only a successful upload updates LastInternetSaveDate and
    /// rewrites PlayerPrefs, so after a failure LoadData still sees the local changes as unsynced.
    /// </summary>
    private IEnumerator WaitOnlineSaveCoRoutine(Task saveUserDataTask, string saveDate)
    {
        while (!saveUserDataTask.IsCompleted)
            yield return new WaitForEndOfFrame();

        if (saveUserDataTask.IsCanceled)
        {
            Debug.LogError("Save Player Data was cancelled");
        }
        else if (saveUserDataTask.IsFaulted)
        {
            Debug.LogError("Save Player Data error: " + saveUserDataTask.Exception);
        }
        else
        {
            // The date of the save this upload carried, not a later one still uploading.
            LastInternetSaveDate = saveDate;
            SaveDataToPlayerPrefs();

            Debug.Log(
                string.Format("Successfully saved online player data! Save Date: {0}",
                LastInternetSaveDate));
        }
    }

    #region Facebook Friends & Highscores

    /// <summary>
    /// Copies name, id, gender and email from a Facebook profile response when present, then parses
    /// the same response for friends. A response that is not a JSON object leaves dict null and
    /// throws.
    /// </summary>
    public void PopulateDataFromFacebookJSON(string response)
    {
        var dict = Json.Deserialize(response) as Dictionary<string, object>;
        object dictValue;

        if (dict.TryGetValue(KeyUserName, out dictValue))
            this.PlayerName = (string)dictValue;

        if (dict.TryGetValue("id", out dictValue))
            this.FacebookID = (string)dictValue;

        if (dict.TryGetValue(KeyGender, out dictValue))
            this.Gender = (string)dictValue;

        if (dict.TryGetValue(KeyEmail, out dictValue))
            this.Email = (string)dictValue;

        PopulateFriendsDataFromFacebookJSON(response);
    }

    /// <summary>
    /// Friend instances by Facebook id; replaced wholesale on each parse of Facebook JSON.
    /// </summary>
    public Dictionary<string, PlayerData> FriendsPlayerDataByFbID = new Dictionary<string, PlayerData>();

    /// <summary>
    /// Friends who also exist on Parse, in the query's descending high-score order.
    /// </summary>
    public List<PlayerData> FriendsPlayerDataAggregate;

    /// <summary>
    /// World players by Facebook id, reused across RefreshWorldsHighscores calls so each id keeps
    /// one instance.
    /// </summary>
    private Dictionary<string, PlayerData> _worldPlayerDataByFbID = new Dictionary<string, PlayerData>();

    /// <summary>
    /// Builds the friend map in a local dictionary and swaps it in at the end; with no "friends"
    /// key the map becomes empty. A repeated friend id makes Add throw before the swap, leaving the
    /// old map in place.
    /// </summary>
    public void PopulateFriendsDataFromFacebookJSON(string response)
    {
        var friendsPlayerDataByFbId = new Dictionary<string, PlayerData>();

        var dict = Json.Deserialize(response) as Dictionary<string, object>;
        object dictValue;

        List<object> friendList = new List<object>();
        if (dict.TryGetValue("friends", out dictValue))
        {
            // Expects friends as an object holding a "data" list whose entries have "id" and
            // "name".
            friendList = (List<object>)((Dictionary<string, object>)dictValue)["data"];

            var friendListSb = new StringBuilder();
            for (int i = 0; i < friendList.Count; i++)
            {
                var friend = friendList[i] as Dictionary<string, object>;
                friendListSb.AppendLine(string.Format("- ID: {0}; Name: {1}", friend["id"], friend[KeyUserName]));
            }

            Debug.Log(string.Format("Friend List Count: {0}. Friends:\n{1}", friendList.Count, friendListSb));

            for (int i = 0; i < friendList.Count; i++)
            {
                var friend = friendList[i] as Dictionary<string, object>;

                PlayerData playerData = new PlayerData();
                playerData.FacebookID = (string)friend["id"];
                playerData.PlayerName = (string)friend[KeyUserName];

                friendsPlayerDataByFbId.Add(playerData.FacebookID, playerData);
            }
        }

        FriendsPlayerDataByFbID = friendsPlayerDataByFbId;

        Debug.Log(string.Format("Facebook Friend List Count: {0}", this.FriendsPlayerDataByFbID.Count));

        RefreshFriendsHighscores();

        Game.Instance.StartCoroutine(RefreshFriendsPicturesCoRoutine());
    }

    private void InitFriendsLists()
    {
        if (FriendsPlayerDataByFbID == null)
            FriendsPlayerDataByFbID = new Dictionary<string, PlayerData>();
    }

    /// <summary>
    /// Without Facebook login credentials the friend map is emptied, so the query that follows
    /// matches no friends.
    /// </summary>
    public void RefreshFriendsHighscores()
    {
        InitFriendsLists();

        if (!ParseController.Instance.GotLoginCredentials(ParseController.SocialPlatform.Facebook, null))
            FriendsPlayerDataByFbID.Clear();

        if (FriendsPlayerDataAggregate == null)
            FriendsPlayerDataAggregate = new List<PlayerData>();
        else
            FriendsPlayerDataAggregate.Clear();

        Debug.Log("[PlayerData] Refreshing Friends' Highscores");

        Game.Instance.StartCoroutine(RefreshFriendsHighscoresCoRoutine());
    }

    /// <summary>
    /// Queries Parse users whose facebook_id is one of the friend keys, sorted by high score and
    /// then name, both descending, and copies each score onto the matching friend instance.
    /// </summary>
    public IEnumerator RefreshFriendsHighscoresCoRoutine()
    {
        var facebookFriendsQuery =
            ParseUser.Query.WhereContainedIn(KeyFacebookID, FriendsPlayerDataByFbID.Keys);
        
        var results = new List<ParseUser>();

        var userQuery = ParseUser.Query.Or(facebookFriendsQuery).OrderByDescending(KeyHighScore).ThenByDescending(KeyUserName).FindAsync();

        while (!userQuery.IsCompleted)
            yield return new WaitForEndOfFrame();

        // A failed query leaves the list empty; the refresh is still signalled.
        if (userQuery.IsFaulted || userQuery.IsCanceled)
            Debug.LogError("[PlayerData] Friends' highscores query failed: " + userQuery.Exception);
        else
            results.AddRange(userQuery.Result);

        Debug.Log(string.Format("[PlayerData] Got {0} results", results.Count()));

        var resultsStringBuilder = new StringBuilder("[Friends] Existing Friend Users: ");
        foreach (ParseUser userParseObject in results)
        {
            resultsStringBuilder.AppendLine(string.Format("UserID: {0}; UserName: {1}; Score: {2}",
                userParseObject.ObjectId,
                userParseObject.Get<string>(KeyUserName),
                userParseObject.Get<long>(KeyHighScore)));

            // Users whose facebook_id is not in the friend map are skipped.
            PlayerData targetPlayerData = null;
            FriendsPlayerDataByFbID.TryGetValue(userParseObject.Get<string>(KeyFacebookID), out targetPlayerData);

            if (targetPlayerData == null)
                continue;

            targetPlayerData.HighScore = userParseObject.Get<long>(KeyHighScore);

            FriendsPlayerDataAggregate.Add(targetPlayerData);
        }

        Debug.Log(string.Format("Agreggate Friends List Count: {0}. Results:\n{1}", FriendsPlayerDataAggregate.Count, resultsStringBuilder));

        // Only a flag is set here; broadcasting the event is left to FacebookController.
        FacebookController.ShouldBroadcastFriendRefreshEvt = true;
    }

    /// <summary>
    /// Fetches users scoring above or below the current player, so anyone with exactly the same
    /// score, the current player included, is not returned. Results are handled in a ContinueWith
    /// continuation, and nothing here waits for them.
    /// </summary>
    public void RefreshWorldsHighscores()
    {
        Debug.Log("[PlayerData] Refreshing World Highscores");

        ParseUser.Query.WhereGreaterThan(KeyHighScore, Game.Instance.CurrentPlayerData.HighScore).Or().WhereLessThan(KeyHighScore, Game.Instance.CurrentPlayerData.HighScore).OrderByDescending(KeyHighScore).ThenByDescending(KeyUserName).FindAsync().ContinueWith(t =>
        {
            // A failed query updates nothing, as with the friends' query.
            if (t.IsFaulted || t.IsCanceled)
            {
                Debug.LogError("[PlayerData] World highscores query failed: " + t.Exception);
                return;
            }

            IEnumerable<ParseUser> results = t.Result;

            Debug.Log(string.Format("[PlayerData] Got {0} results", results.Count()));

            var resultsStringBuilder = new StringBuilder("Existing Users: ");
            foreach (ParseUser userParseObject in results)
            {
                resultsStringBuilder.AppendLine(string.Format("UserID: {0}; UserName: {1}; Score: {2}",
                    userParseObject.ObjectId,
                    userParseObject.Get<string>(KeyUserName),
                    userParseObject.Get<long>(KeyHighScore)));

                PlayerData targetPlayerData;
                _worldPlayerDataByFbID.TryGetValue(userParseObject.Get<string>(KeyFacebookID), out targetPlayerData);

                // A fresh instance is built for every row but kept only for ids not yet cached;
                // known ids just get their score updated.
                var playerData = new PlayerData();
                playerData.FacebookID = userParseObject.Get<string>(KeyFacebookID);
                playerData.PlayerName = userParseObject.Get<string>(KeyUserName);

                // A user not seen before is kept under its Facebook id.
                if (targetPlayerData == null)
                    targetPlayerData = _worldPlayerDataByFbID[playerData.FacebookID] = playerData;

                targetPlayerData.HighScore = userParseObject.Get<long>(KeyHighScore);
            }

            Debug.Log(resultsStringBuilder);
        });
    }
    #endregion

    #region Texture Cache

    /// <summary>
    /// Pictures are cached as PNG files named by Facebook id under Application.persistentDataPath.
    /// </summary>
    private string CacheImagesFolder { get { return String.Format("{0}/UserImagesCache", Application.persistentDataPath); } }

    private string FacebookTextureDataPath { get { return String.Format("{0}/{1}.png", CacheImagesFolder, FacebookID); } }

    public IEnumerator TryLoadPicturesFromCache()
    {
        yield return Game.Instance.StartCoroutine(TryLoadPictureFromCache(ParseController.SocialPlatform.Facebook));
    }

    /// <summary>
    /// Waits while internet reachability is still being verified, then loads the cached file if one
    /// exists; a missing file leaves the picture untouched. Platforms other than Facebook get no
    /// path, and File.Exists on an empty path is false.
    /// </summary>
    public IEnumerator TryLoadPictureFromCache(ParseController.SocialPlatform socialPlatform)
    {
        while (InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.PendingVerification)
            yield return null;

        var currentDataPath = string.Empty;
        switch (socialPlatform)
        {
            case ParseController.SocialPlatform.Facebook:
                currentDataPath = FacebookTextureDataPath;
                break;
        }

        Debug.Log(string.Format("Loading cache texture from {0}", currentDataPath));
        if (File.Exists(currentDataPath))
        {
            var cachedImageData = File.ReadAllBytes(currentDataPath);

            // The 2x2 size is a placeholder; LoadImage resizes the texture to the PNG's
            // dimensions.
            var cachedTexture = new Texture2D(2, 2, TextureFormat.RGB24, false);
            cachedTexture.LoadImage(cachedImageData);
            
            switch (socialPlatform)
            {
                case ParseController.SocialPlatform.Facebook:
                    _facebookPicture = cachedTexture;
                    break;
            }
        }
    }

    /// <summary>
    /// Creates the cache folder on first use and overwrites any earlier file for the same id.
    /// </summary>
    private void CacheTexture(Texture2D texture2D, ParseController.SocialPlatform socialPlatform)
    {
        var targetPath = string.Empty;

        switch (socialPlatform)
        {
            case ParseController.SocialPlatform.Facebook:
                targetPath = FacebookTextureDataPath;
                break;
        }

        var byteArray = texture2D.EncodeToPNG();

        Debug.Log(string.Format("Caching Texture to {0}", targetPath));

        if (!Directory.Exists(CacheImagesFolder))
            Directory.CreateDirectory(CacheImagesFolder);

        File.WriteAllBytes(targetPath, byteArray);
    }
    #endregion

    /// <summary>
    /// Loads friends one after another, but each step returns once its Graph request is sent, not
    /// when the picture arrives, so the downloads overlap.
    /// </summary>
    public IEnumerator RefreshFriendsPicturesCoRoutine()
    {
        foreach (var friendByFbId in FriendsPlayerDataByFbID)
        {
            yield return Game.Instance.StartCoroutine(friendByFbId.Value.LoadPictureCoRoutine(ParseController.SocialPlatform.Facebook));
        }
    }

    /// <summary>
    /// Shows any cached picture first, then fetches a fresh one from Facebook.
    /// </summary>
    public IEnumerator LoadPictureCoRoutine(ParseController.SocialPlatform targetPlatform)
    {
        yield return Game.Instance.StartCoroutine(TryLoadPictureFromCache(targetPlatform));

        if (targetPlatform == ParseController.SocialPlatform.Facebook)
            yield return Game.Instance.StartCoroutine(LoadFacebookPictureCoRoutine());

        yield break;
    }

    public delegate void LoadPictureCallback(Texture2D texture);

    private IEnumerator LoadFacebookPictureCoRoutine()
    {
        // A random wait of 0.5 to 1.5 seconds spreads out the requests when many friends start
        // loading together.
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 1.5f));

        var isPlayer = Game.Instance.CurrentPlayerData == this;

        if (isPlayer) Debug.Log("LoadFacebookPictureCoRoutine");

        // Asks the Graph API for the URL of the 128x128 picture; the image itself is downloaded in
        // a second step.
        var url = FacebookUtils.GetPictureURL(FacebookID, 128, 128);

        FB.API(url, HttpMethod.GET, delegate(IGraphResult result)
        {
            // On error the whole load starts again, cache read and random wait included.
            if (result.Error != null)
            {
                Debug.LogError(result.Error);
                Game.Instance.StartCoroutine(LoadPictureCoRoutine(ParseController.SocialPlatform.Facebook));
                return;
            }

            var picUrl = FacebookUtils.DeserializePictureURLString(result.RawResult);

            FacebookPictureUrl = picUrl;

            Debug.LogWarningFormat("[Name={0}] LOADING FACEBOOK PICTURE FROM ID: \"{1}\" at: \"{2}\"", PlayerName, FacebookID, FacebookPictureUrl);
            Game.Instance.StartCoroutine(LoadFacebookPictureCoRoutineInternal(picUrl, OnGetFacebookPicture));

        });
    }
    private IEnumerator LoadFacebookPictureCoRoutineInternal(string url, LoadPictureCallback callback)
    {
        WWW www = new WWW(url);

        yield return www;

        // A failed download hands on null, as texture gives a placeholder then.
        callback(string.IsNullOrEmpty(www.error) ? www.texture : null);
    }

    /// <summary>
    /// A null texture starts the load again. Otherwise the texture is cached to disk and stored,
    /// and for the current user it is also shown on the main menu when one is present.
    /// </summary>
    private void OnGetFacebookPicture(Texture2D texture)
    {
        if (texture == null)
        {
            Game.Instance.StartCoroutine(LoadPictureCoRoutine(ParseController.SocialPlatform.Facebook));
            return;
        }

        CacheTexture(texture, ParseController.SocialPlatform.Facebook);

        SetFacebookPicture(texture);

        if (IsCurrentUser)
        {
            Debug.Log("Loaded Facebook user picture!");

            var mainMenuGui = PanelController.Instance.GetComponentInChildren<MainMenuGUI>();

            if (mainMenuGui)
                mainMenuGui.SetUserPicture(texture);
        }
    }

}
