/*
 * Boots the game scene through TestGame and checks the result from outside: the singletons' state,
 * the text dump of the screen, and the lines that were logged. Each test drives the game with
 * scripted commands (frames, waits, network off, clicks) before it asserts. TestGame.Boot steps up
 * to 300 frames until Game is initialised, then waits 2.5 seconds for the fade.
 */
using Assets.aaaGame.Scripts.States;
using Assets.aaaGame.States;
using Assets.BrateVex.Scripts.Infra;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void BootReachesTheMainMenuWithNoError()
        {
            using (var game = new TestGame().Boot())
            {
                Assert.IsType<MainMenuState>(GameStateMachine.Instance.CurrentState);
                Assert.NotNull(Game.Instance.CurrentPlayerData);
                // After Boot, the loading overlay must have finished, not just started.
                Assert.False(PanelController.Instance.LoadingController._isLoading);
                // Screen is the Session.Show text dump, so each assertion matches a rendered
                // widget's line.
                Assert.Contains("label HighscoreLabel: HIGH SCORE: 0", game.Screen);
                Assert.Contains("button startGame", game.Screen);
                Assert.True(game.Logged("GameInitialized"));

                // The loading background follows a new screen size, even with the same aspect.
                try
                {
                    // 1440x2560 has the same 9:16 aspect as 720x1280, so only the resize itself
                    // can trigger the texture rebuild.
                    Screen.width = 1440;
                    Screen.height = 2560;
                    game.Run("frames 1");
                    var background = PanelController.Instance.LoadingController.BackgroundTexture.mainTexture;
                    Assert.Equal(new[] { 1440, 2560 }, new[] { background.width, background.height });
                }
                finally
                {
                    // Screen size is static and outlives this test, so it is restored even when an
                    // assertion throws.
                    Screen.width = 720;
                    Screen.height = 1280;
                }
                // Errors holds only Error and Exception log lines; warnings do not fail the test.
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void WithoutANetworkTheBootWaitsTwentySecondsThenSkipsFacebook()
        {
            // Boot is not called, because it asserts initialisation within 300 frames and here it
            // has to wait for the timeout.
            using (var game = new TestGame())
            {
                // 19 seconds is still under the timeout, and 19 + 2 = 21 goes past it.
                game.Run("net off", "wait 19");
                Assert.False(Game.Instance.Initialized);
                game.Run("wait 2");
                Assert.True(Game.Instance.Initialized);
                Assert.True(game.Logged("TIMEOUT VERIFYING INTERNET CONNECTION"));
                Assert.False(game.Logged("[Facebook] Init"));
            }
        }

        [Fact]
        public void TheExampleRunsFromStateOneToThreeToTwo()
        {
            using (var game = new TestGame(example: true).Boot())
            {
                Assert.Equal("ExampleState2", GameStateMachine.Instance.CurrentState.GetType().Name);
                Assert.True(game.Logged("Test finished!"));
                Assert.Contains("label Title: Example screen 2", game.Screen);
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void ADialogHandsBackTheOptionChosen()
        {
            using (var game = new TestGame(example: true).Boot())
            {
                game.Run("click ChangeToState1", "wait 1", "click ShowDialog");
                Assert.Contains("label ContentLabel: CONTENT TEXT", game.Screen);
                // Click fails the test if no element has this name.
                game.Click("2_Option");
                game.Run("frames 2");
                Assert.True(game.Logged("Dialog Option Selected: 2"));
                Assert.DoesNotContain("ContentLabel", game.Screen);
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void AChangeThatValidPreviousStatesForbidsIsRefused()
        {
            using (var game = new TestGame().Boot())
            {
                // The Future receives the change's outcome, so a refusal shows up as HasException
                // rather than as a thrown exception.
                var change = new Future();
                GameStateMachine.Instance.ChangeState(typeof(GameResultState), change);
                game.Run("wait 1");
                Assert.True(change.HasException);
                Assert.IsType<MainMenuState>(GameStateMachine.Instance.CurrentState);
                Assert.Contains("button startGame", game.Screen);
            }
        }
    }
}
