/*
 * Each test boots a TestGame and drives it by clicks and script commands such as waits, key
 * presses and "net off". It then checks the state machine's state and active modal, the Screen
 * text, the player data in memory and as re-read from PlayerPrefs, and the Errors list. Restart
 * tests boot a second game on the first one's DataPath. The helpers look the singletons up on each
 * access, so they follow whichever game is booted at the time.
 */
using System.Linq;
using Assets.aaaGame.Scripts.GUI;
using Assets.aaaGame.Scripts.States;
using Assets.aaaGame.States;
using Assets.BrateVex.Scripts.Billing;
using Assets.BrateVex.Scripts.GUI;
using Assets.BrateVex.Scripts.Infra;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The menus, the header, the relic and coin stores and the ads, driven by clicks.</summary>
    public class MenuTests
    {
        /// <summary>
        /// Saved re-reads PlayerPrefs on each access, so comparing it with Player shows whether a
        /// change was written out and not only made in memory.
        /// </summary>
        private static GameState State { get { return GameStateMachine.Instance.CurrentState; } }
        private static PlayerData Player { get { return Game.Instance.CurrentPlayerData; } }
        private static PlayerData Saved { get { return PlayerData.LoadDataFromPlayerPrefs(); } }
        private static MainMenuGUI MainMenu { get { return PanelController.Instance.GetComponentInChildren<MainMenuGUI>(); } }

        private static PowerupObject Powerup(string kind)
        {
            // Matches the kind by its ToString name; Single fails the test when no powerup, or
            // more than one, has that kind.
            return Game.Instance.ProductsConfiguration.PowerupObjects.Single(p => p.CurrentPowerupKind.ToString() == kind);
        }

        /// <summary>From the menu to a round, the tutorial closed, then the result screen.</summary>
        private static void ToResult(TestGame game)
        {
            game.Click("startGame");
            game.Run("wait 1");
            // CloseButton is clicked only while TutorialComplete is false; closing the tutorial
            // sets it (MenuOpensTheStoresAndTheTutorialWhoseCloseIsSaved), so a second ToResult in
            // the same test skips the click.
            if (!Player.TutorialComplete) game.Click("CloseButton");
            game.Run("wait 1");
            // No death is played: the state is switched straight to GameResultState, and the next
            // wait lets the result screen come up before its type is checked.
            GameStateMachine.Instance.ChangeState(typeof(GameResultState));
            game.Run("wait 1");
            Assert.IsType<GameResultState>(State);
        }

        private static void Shows(TestGame game, params string[] parts)
        {
            // One snapshot serves all parts, so every part must be on screen at the same moment;
            // each is a substring match.
            var screen = game.Screen;
            foreach (var part in parts) Assert.Contains(part, screen);
        }

        private static void BuyRelic(TestGame game, string tile)
        {
            // Opens the tile's confirmation, then confirms; nothing is asserted here, so callers
            // check the coins, ranks and labels afterwards.
            game.Click(tile);
            game.Run("wait 1");
            game.Click("confirmPurchase");
            game.Run("wait 1");
        }

        [Fact]
        public void MainMenuShowsTheSavedHighScoreAndTheHintThenPlays()
        {
            string dir;
            using (var first = new TestGame().Boot())
            {
                dir = first.DataPath;
                Player.HighScore = 42;
                Player.Coins = 30;
                Player.SaveData();
            }
            using (var game = new TestGame(dataPath: dir).Boot())
            {
                Shows(game, "label HighscoreLabel: HIGH SCORE: 42", "label FacebookLoginLabel: Login");
                // Checked with 30 coins after the restart;
                // RanksAreBoughtUpToTheTopAndAMaxedPowerupIsNoHint finds this tween off with no
                // coins, and again once Frenzy is maxed.
                Assert.True(MainMenu.PowerupsTweenColor.enabled);
                game.Click("startGame");
                game.Run("wait 1");
                Assert.IsType<InGameState>(State);
                Shows(game, "label ScoreLabel: SCORE: 0", "label CoinsLabel: 30");
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void LeaderboardsShowTheirTitleThenGoBackOrPlay()
        {
            using (var game = new TestGame().Boot())
            {
                game.Run("click leaderboards", "wait 1");
                Assert.IsType<LeaderboardsState>(State);
                Shows(game, "label TitleLabel: LEADERBOARDS", "label PlayButtonLabel: PLAY");
                game.Run("click backToMainMenu", "wait 1");
                Assert.IsType<MainMenuState>(State);
                game.Run("click leaderboards", "wait 1", "click startGame", "wait 1");
                Assert.IsType<InGameState>(State);
                Shows(game, "label CoinsLabel: 0");
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void MenuOpensTheStoresAndTheTutorialWhoseCloseIsSaved()
        {
            using (var game = new TestGame().Boot())
            {
                game.Run("click relicStore", "wait 1");
                Assert.IsType<RelicStoreModalGUI>(State.ActiveModalGui);
                game.Run("click CloseButton", "wait 1", "click getCoins", "wait 1");
                Assert.IsType<CoinStoreModalGUI>(State.ActiveModalGui);
                // From the relic store's own button, the coin store takes the store's place on the
                // modal stack.
                game.Run("click CloseButton", "wait 1", "click relicStore", "wait 1", "click getCoins", "wait 1");
                // Single fails if the relic store stayed on the stack beneath the coin store, and
                // Same ties the one entry to the active modal.
                Assert.Same(State.ActiveModalGui, ModalGUIController.ModalGuiControllersStack.Single());
                game.Run("click CloseButton", "wait 1", "click showTutorial", "wait 1");
                Shows(game, "[Tutorial]");
                // Opening the tutorial leaves TutorialComplete false; only its CloseButton sets
                // the flag, both in memory and in the saved data.
                Assert.False(Player.TutorialComplete);
                game.Run("click CloseButton", "wait 1");
                Assert.DoesNotContain("[Tutorial]", game.Screen);
                Assert.True(Player.TutorialComplete);
                Assert.True(Saved.TutorialComplete);
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void HeaderTogglesMuteAndTheChoiceSurvivesARestart()
        {
            string dir;
            using (var game = new TestGame().Boot())
            {
                dir = game.DataPath;
                // The toggles mean disabled: clicking each one turns its category's volume to 0
                // and clears the matching enabled flag, with no wait needed in between.
                game.Run("click MusicDisabledToggle", "click SfxDisabledToggle");
                Assert.Equal(0f, AudioController.GetCategoryVolume("Music"));
                Assert.Equal(0f, AudioController.GetCategoryVolume("SFX"));
                Assert.False(Player.MusicEnabled);
                Assert.False(Player.SFXEnabled);
                Assert.Empty(game.Errors);
            }
            using (var game = new TestGame(dataPath: dir).Boot())
            {
                // After the restart both disabled toggles show on and the music volume is still 0,
                // so the choices and their effect come back from the saved data.
                Shows(game, "toggle MusicDisabledToggle [on]", "toggle SfxDisabledToggle [on]");
                Assert.Equal(0f, AudioController.GetCategoryVolume("Music"));
                game.Run("click MusicDisabledToggle");
                Assert.Equal(1f, AudioController.GetCategoryVolume("Music"));
                // Unmuting music saves MusicEnabled while SFX stays muted in the save, so each
                // toggle is stored on its own.
                Assert.True(Saved.MusicEnabled);
                Assert.False(Saved.SFXEnabled);
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void HeaderBuyCoinsOpensTheCoinStoreOrTheOfflineDialog()
        {
            using (var game = new TestGame().Boot())
            {
                var header = PanelController.Instance.GetComponentInChildren<HeaderGUI>();
                game.Run("click BuyCoinsButton", "wait 1");
                Assert.IsType<CoinStoreModalGUI>(State.ActiveModalGui);
                // While the coin store is open, the header hides the buy label and disables its
                // button's collider; closing the store brings both back.
                Assert.DoesNotContain("label BuyCoinsLabel", game.Screen);
                Assert.False(header.BuyCoinsButtonCollider.enabled);
                game.Run("click CloseButton", "wait 1");
                Shows(game, "label BuyCoinsLabel: +");
                Assert.True(header.BuyCoinsButtonCollider.enabled);

                // With the network off, the same button opens no modal, only the offline dialog.
                game.Run("net off", "click BuyCoinsButton", "wait 1");
                Assert.True(State.ActiveModalGui == null);
                Shows(game, "label ContentLabel: No internet connection.");
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void EscapeClosesAModalThenAsksToQuitAndLeavesOtherScreensForTheMenu()
        {
            using (var game = new TestGame().Boot())
            {
                // Escape on the leaderboards, and below on the result screen, goes back to the
                // main menu instead of asking to quit.
                game.Run("click leaderboards", "wait 1", "key Escape", "wait 1");
                Assert.IsType<MainMenuState>(State);
                ToResult(game);
                game.Run("key Escape", "wait 1");
                Assert.IsType<MainMenuState>(State);

                // Escape first closes the open coin store without asking to quit; only Escape on
                // the bare menu brings up the quit dialog.
                game.Run("click getCoins", "wait 1", "key Escape", "wait 1");
                Assert.DoesNotContain("[CoinStore]", game.Screen);
                Assert.DoesNotContain("Quit the game?", game.Screen);
                game.Run("key Escape", "wait 1");
                Shows(game, "label ContentLabel: Quit the game?");
                // 1_Option closes the dialog without quitting, and the next Escape opens it again;
                // the 0_Option click answers that second dialog and is the one that sets
                // QuitRequested.
                game.Run("click 1_Option", "wait 1", "key Escape", "wait 1");
                Assert.False(EngineHost.QuitRequested);
                game.Run("click 0_Option", "wait 1");
                Assert.True(EngineHost.QuitRequested);
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void RelicStoreShowsATilePerPowerupAndAnUpgradeIsPaidRankedSavedAndRefreshed()
        {
            using (var game = new TestGame().Boot())
            {
                // Coins are set only in memory; the purchase below saves the new total, checked
                // through Saved.Coins.
                Player.Coins = 80;
                game.Run("click relicStore", "wait 1");
                // Each tile name ends with the rank its purchase gives. Frenzy, shown owned at Lvl
                // 1 (rank 0), sells rank 1; Bounce, unowned at rank -1, sells rank 0. Shield has
                // no tile.
                Shows(game, "label ProductLabel: Frenzy Lvl 1", "label StatusLabel: Obtained", "button 1_available_Powerup_Frenzy_Name_rank1",
                    "button 1_available_Powerup_Bounce_Name_rank0", "button 0_available_Powerup_DisableAds_Name_rank-1");
                Assert.DoesNotContain("Shield", game.Screen);

                game.Click("1_available_Powerup_Frenzy_Name_rank1");
                game.Run("wait 1");
                Shows(game, "label PriceLabel: 50", "label DescriptionLabel: Frenzy lasts longer. Lasts 6 s.");
                game.Run("click confirmPurchase", "wait 1");

                // 80 - 50 = 30 coins; the new rank is kept on the powerup and saved under its
                // PowerupID.
                Assert.Equal(30, Player.Coins);
                Assert.Equal(1, Powerup("Frenzy").CurrentPowerupRank);
                Assert.Equal(1, Saved.PowerupRankByID[Powerup("Frenzy").PowerupID]);
                Assert.Equal(30, Saved.Coins);
                // The store refreshes in place: the tile now sells rank 2 for 100 and the coins
                // label reads 30.
                Shows(game, "label CoinsLabel: 30", "button 1_available_Powerup_Frenzy_Name_rank2", "label CostLabel: 100");
                Assert.True(AdMob.bannerShown);
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void CoinStoreTilesAreAnsweredUnpaidAndAVideoPaysCoins()
        {
            using (var game = new TestGame().Boot())
            {
                game.Run("click getCoins", "wait 1");
                Shows(game, "button coins_small", "label ProductDescriptionLabel: 500 Coins", "label CostLabel: $7.99");

                game.Run("click coins_medium", "wait 1");
                // The purchase fails: the failure is logged with the product id, and the
                // in-progress flag, the loading indicator and the coins are left as they were
                // before the click.
                Assert.True(game.Logged("[coins_medium] Purchase failed"));
                Assert.False(BillingController.Instance.PurchaseInProgress);
                Assert.False(PanelController.Instance.LoadingController._isLoading);
                Assert.Equal(0, Player.Coins);
                game.Run("click coins_medium", "wait 1");
                // A second click isn't refused as already in progress, which shows the failure
                // cleared the flag.
                Assert.DoesNotContain("A purchase is already in progress.", game.Screen);

                game.Run("click watchVideo", "wait 1");
                Assert.Equal(30, Player.Coins);
                Assert.Equal(30, Saved.Coins);
                Shows(game, "label ContentLabel: You got 30 coins!");
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void TheBannerShowsWhileRaisedAndAnInterstitialFollowsEveryFifthResult()
        {
            using (var game = new TestGame().Boot())
            {
                Assert.False(AdMob.bannerShown);
                game.Run("click leaderboards", "wait 1");
                Assert.True(AdMob.bannerShown);
                game.Run("click backToMainMenu", "wait 1");
                Assert.False(AdMob.bannerShown);

                for (var i = 1; i <= 5; i++)
                {
                    ToResult(game);
                    Assert.True(AdMob.bannerShown);
                    // interstitialsShown counts across the loop: it stays 0 for the first four
                    // results and is 1 on the fifth, while every result screen shows the banner.
                    Assert.Equal(i == 5 ? 1 : 0, AdMob.interstitialsShown);
                    game.Run("click backToMainMenu", "wait 1");
                    Assert.False(AdMob.bannerShown);
                }
                Assert.True(AdMob.interstitialReady);
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void RanksAreBoughtUpToTheTopAndAMaxedPowerupIsNoHint()
        {
            using (var game = new TestGame().Boot())
            {
                Assert.False(MainMenu.PowerupsTweenColor.enabled);
                // 750 pays exactly the four upgrades, 50 + 100 + 200 + 400. The 50, 100 and 400
                // are checked in these tests, so the coins end at 0.
                Player.Coins = 750;
                game.Run("click relicStore", "wait 1");
                BuyRelic(game, "1_available_Powerup_Frenzy_Name_rank1");
                BuyRelic(game, "1_available_Powerup_Frenzy_Name_rank2");
                BuyRelic(game, "1_available_Powerup_Frenzy_Name_rank3");
                Shows(game, "label CostLabel: 400");
                BuyRelic(game, "1_available_Powerup_Frenzy_Name_rank4");

                Assert.Equal(0, Player.Coins);
                Assert.Equal(4, Powerup("Frenzy").CurrentPowerupRank);
                // Rank 4 is the top: the label reads Lvl 5 and no tile sells rank 5.
                Shows(game, "label ProductLabel: Frenzy Lvl 5");
                Assert.DoesNotContain("Powerup_Frenzy_Name_rank5", game.Screen);
                game.Run("click CloseButton", "wait 1");
                // With Frenzy maxed and no coins left the hint is still off, and the banner goes
                // once the store closes.
                Assert.False(MainMenu.PowerupsTweenColor.enabled);
                Assert.False(AdMob.bannerShown);
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void TooFewCoinsShowTheDialogAndCancelChangesNothing()
        {
            using (var game = new TestGame().Boot())
            {
                // 40 is short of Frenzy's 50, so the tile gives the not-enough-coins dialog over
                // the still-open relic store and logs the one error checked below.
                Player.Coins = 40;
                game.Run("click relicStore", "wait 1", "click 1_available_Powerup_Frenzy_Name_rank1", "wait 1");
                Shows(game, "label ContentLabel: Not enough coins.");
                Assert.IsType<RelicStoreModalGUI>(State.ActiveModalGui);
                // The dialog sits one above every other panel.
                var panels = PanelController.Instance.GetComponentsInChildren<UIPanel>();
                var dialog = panels.Single(p => p.GetComponent<DialogGUIController>() != null);
                Assert.Equal(panels.Where(p => p != dialog).Max(p => p.depth) + 1, dialog.depth);
                // This error is the whole Errors list here, which is why the test ends without
                // Assert.Empty.
                Assert.Equal(new[] { "Error on Powerup Purchase: Cost = 50; Player Coins = 40. Aborting.." }, game.Errors);
                game.Run("click 0_Option", "wait 1");

                game.Run("click 1_available_Powerup_Bounce_Name_rank0", "wait 1");
                Shows(game, "label DescriptionLabel: Shots bounce from enemy to enemy. Lasts 5 s.", "label PriceLabel: 30");
                // Bounce's 30 is affordable, so its confirmation opens. Cancelling keeps the
                // coins, leaves Bounce unowned at -1, restores its tile and clears
                // PowerupPurchaseInProgress.
                game.Run("click cancelPurchase", "wait 1");
                Assert.Equal(40, Player.Coins);
                Assert.Equal(-1, Powerup("Bounce").CurrentPowerupRank);
                Shows(game, "button 1_available_Powerup_Bounce_Name_rank0");
                Assert.False(BillingController.Instance.PowerupPurchaseInProgress);
                Assert.True(AdMob.bannerShown);
            }
        }
    }
}
