/*
 * Drives a fully booted game through the TestGame harness over a temporary data folder, then
 * checks player data, screen text, logs and errors. The folder holds the local prefs, a Facebook
 * accounts file, a picture per account id and a JSON Parse user store. User and Dated compose
 * single-quoted user records, and J turns them into real JSON before writing. Folder writes the
 * store with the two fixed friends first, and StoreUser reads or edits one stored user while a
 * game runs. Login, OpenLeaderboards and Rows click, wait and scrape the leaderboard from the
 * screen text, and every test ends by asserting that no errors were logged.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Assets.aaaGame.Scripts.GUI;
using Assets.BrateVex.Scripts.Billing;
using Assets.BrateVex.Scripts.Infra;
using Assets.BrateVex.Scripts.Social;
using Facebook.Unity;
using Newtonsoft.Json.Linq;
using Parse;
using UnityEngine.Purchasing;
using Xunit;

namespace Tests
{
    /// <summary>Saves, Facebook and Parse, the cloud save and its conflict, the friends leaderboard, analytics.</summary>
    public class SocialTests
    {
        /// <summary>
        /// Account JSON whose two friend ids match the two Friends store users, so logging in finds
        /// both friends in the store; J converts the single quotes before it is written.
        /// </summary>
        private const string Ana = "{'id':'1001','name':'Ana Souza','gender':'female','email':'ana@example.com'," +
                                   "'friends':[{'id':'1002','name':'Bruno Lima'},{'id':'1003','name':'Carla Dias'}]}";
        /// <summary>
        /// A LastSaveDate value given to stored users; the conflict test expects it shown verbatim
        /// in the conflict screen's online date label.
        /// </summary>
        private const string OldDate = "01/01/2020 0:00:00";
        /// <summary>
        /// The two store users behind the account's friends; with scores 42 and 7 and the new
        /// player at 0, the expected leaderboard order is first friend, second friend, player.
        /// </summary>
        private static readonly string[] Friends = { User("u2", "1002", 42, ",'name':'Bruno Lima'"), User("u3", "1003", 7, ",'name':'Carla Dias'") };
        /// <summary>
        /// Bytes written as every account id's picture; the login test expects the loaded texture
        /// to be 1 pixel wide.
        /// </summary>
        private static readonly byte[] Png = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        /// <summary>
        /// Read through Game.Instance on each access, so after a second boot in the same test it
        /// returns the new game's data.
        /// </summary>
        private static PlayerData Player { get { return Game.Instance.CurrentPlayerData; } }

        /// <summary>A Parse user linked to a Facebook id; extra adds JSON fields (",'coins':5").</summary>
        private static string User(string objectId, string fbId, long highscore, string extra = "")
        {
            // The Facebook id is written both under authData and as facebook_id, and StoreUser
            // looks users up by facebook_id. extra is pasted raw after the score, so it must start
            // with a comma; User("u2", "1002", 42) yields
            // {'objectId':'u2',...,'facebook_id':'1002','highscore':42}.
            return "{'objectId':'" + objectId + "','authData':{'facebook':{'id':'" + fbId + "'}},'facebook_id':'" + fbId +
                   "','highscore':" + highscore + extra + "}";
        }

        private static string Dated(string date)
        {
            // Starts with a comma so it can be passed as User's extra on its own or appended to
            // another fragment, as the conflict test does after its coins field.
            return ",'LastSaveDate':'" + date + "'";
        }

        /// <summary>A data folder: the accounts file and a picture per id (if given), the Parse store with the friends and users.</summary>
        private static string Folder(string account, params string[] users)
        {
            // A fresh folder per call, so no test sees another test's prefs, session or store.
            var dir = Path.Combine(Path.GetTempPath(), "social-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // A null account leaves out the accounts file, which is how the cancelled-login test
            // makes the login fail.
            if (account != null) WriteAccount(dir, account);
            // The two Friends always come first in the store and extra users follow; a second user
            // with a friend's Facebook id would make StoreUser's Single throw.
            File.WriteAllText(Path.Combine(dir, "parse.json"), J("{'users':[" + string.Join(",", Friends.Concat(users)) + "]}"));
            return dir;
        }

        private static void WriteAccount(string dir, string account)
        {
            // Overwrites any earlier accounts file, which lets a test switch to another account in
            // the middle of a run.
            File.WriteAllText(Path.Combine(dir, "facebook.json"), J(account));
            Directory.CreateDirectory(Path.Combine(dir, "pictures"));
            // Descendants reaches the top-level id and every friend's id, so the account above
            // gets three pictures: 1001, 1002 and 1003.
            foreach (var id in JObject.Parse(J(account)).Descendants().OfType<JProperty>().Where(p => p.Name == "id"))
                File.WriteAllBytes(Path.Combine(dir, "pictures", id.Value + ".png"), Png);
        }

        private static string J(string text)
        {
            // Replaces every single quote, so no name or value passed through here can contain an
            // apostrophe.
            return text.Replace('\'', '"');
        }

        private static JObject StoreUser(string dir, string fbId, Action<JObject> edit = null)
        {
            // The store is re-read on each call, so it reflects whatever the running game has
            // written since boot.
            var path = Path.Combine(dir, "parse.json");
            var store = JObject.Parse(File.ReadAllText(path));
            // Single throws when no user, or more than one user, carries this Facebook id.
            var user = store["users"].OfType<JObject>().Single(u => (string)u["facebook_id"] == fbId);
            if (edit != null)
            {
                // The edit changes the parsed user in place; the whole store is then written back,
                // so the game's next read sees the change.
                edit(user);
                File.WriteAllText(path, store.ToString());
            }
            // Without an edit this is a snapshot for assertions; changing it does not touch the
            // file.
            return user;
        }

        private static void Login(TestGame game)
        {
            // The same button logs in when logged out and logs out when logged in, so calling this
            // twice is a logout, not a second login.
            game.Click("facebookLogin");
            // The wait gives the asynchronous Facebook and Parse steps time to finish before the
            // test asserts.
            game.Run("wait 3");
        }

        private static void OpenLeaderboards(TestGame game)
        {
            game.Click("leaderboards");
            game.Run("wait 1");
        }

        private static void Logged(TestGame game, params string[] parts)
        {
            // The message names the missing fragment so a failure shows which log line was absent.
            foreach (var part in parts) Assert.True(game.Logged(part), "not logged: " + part);
        }

        /// <summary>The leaderboard's rows on screen, e.g. "#1 Bruno 42".</summary>
        private static string[] Rows(TestGame game)
        {
            // The name group is \S*, so only the label's first word is kept: a row for a two-word
            // name reads "#1 Bruno 42".
            return Regex.Matches(game.Screen, @"PlayerPositionLabel: (#\d+)\s+label PlayerNameLabel: (\S*)\s+label PlayerScoreLabel: (\d+)")
                .Select(m => m.Groups[1] + " " + m.Groups[2] + " " + m.Groups[3]).ToArray();
        }

        // ---- the jobs ----

        [Fact]
        public void LocalSaveSurvivesARestartWithoutAskingParse()
        {
            // No accounts file, so the whole session is local-only and no Parse user exists.
            var dir = Folder(null);
            using (var game = new TestGame(dataPath: dir).Boot())
            {
                // Set straight on the player data; the second boot over the same folder must find
                // them in its prefs.
                Player.Coins = 30;
                Player.HighScore = 12;
                Game.Instance.ProductsConfiguration.PowerupObjects[1].CurrentPowerupRank = 2;
                game.Click("showTutorial");
                game.Click("CloseButton");
                game.Run("wait 1");
                Assert.Empty(game.Errors);
            }
            // A second boot over the same folder stands in for restarting the game.
            using (var game = new TestGame(dataPath: dir).Boot())
            {
                Assert.Equal(30, Player.Coins);
                Assert.Equal(12, Player.HighScore);
                Assert.True(Player.TutorialComplete);
                Assert.Equal(2, Game.Instance.ProductsConfiguration.PowerupObjects[1].CurrentPowerupRank);
                // With no Parse user the load must come from local prefs only.
                Assert.False(game.Logged("Loading player data from Parse!"));
                Assert.Empty(game.Errors);
            }
        }

        /// <summary>
        /// The saved player entry is overwritten with a non-parsable string; the next boot must
        /// fall back to default data without logging an error.
        /// </summary>
        [Fact]
        public void ACorruptedSaveGivesANewPlayer()
        {
            var dir = Folder(null);
            using (var game = new TestGame(dataPath: dir).Boot())
            {
                Player.Coins = 30;
                // Turning music off gives a non-default value, so music being on after reboot
                // proves the whole save was dropped, not partly kept.
                game.Click("MusicDisabledToggle");
            }
            var prefs = Path.Combine(dir, "playerprefs.json");
            var saved = JObject.Parse(File.ReadAllText(prefs));
            // Only the player entry under PlayerBaseKey is replaced; the rest of the prefs file
            // stays valid JSON.
            saved[PlayerData.PlayerBaseKey] = "not a save";
            File.WriteAllText(prefs, saved.ToString());
            using (var game = new TestGame(dataPath: dir).Boot())
            {
                Assert.Equal(0, Player.Coins);
                Assert.True(Player.MusicEnabled);
                Assert.Empty(game.Errors);
            }
        }

        /// <summary>
        /// A login with the accounts file present must fill the profile from the account, the
        /// ParseID from the linked Parse user and the friends' scores from the store.
        /// </summary>
        [Fact]
        public void LoginWithTheAccountsFileBringsTheParseUserProfileFriendsAndPicture()
        {
            using (var game = new TestGame(dataPath: Folder(Ana)).Boot())
            {
                Login(game);
                Assert.True(ParseFacebookUtils.IsLinked(ParseUser.CurrentUser));
                Assert.Equal(ParseUser.CurrentUser.ObjectId, Player.ParseID);
                Assert.Equal("Ana Souza", Player.PlayerName);
                Assert.Equal("female", Player.Gender);
                Assert.Equal("ana@example.com", Player.Email);
                Assert.Equal("1001", Player.FacebookID);
                // The friends' scores come from their store records (42 and 7), matched by their
                // Facebook ids.
                Assert.Equal(new[] { "Bruno Lima 42", "Carla Dias 7" }, Player.FriendsPlayerDataAggregate.Select(f => f.PlayerName + " " + f.HighScore));
                var menu = PanelController.Instance.GetComponentInChildren<MainMenuGUI>();
                Assert.True(menu.UserPictureTexture.enabled);
                Assert.Equal(1, menu.UserPictureTexture.mainTexture.width);
                Assert.Contains("label FacebookLoginLabel: Disconnect", game.Screen);

                OpenLeaderboards(game);
                // The player has no score yet, so ranks last at 0; Rows keeps only each name's
                // first word.
                Assert.Equal(new[] { "#1 Bruno 42", "#2 Carla 7", "#3 Ana 0" }, Rows(game));
                var screen = game.Screen;
                foreach (var button in new[] { "inviteFriends", "LeaderboardsScopeButton", "ShareButton" })
                    Assert.Contains("button " + button, screen);
                // Once logged in, the leaderboard hides its login button and shows the social
                // buttons.
                Assert.DoesNotContain("button facebookLogin", screen);
                var board = PanelController.Instance.GetComponentInChildren<GameFinishedGUI>().LeaderboardGuiItem;
                // Only active entries are checked; unused slots are skipped.
                Assert.All(board.SortedLeaderboardEntries.Where(e => e.gameObject.activeSelf), e => Assert.NotNull(e.PlayerImageTexture.mainTexture));
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void WithoutTheAccountsFileTheLoginIsCancelledAndTheLeaderboardOffersOnlyTheLogin()
        {
            // No accounts file, so the login attempt below is reported as cancelled.
            using (var game = new TestGame(dataPath: Folder(null)).Boot())
            {
                OpenLeaderboards(game);
                // The leaderboard is opened first, so its logged-out layout is checked after a
                // failed login attempt.
                Login(game);
                Logged(game, "Login failed. Cancelled: True");
                Assert.Null(ParseUser.CurrentUser);
                // The loading indicator must be cleared after a cancelled login; otherwise the UI
                // would stay blocked.
                Assert.False(PanelController.Instance.LoadingController._isLoading);
                var screen = game.Screen;
                Assert.Contains("button facebookLogin", screen);
                Assert.DoesNotContain("inviteFriends", screen);
                Assert.DoesNotContain("LeaderboardsScopeButton", screen);
                Assert.Empty(Rows(game));
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void TheMenuButtonLogsOutOfParseAndFacebook()
        {
            var dir = Folder(Ana);
            using (var game = new TestGame(dataPath: dir).Boot())
            {
                // Logs in without waiting, then logs out at once while the login's picture loading
                // is still in progress.
                game.Click("facebookLogin");
                var parseId = Player.ParseID;
                game.Click("facebookLogin"); // before the pictures arrive
                game.Run("wait 4");
                Assert.Null(ParseUser.CurrentUser);
                Assert.False(FB.IsLoggedIn);
                // Logging out must also delete the saved Facebook session, so the next boot does
                // not log in again.
                Assert.False(File.Exists(Path.Combine(dir, "facebook_session.json")));
                Assert.Contains("label FacebookLoginLabel: Login", game.Screen);
                // The ParseID stays in the saved prefs after logout; the load tests below depend
                // on this kept id.
                Assert.Equal(parseId, PlayerData.LoadDataFromPlayerPrefs().ParseID);
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void InviteSendsTheRequestToTheFriends()
        {
            using (var game = new TestGame(dataPath: Folder(Ana)).Boot())
            {
                Login(game);
                OpenLeaderboards(game);
                game.Click("inviteFriends");
                // The request's recipients are the two friend ids from the accounts file.
                Logged(game, "[Facebook] AppRequest \"Come and play with me!\"", "Invite friends. Cancelled: False; Error: ; Result: {\"request\":", "\"to\":[\"1002\",\"1003\"]");
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void RefreshedFriendsScoresReachTheOpenLeaderboard()
        {
            var dir = Folder(Ana);
            using (var game = new TestGame(dataPath: dir).Boot())
            {
                Login(game);
                OpenLeaderboards(game);
                // The store is edited while the game runs; the refresh reads it again, so the
                // second friend moves from 7 to 50 and rises to the top.
                StoreUser(dir, "1003", u => u["highscore"] = 50);
                Player.RefreshFriendsHighscores();
                game.Run("frames 3");
                // The broadcast flag must be cleared within a few frames, once the open
                // leaderboard has taken the refreshed scores.
                Assert.False(FacebookController.ShouldBroadcastFriendRefreshEvt);
                Assert.Equal(new[] { "#1 Carla 50", "#2 Bruno 42", "#3 Ana 0" }, Rows(game));
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void ALiveSessionLogsInAtBoot()
        {
            // The session file has a far-future expiration, so the boot alone logs in, with no
            // click, and loads the stored user u1 with score 25.
            var dir = Folder(Ana, User("u1", "1001", 25, Dated(OldDate)));
            File.WriteAllText(Path.Combine(dir, "facebook_session.json"), J("{'user_id':'1001','access_token':'t','expiration':'2099-01-01T00:00:00Z'}"));
            using (var game = new TestGame(dataPath: dir).Boot())
            {
                game.Run("wait 2");
                Assert.True(ParseController.Instance.IsLoggedIn(ParseController.SocialPlatform.Facebook));
                Assert.Equal("u1", Player.ParseID);
                Assert.Equal(25, Player.HighScore);
                // The two friends come from the accounts file read during this automatic login.
                Assert.Equal(2, Player.FriendsPlayerDataAggregate.Count);
                Assert.Contains("label FacebookLoginLabel: Disconnect", game.Screen);
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void SavingWhileLoggedInWritesTheParseStoreAndMarksTheSync()
        {
            var dir = Folder(Ana);
            using (var game = new TestGame(dataPath: dir).Boot())
            {
                Login(game);
                // Changed while logged in; the toggle click and two frames give the save time to
                // reach the Parse store.
                Player.HighScore = 64;
                game.Click("MusicDisabledToggle");
                game.Run("frames 2");
                var online = StoreUser(dir, "1001");
                Assert.Equal(64, (long)online["highscore"]);
                Assert.False((bool)online["music_enabled"]);
                Assert.Equal("Ana Souza", (string)online["name"]);
                // The same stamp sits on the online record, in LastInternetSaveDate and in the
                // saved prefs; the load rules compare these to decide whether local data changed
                // since the upload.
                Assert.Equal(Player.LastSaveDate, (string)online["LastSaveDate"]);
                Assert.Equal(Player.LastSaveDate, Player.LastInternetSaveDate);
                Assert.Equal(Player.LastSaveDate, PlayerData.LoadDataFromPlayerPrefs().LastInternetSaveDate);
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void APushReachesTheAndroidHelperAndTheLog()
        {
            using (var game = new TestGame().Boot())
            {
                // A raw push payload is fed in as JSON; both its alert and badge keys must reach
                // the logs.
                game.Run("push {\"alert\":\"Hello\",\"badge\":1}");
                Assert.Contains(game.Logs, l => l.Contains("handleParsePushNotificationReceived") && l.Contains("{\"alert\":\"Hello\",\"badge\":1}"));
                // Each payload key is logged in the form "key; Value:value".
                Assert.Contains(game.Logs, l => l.StartsWith("Received Push with the following Payload:") && l.Contains("alert; Value:Hello") && l.Contains("badge; Value:1"));
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void QuittingLogsTheParseUserOut()
        {
            using (var game = new TestGame(dataPath: Folder(Ana)).Boot())
            {
                Login(game);
                Assert.NotNull(ParseUser.CurrentUser);
                // Quitting alone must log the Parse user out and log the result.
                game.Run("quit");
                Assert.Null(ParseUser.CurrentUser);
                Logged(game, "Parse User logged out: True");
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void AnalyticsEventsReachTheServicesWithTheirParametersOnceAndACompletedPurchasePaysThePackagesCoins()
        {
            using (var game = new TestGame().Boot())
            {
                // Entries put in this cache are sent with the next event and then cleared, which
                // the Empty checks below confirm.
                var cache = AnalyticsController.Instance.CacheAnalyticsParametersDict;
                // The boot's own change to the main menu state is already logged.
                Logged(game, "[GameAnalytics] DesignEvent ChangedState:MainMenuState");
                cache["Source"] = "Menu";
                OpenLeaderboards(game);
                // GameState is added by the event itself and Source comes from the cache; Unity
                // Analytics and Parse get the same pair.
                Logged(game, "[UnityAnalytics] CustomEvent ChangedState {Source=Menu, GameState=LeaderboardsState}",
                    "[Parse] Analytics: ChangedState {Source=Menu, GameState=LeaderboardsState}");
                Assert.Empty(cache);

                game.Click("BuyCoinsButton");
                game.Run("wait 1");
                game.Click("coins_small");
                // Each service gets the package id in its own format: colons for GameAnalytics,
                // dots in the Parse event name.
                Logged(game, "[GameAnalytics] DesignEvent Purchase:Init:CoinPackage:PackageID:coins_small",
                    "[Parse] Analytics: Purchase.Init.CoinPackage {PackageID=coins_small}", "[UnityAnalytics] CustomEvent Purchase:Init:CoinPackage {PackageID=coins_small}");

                cache["Source"] = "Store";
                // The purchase is passed straight to the billing controller with a product built
                // here: the small coin package at 0.99 USD.
                var result = BillingController.Instance.ProcessPurchase(new PurchaseEventArgs(new Product(
                    new ProductDefinition("coins_small", ProductType.Consumable), new ProductMetadata("$0.99", "", "", "USD", 0.99m))));
                Assert.Equal(PurchaseProcessingResult.Complete, result);
                // GameAnalytics gets the amount in cents (0.99 becomes 99); Unity Analytics gets
                // 0.99 and Parse ".99".
                Logged(game, "[GameAnalytics] BusinessEvent USD 99 itemType=CoinPackage itemId=coins_small", "[UnityAnalytics] Transaction coins_small 0.99 USD",
                    "[Parse] Analytics: Purchase.Complete.CoinPackage {currency=USD, amount=.99, itemCategory=CoinPackage, itemID=coins_small}");
                Assert.Empty(cache);
                game.Run("wait 1");
                // The player starts with no coins, so 100 is the package's whole payout, and the
                // saved prefs must already hold it.
                Assert.Equal(100, Player.Coins);
                Assert.Equal(100, PlayerData.LoadDataFromPlayerPrefs().Coins);
                Assert.Contains("label ContentLabel: You got 100 coins!", game.Screen);
                Assert.Contains("label CoinsLabel: 100", game.Screen);
                Assert.False(PanelController.Instance.LoadingController._isLoading);
                Assert.Empty(game.Errors);
            }
        }

        // ---- PlayerData.LoadData, rule by rule ----

        [Fact]
        public void LoadWithoutAParseUserHandsBackTheLocalCopyAtOnce()
        {
            // The stored user u1 has score 10; this copy is the local one saved during login.
            var dir = Folder(Ana, User("u1", "1001", 10));
            using (var game = new TestGame(dataPath: dir).Boot())
            {
                Login(game);
                // The second click logs out of Parse, but the player data keeps its ParseID.
                game.Click("facebookLogin");
                // The store now says 500, so a load that read the store would not return 10.
                StoreUser(dir, "1001", u => u["highscore"] = 500);
                Assert.True(Player.IsParseLoggedIn); // the kept ParseID counts for PlayerData, not for the load
                var load = PlayerData.LoadData();
                // The load is finished at once, with no wait: without a current Parse user it
                // returns the local copy.
                Assert.True(load.IsFinished);
                Assert.Equal(10, load.Value.HighScore);
                Assert.Equal("u1", load.Value.ParseID);
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void LoadAfterAnAccountSwitchTakesTheOnlineCopy()
        {
            // Two stored users: uA for the first account and uB, with score 77 and an older save
            // date, for the second.
            var dir = Folder(Ana, User("uA", "1001", 10), User("uB", "2001", 77, Dated(OldDate)));
            using (var game = new TestGame(dataPath: dir).Boot())
            {
                // A local change before the first login, so the local and online copies differ.
                game.Click("MusicDisabledToggle");
                Login(game);
                game.Click("facebookLogin");
                // The accounts file now describes another account, so the next login links to uB
                // while the saved ParseID is still uA.
                WriteAccount(dir, "{'id':'2001','name':'Bea Reis','friends':[]}");
                Login(game);
                Logged(game, "Choosing Online data: different parse account than current player data! Local Stored ID: uA; Online ID: uB");
                Assert.Equal(77, Player.HighScore);
                Assert.Equal("uB", Player.ParseID);
                Assert.Equal("Bea Reis", Player.PlayerName);
                // The new account has no email, and the first account's email is not carried over
                // into the online copy.
                Assert.Null(Player.Email);
                Assert.False(PanelController.Instance.LoadingController._isLoading);
                Assert.DoesNotContain("PlayerDataConflict", game.Screen);
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void LoadWithNoLocalChangeSinceTheUploadTakesTheOnlineCopy()
        {
            // The stored user has an old save date and score 10.
            var dir = Folder(Ana, User("u1", "1001", 10, Dated(OldDate)));
            using (var game = new TestGame(dataPath: dir).Boot())
            {
                // Login, then a local change that is saved to the store, so the last upload
                // matches the local save.
                Login(game);
                game.Click("MusicDisabledToggle");
                game.Run("frames 2");
                // The online copy then changes behind the game with a higher score and a later
                // save date.
                StoreUser(dir, "1001", u =>
                {
                    u["highscore"] = 200;
                    u["LastSaveDate"] = "01/01/2030 0:00:00";
                });
                // Logout and a fresh login trigger a load that compares the two copies.
                game.Click("facebookLogin");
                Login(game);
                Logged(game, "using Last Online Save Data: 01/01/2030 0:00:00");
                // No local change since the last upload, so the online copy wins without a
                // conflict screen.
                Assert.Equal(200, Player.HighScore);
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void LoadWithTheOnlineCopyUnchangedSinceTheLastUploadKeepsTheLocalCopy()
        {
            // This stored user has no save date, so the online copy has not changed since any
            // upload; the local change made before login is kept.
            using (var game = new TestGame(dataPath: Folder(Ana, User("u1", "1001", 10))).Boot())
            {
                game.Click("MusicDisabledToggle");
                Login(game);
                Logged(game, "Choosing Local Save File since Online Data is an old version");
                Assert.Equal(0, Player.HighScore);
                Assert.False(Player.MusicEnabled);
                Assert.DoesNotContain("PlayerDataConflict", game.Screen);
                Assert.Empty(game.Errors);
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ARealConflictLetsThePlayerChooseTheCopy(bool pickLocal)
        {
            // Both sides changed: a local change before login, and an online copy with score 99, 5
            // coins and a save date. The conflict screen must let the player choose.
            using (var game = new TestGame(dataPath: Folder(Ana, User("u1", "1001", 99, ",'coins':5" + Dated(OldDate)))).Boot())
            {
                game.Click("MusicDisabledToggle");
                Login(game);
                var screen = game.Screen;
                // Both copies' figures are shown, and the online copy is selected by default.
                foreach (var line in new[] { "label LocalScore: 0", "label OnlineScore: 99", "label OnlineCoins: 5", "label OnlineSaveDate: " + OldDate, "toggle OnlineToggle [on]" })
                    Assert.Contains(line, screen);
                // The load stays pending until the player chooses, while the loading collider is
                // off so the screen takes clicks.
                Assert.False(Game.Instance.ConflictFuturePlayerData.IsFinished);
                Assert.False(PanelController.Instance.LoadingController.ColliderGO.activeInHierarchy);
                if (pickLocal)
                {
                    // Picking local must switch the online toggle off.
                    game.Click("LocalToggle");
                    Assert.Contains("toggle LocalToggle [on]", game.Screen);
                    Assert.Contains("toggle OnlineToggle [off]", game.Screen);
                }
                // Closing the conflict screen confirms the selected copy.
                game.Click("CloseButton");
                game.Run("wait 1");
                var chosen = pickLocal ? Game.Instance.ConflictLocalPlayerData : Game.Instance.ConflictOnlinePlayerData;
                // The load's result is the chosen object itself, not a copy of it.
                Assert.Same(chosen, Game.Instance.ConflictFuturePlayerData.Value);
                Assert.Equal(pickLocal ? 0 : 99, Player.HighScore);
                Assert.Equal(pickLocal ? 0 : 5, Player.Coins);
                Assert.DoesNotContain("PlayerDataConflict", game.Screen);
                Assert.Empty(game.Errors);
            }
        }

        // ---- the leaderboard window in a longer friends list (4 rows, 9 friends scoring 90..10) ----

        [Theory]
        [InlineData(100, "#1 Ana 100|#2 Friend1 90|#3 Friend2 80|#4 Friend3 70")]
        [InlineData(55, "#3 Friend3 70|#4 Friend4 60|#5 Ana 55|#6 Friend5 50")]
        [InlineData(5, "#7 Friend7 30|#8 Friend8 20|#9 Friend9 10|#10 Ana 5")]
        public void TheLeaderboardShowsTheWindowAroundThePlayer(long score, string rows)
        {
            // Nine friends with ids 2001 to 2009, scoring 100 - 10 * i, that is 90 down to 10;
            // they are the only friends in this account, so the two fixed store users are not
            // ranked.
            var ids = Enumerable.Range(1, 9);
            var account = "{'id':'1001','name':'Ana Souza','friends':[" + string.Join(",", ids.Select(i => "{'id':'" + (2000 + i) + "','name':'Friend" + i + " X'}")) + "]}";
            // The player's store record carries the tested score, and the four-row window must
            // contain the player's row.
            var users = ids.Select(i => User("f" + i, (2000 + i).ToString(), 100 - 10 * i, ",'name':'Friend" + i + " X'")).Append(User("u1", "1001", score));
            using (var game = new TestGame(dataPath: Folder(account, users.ToArray())).Boot())
            {
                Login(game);
                OpenLeaderboards(game);
                // At 100 the player ranks first and the window is ranks 1 to 4; at 55 the player
                // ranks fifth behind 90, 80, 70 and 60 and the window is 3 to 6; at 5 the player
                // is last (tenth) and the window is 7 to 10.
                Assert.Equal(rows.Split('|'), Rows(game));
                Assert.Empty(game.Errors);
            }
        }
    }
}
