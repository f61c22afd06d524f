using System.Linq;
using Assets.aaaGame.Scripts.States;
using Assets.aaaGame.States;
using Assets.BrateVex.Scripts.Example;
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
                Assert.Contains("HIGH SCORE: 0", game.Screen);
                Assert.Contains("button startGame", game.Screen);
                Assert.True(game.Logged("GameInitialized"));
                Assert.Empty(game.Errors);
            }
        }
    }
}
