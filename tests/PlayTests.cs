/*
 * Each test plays a round set up by Start: the setup's changes to the shared Configuration run
 * after boot but before startGame, the spawner is held back unless spawn is true, and the tutorial
 * is closed. Enemies placed by Enemy stand where the test puts them, shots are swipes from the
 * screen centre in their direction, and time moves through waits, frame runs or Until. The checks
 * read the round's score and streak, the censer, the powerups' ranks and the Screen text. Start
 * overwrites the static _roundStart each time, and the spawner timing test measures from it.
 */
using System;
using System.Globalization;
using System.Linq;
using Assets.aaaGame.Scripts.Core;
using Assets.aaaGame.Scripts.Core.Powerups;
using Assets.aaaGame.Scripts.GUI;
using Assets.aaaGame.Scripts.Infra;
using Assets.aaaGame.Scripts.States;
using Assets.aaaGame.States;
using Assets.BrateVex.Scripts.Infra;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>A round played by swipes, and the rules it rests on.</summary>
    public class PlayTests
    {
        /// <summary>
        /// The as-cast gives null outside InGameState, so Round.Score is read only while a round is
        /// running.
        /// </summary>
        private static InGameState Round { get { return GameStateMachine.Instance.CurrentState as InGameState; } }
        private static Configuration Config { get { return Game.Instance.GameConfiguration; } }
        /// <summary>
        /// Read afresh each time: a restarted round has a new character and censer.
        /// </summary>
        private static CenserScript Censer { get { return Game.Instance.CurrentCharacterController.Censer; } }
        private static float _roundStart;

        private static PowerupObject Powerup(PowerupObject.PowerupKind kind)
        {
            return Game.Instance.ProductsConfiguration.PowerupObjects.Single(p => p.CurrentPowerupKind == kind);
        }

        /// <summary>Boots, runs the set-up, then plays from the menu into a round with the tutorial
        /// closed. The spawner is held back unless asked for, so the enemies are the test's own.</summary>
        private static TestGame Start(Action setup = null, bool spawn = false)
        {
            var game = new TestGame().Boot();
            // Set before the setup runs, so a setup that sets TimeToStartSpawningEnemies itself
            // wins over the 1000.
            if (!spawn) Config.TimeToStartSpawningEnemies = 1000;
            if (setup != null) setup();
            game.Click("startGame");
            game.Run("wait 1");
            // The tutorial stops time from the frame the round starts.
            _roundStart = Time.time;
            game.Click("CloseButton");
            Assert.IsType<InGameState>(Round);
            return game;
        }

        /// <summary>A standing enemy at (x, y) facing the character; drops happen only when asked for.</summary>
        private static BaseEnemy Enemy(float x, float y, float speed = 0, float coin = 1e-6f, float powerup = 1e-6f)
        {
            var prefab = Game.Instance.EnemyConfiguration.NormalEnemyPrefab;
            // The enemy comes from the pool: after ObjectPoolController.Destroy the next call can
            // hand back the same object, as the first test checks.
            var enemy = ObjectPoolController.Instantiate(prefab, new Vector3(x, y, 0), Quaternion.identity).GetComponent<BaseEnemy>();
            enemy.WalkSpeed = speed;
            // The defaults keep drops near-impossible; a test passes 1 where a drop must happen.
            enemy.CoinDropChanceOverride = coin;
            enemy.PowerupDropChanceOverride = powerup;
            enemy.SetTargetPosition(Vector3.zero, true);
            return enemy;
        }

        private static BaseEnemy[] Alive()
        {
            // Only enemies with an enabled Collider2D count; enemy objects still in the scene with
            // it off are left out.
            return UnityEngine.Object.FindObjectsOfType<BaseEnemy>().Where(e => e.GetComponent<Collider2D>().enabled).ToArray();
        }

        /// <summary>A swipe from the character (the screen's centre) towards world point (x, y).</summary>
        private static void ShootAt(TestGame game, float x, float y)
        {
            // Only the direction counts: it is scaled to 200 pixels from (360, 640). A target at
            // (0, 2) gives "swipe 360 640 360 840", and (0, -1) gives "swipe 360 640 360 440".
            var d = new Vector2(x, y).normalized * 200;
            game.Run(string.Format(CultureInfo.InvariantCulture, "swipe 360 640 {0:0} {1:0}", 360 + d.x, 640 + d.y));
        }

        /// <summary>A swipe, then the rest of the shot cooldown.</summary>
        private static void Fire(TestGame game, float x, float y)
        {
            ShootAt(game, x, y);
            game.Run("wait 0.5");
        }

        /// <summary>Runs frames until the condition holds; returns the time it did.</summary>
        private static float Until(TestGame game, Func<bool> condition, float seconds)
        {
            // The condition is tested first, and the time limit is asserted before every frame
            // run. A condition already true therefore returns at once without a frame, and the
            // returned time is that of the first check on which it held.
            for (var end = Time.time + seconds; !condition(); game.Session.Frames(1))
                Assert.True(Time.time < end, "timed out");
            return Time.time;
        }

        private static int Shots(TestGame game)
        {
            // Logs accumulate over the test, so callers compare counts taken before and after an
            // action to see whether a shot was fired.
            return game.Logs.Count(line => line.Contains("play PopeShoots"));
        }

        [Fact]
        public void KillsScoreWithTheComboLabelTheHudRewardAndACameraShake()
        {
            using (var game = Start())
            {
                Enemy(0, 2);
                Enemy(0, -2);
                var rest = Camera.main.transform.position;
                // The first kill shakes the camera, which is back at rest two frames later.
                ShootAt(game, 0, 2);
                Until(game, () => Round.Score == 1, 2);
                Assert.NotEqual(rest, Camera.main.transform.position);
                game.Run("frames 2");
                Assert.Equal(rest, Camera.main.transform.position);
                Assert.Contains("label ScoreLabel: SCORE: 1", game.Screen);
                Assert.DoesNotContain("ComboLabel", game.Screen);

                // Killed within the combo window, the second enemy scores 2: 1 + 2 = 3, shown as
                // COMBO x2 and a +2 on the HUD.
                ShootAt(game, 0, -2);
                game.Run("wait 1");
                var screen = game.Screen;
                Assert.Contains("label ScoreLabel: SCORE: 3", screen);
                Assert.Contains("label ComboLabel: COMBO x2", screen);
                Assert.Contains("hud +2", screen);
                Assert.Empty(Alive());

                // Facing right mirrors the sprite, in each life of a pooled enemy.
                var right = Enemy(-2, 0);
                Assert.True(right.transform.localScale.x < 0);
                ObjectPoolController.Destroy(right.gameObject);
                // Same proves the pool returned the destroyed enemy, and the mirroring is set
                // again for this life.
                Assert.Same(right, Enemy(-2, 0));
                Assert.True(right.transform.localScale.x < 0);
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void ACoinDroppedByAKillIsTakenByAShot()
        {
            using (var game = Start())
            {
                Enemy(0, 2, coin: 1);
                Fire(game, 0, -1); // the full gauge's side flames would take the coin on their way
                // This shot kills the enemy. Its coin drops where it stood, (0, 2), and a second
                // shot along the same line takes it.
                Fire(game, 0, 2);
                game.Run("wait 1");
                Assert.Contains("Coin (0.00, 2.00)", game.Screen);
                Fire(game, 0, 2);
                game.Run("wait 1");
                Assert.Equal(1, Game.Instance.CurrentPlayerData.Coins);
                Assert.Contains("label CoinsLabel: 1", game.Screen);
                Assert.DoesNotContain("Coin (", game.Screen);
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void TheGaugeDepletesFreezesThenRefills()
        {
            // With an infinite replenish time the gauge gets nothing back over time, so only shots
            // and the refill after depletion change it.
            using (var game = Start(() => Config.AmmoGaugeReplenishTimeSeconds = float.PositiveInfinity))
            {
                var slider = PanelController.Instance.GetComponentInChildren<InGameGUI>().AmmoGaugeSlider;
                for (var i = 0; i < 5; i++) Fire(game, 0, 1);
                Assert.False(Censer.IsDepleted);
                // Here the sixth shot is the one that empties the gauge.
                Fire(game, 0, 1);
                Assert.True(Censer.IsDepleted);
                Assert.Equal(0f, slider.value);

                var shots = Shots(game);
                // A swipe on an empty gauge fires nothing: no new PopeShoots log, and the slider
                // stays at 0.
                Fire(game, 0, 1);
                Assert.Equal(shots, Shots(game));
                Assert.Equal(0f, slider.value);

                // The two Fire calls since depletion already waited 0.5 s each, so this 1.5 s
                // brings the total to 2.5 s; the refill comes even with the infinite replenish
                // time.
                game.Run("wait 1.5"); // 2 s frozen, then 0.5 s to refill
                Assert.False(Censer.IsDepleted);
                Assert.Equal(1f, slider.value);
                Fire(game, 0, 1);
                Assert.True(Shots(game) > shots);
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void APowerupDroppedByAKillIsPickedUpByAShotRefillsTheGaugeAndExpires()
        {
            using (var game = Start(() =>
            {
                Config.ShotsPerAmmoGauge = 3;
                Config.AmmoGaugeReplenishTimeSeconds = float.PositiveInfinity;
                // Frenzy at -1 and Bounce at 0 leave Bounce as the only owned power-up; with three
                // shots per gauge, the three Fire calls below empty it.
                Powerup(PowerupObject.PowerupKind.Frenzy).CurrentPowerupRank = -1;
                Powerup(PowerupObject.PowerupKind.Bounce).CurrentPowerupRank = 0;
            }))
            {
                Enemy(0, 2, powerup: 1);
                Fire(game, 0, -1);
                Fire(game, 0, 2); // kills: the one owned power-up drops where the enemy stood
                Fire(game, 0, 2); // empties the gauge, then flies into the pick-up
                Assert.True(Censer.IsDepleted);
                game.Run("wait 0.5");
                Assert.Contains("label PowerupObtainedLabel: BOUNCE!!!", game.Screen);
                // Taking the pick-up turns Bounce on and fills the depleted gauge to 1.
                Assert.True(Censer.BounceActive);
                Assert.False(Censer.IsDepleted);
                Assert.Equal(1f, Censer.CurrentAmmoGaugeValue);
                Assert.DoesNotContain("Powerup_Bounce (", game.Screen);

                game.Run("wait 5"); // Bounce lasts 5 s at rank 0
                // After expiry the game holds no active powerup, and the character has lost its
                // ActivePowerup component.
                Assert.Null(Game.Instance.CurrentActivePowerup);
                Assert.Null(Game.Instance.CurrentCharacterController.GetComponent<ActivePowerup>());
                Assert.False(Censer.BounceActive);
                Assert.DoesNotContain("Shot (", game.Screen); // out of the field, back to the pool
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void PauseFreezesTheRoundAndResumes()
        {
            using (var game = Start())
            {
                // The enemy walks from (0, 4) toward the character, so its position shows whether
                // time runs.
                var enemy = Enemy(0, 4, speed: 0.5f);
                game.Run("wait 1", "click pause");
                var at = enemy.transform.position;
                var shots = Shots(game);
                // Swipes during pause fire nothing, and the enemy stays where it was paused.
                ShootAt(game, 0, 4);
                game.Run("wait 1");
                var screen = game.Screen;
                Assert.Contains("[Pause]", screen);
                Assert.Contains("label pauseLabel: Resume", screen);
                Assert.Equal(at, enemy.transform.position);
                Assert.Equal(shots, Shots(game));

                game.Run("click pause", "wait 1");
                Assert.DoesNotContain("[Pause]", game.Screen);
                Assert.NotEqual(at, enemy.transform.position);
                Assert.NotNull(Camera.main);
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void RestartFromPauseStartsAFreshRoundAndTheMainMenuEndsIt()
        {
            using (var game = Start())
            {
                Enemy(0, 2);
                Fire(game, 0, 2);
                game.Run("wait 1");
                var pope = Game.Instance.CurrentCharacterController;
                // The pause menu's startGame asks for confirmation; 0_Option confirms and starts a
                // fresh round at score 0.
                game.Run("click pause", "click startGame", "wait 0.5", "click 0_Option", "wait 1");
                Assert.Equal(0, Round.Score);
                Assert.Contains("label ScoreLabel: SCORE: 0", game.Screen);
                // == uses Unity's null check, true for the previous character once it is
                // destroyed, which Assert.Null on the reference would not see.
                Assert.True(pope == null);
                Enemy(0, 2);
                Fire(game, 0, 2);
                game.Run("wait 1");
                Assert.Equal(1, Round.Score);

                game.Run("click pause", "click mainMenu", "wait 2");
                Assert.IsType<MainMenuState>(GameStateMachine.Instance.CurrentState);
                Assert.DoesNotContain("Pope (", game.Screen);
                // Leaving from the paused round leaves Time.timeScale at 1.
                Assert.Equal(1f, Time.timeScale);
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void DeathShowsTheResultWithTheLastScoreKeepsTheHighScoreAndTheResultOpensTheRelicStoreRestartsOrGoesBack()
        {
            using (var game = Start(spawn: true))
            {
                // Default spawner timing: wait up to 6 s for the first enemy, shoot it, then let
                // the round end by the character's death within 30 s.
                Until(game, () => Alive().Length > 0, 6);
                var first = Alive()[0].transform.position;
                ShootAt(game, first.x, first.y);
                Until(game, () => Round.Score > 0, 3);
                Until(game, () => GameStateMachine.Instance.CurrentState is GameResultState, 30);
                var score = Game.Instance.LastScore;
                Assert.True(score > 0);
                var screen = game.Screen;
                Assert.Contains("label TitleLabel: GAME OVER", screen);
                Assert.Contains("label LastScoreLabel: " + score, screen);
                // A fresh player's high score is this first score, shown and saved.
                Assert.Contains("label HighScoreLabel: " + score, screen);
                Assert.Equal(score, PlayerData.LoadDataFromPlayerPrefs().HighScore);
                game.Run("click relicStore", "wait 1");
                Assert.IsType<RelicStoreModalGUI>(GameStateMachine.Instance.CurrentState.ActiveModalGui);
                game.Run("click CloseButton", "wait 1");

                // The next round from the result screen has its camera back.
                game.Run("click startGame", "wait 1");
                Assert.NotNull(Camera.main);
                Enemy(0, 2);
                Fire(game, 0, 2);
                game.Run("wait 1");
                Assert.Equal(1, Round.Score);

                // Ends this round by switching state; its score of 1 is no more than the first, so
                // the menu still shows the first score as the high score.
                GameStateMachine.Instance.ChangeState(typeof(GameResultState));
                game.Run("wait 1", "click backToMainMenu", "wait 1");
                Assert.IsType<MainMenuState>(GameStateMachine.Instance.CurrentState);
                Assert.Contains("label HighscoreLabel: HIGH SCORE: " + score, game.Screen);
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void TheSpawnerStartsLateHurriesWhenNoneIsAliveAndShortensItsCooldown()
        {
            using (var game = Start(() =>
            {
                Config.TimeToStartSpawningEnemies = 1;
                Config.BaseEnemySpawnCooldown = 4;
                Config.EnemySpawnFormulaAngularFactor = 0.25f;
                Config.EnemySpawnFormulaLinearFactor = 0.5f;
                Config.EnemyWalkSpeed = 0;
                Config.EnemyWalkSpeedMaxFluctuation = 0;
            }, spawn: true))
            {
                var first = Until(game, () => Alive().Length == 1, 2);
                // The first spawn comes TimeToStartSpawningEnemies = 1 s after the round started,
                // within a frame-sized tolerance.
                Assert.InRange(first - _roundStart, 0.95f, 1.1f);
                var at = Alive()[0].transform.position;
                ShootAt(game, at.x, at.y);
                // Killed before its cooldown (4 - 0.75) ran out: the next comes at once.
                Until(game, () => Round.Score > 0, 3);
                // The 0.1 s limit means the next enemy must appear almost at once after the kill,
                // not after the cooldown.
                var second = Until(game, () => Alive().Length == 1, 0.1f);
                // This is sooner than the 3.25 s cooldown counted from the first spawn.
                Assert.True(second - first < 3.25f);
                // Two spawned: 4 - (0.25 * 4 + 0.5 * 2) = 2 s while one is alive.
                var third = Until(game, () => Alive().Length == 2, 3);
                // Walk speed 0 keeps both enemies standing, so the second stays alive while the
                // cooldown runs.
                Assert.InRange(third - second, 1.95f, 2.05f);
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void SpawnedEnemiesTakeTheRewardAndSpeedFormulasAndTheirGroupsAim()
        {
            using (var game = Start(() =>
            {
                Config.TimeToStartSpawningEnemies = 1;
                Config.BaseEnemySpawnCooldown = 100;
                Config.EnemyWalkSpeed = 0.5f;
                Config.EnemyWalkSpeedMaxFluctuation = 0;
                Config.EnemySpeedFormulaAngularFactor = 0.05f;
                Config.EnemySpeedFormulaLinearFactor = 0.1f;
                Config.MaxEnemyWalkSpeed = 0.4f;
                Config.BaseScorePerEnemy = 2;
                Config.EnemyScoreFormulaAngularFactor = 0.5f;
                Config.EnemyScoreFormulaLinearFactor = 1;
                // One group that doesn't target the character. The base cooldown of 100 means the
                // second enemy below appears only because none is alive.
                Config.SpawnGroups = new[] { new EnemySpawnGroup { EnemyPrefab = Config.DefaultEnemyPrefab, TargetPope = false } };
            }, spawn: true))
            {
                Until(game, () => Alive().Length == 1, 2);
                var first = Alive()[0];
                var at = first.transform.position;
                Assert.Equal(0.4f, first.WalkSpeed); // 0.5 held at the maximum
                // With no enemy spawned before, the reward is just BaseScorePerEnemy 2, so this
                // kill takes the score to 2.
                Assert.Equal(2, first.ScoreReward);
                Assert.False(first.TargettingPope);
                // Walks past the character to another spawn point.
                Assert.Equal((Array.FindIndex(Round.SpawnPoints, p => p.position == at) + 3) % 8, Array.FindIndex(Round.SpawnPoints, p => p.position == first.TargetPosition));

                // Raised after the first spawn, so the second enemy's speed shows the formula
                // uncapped.
                Config.MaxEnemyWalkSpeed = 10;
                ShootAt(game, at.x, at.y);
                Until(game, () => Round.Score == 2, 3);
                Until(game, () => Alive().Length == 1, 0.1f);
                var second = Alive()[0];
                // Speed is 0.5 + 0.05 × score² + 0.1 × score: with a score of 2, 0.5 + 0.2 + 0.2 =
                // 0.9.
                Assert.Equal(0.5f + 0.05f * 4 + 0.1f * 2, second.WalkSpeed, 4); // score 2
                Assert.Equal(2 + 1, second.ScoreReward); // one spawned: floor(0.5 + 1)
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void TheComboEndsAfterItsTimeout()
        {
            using (var game = Start())
            {
                Enemy(0, 2);
                Enemy(0, -2);
                ShootAt(game, 0, 2);
                Until(game, () => Round.Score == 1, 2);
                // The wait outlasts ComboTimeout by 0.1 s, so the streak is back to 0 before the
                // second kill.
                game.Run("wait " + (Config.ComboTimeout + 0.1f).ToString(CultureInfo.InvariantCulture));
                Assert.Equal(0, Round.EnemyKillStreak);
                ShootAt(game, 0, -2);
                game.Run("wait 1");
                // Without a streak the second kill scores only 1, giving 2 where
                // KillsScoreWithTheComboLabelTheHudRewardAndACameraShake reached 3.
                Assert.Equal(2, Round.Score);
                Assert.DoesNotContain("ComboLabel", game.Screen);
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void BounceShotsChainUpToTheMaximumAndExplosiveShotsHurtTheEnemiesClose()
        {
            using (var game = Start(() => { Config.AmmoGaugeReplenishTimeSeconds = float.PositiveInfinity; Config.PowerupDisabledColliderTimeOnSpawn = 0.5f; }))
            {
                Powerup(PowerupObject.PowerupKind.Frenzy).CurrentPowerupRank = -1;
                Powerup(PowerupObject.PowerupKind.Bounce).CurrentPowerupRank = 0;
                // With only Bounce owned, the random pick-up spawned below the character is
                // Bounce, which the next shot takes.
                Round.spawnRandomPowerup(new Vector3(0, -1.5f, 0));
                game.Run("wait 0.3");
                Fire(game, 0, -1);
                Assert.True(Censer.BounceActive);
                Fire(game, 0, -1); // below full: no side flames to take the drop
                Enemy(0, 2, powerup: 1);
                Enemy(2, 2);
                Enemy(2, 0);
                var d = Enemy(2, -2);
                Fire(game, 0, 2);
                game.Run("wait 2.5");
                // (0, 2), (2, 2) and (2, 0) die in one chain, and rank 0 stops it before d at (2,
                // -2).
                Assert.Equal(new[] { d }, Alive()); // the first, then two bounces
                // The bounce turning away from its kill passed the drop while its collider was off.
                Assert.Contains("Powerup_Bounce (0.00, 2.00)", game.Screen);

                Powerup(PowerupObject.PowerupKind.Bounce).CurrentPowerupRank = -1;
                Powerup(PowerupObject.PowerupKind.Explosive).CurrentPowerupRank = 0;
                // Now only Explosive is owned, so this pick-up gives Explosive.
                Round.spawnRandomPowerup(new Vector3(-1.5f, 0, 0));
                game.Run("wait 0.3");
                Fire(game, -1, 0);
                Assert.True(Censer.ExplosiveActive);
                Assert.False(Censer.BounceActive);
                Enemy(0, -2);
                Enemy(1.2f, -1.5f);
                var far = Enemy(-2.5f, -1.5f);
                // The shot kills (0, -2). The blast reaches (1.2, -1.5), about 1.3 away, but not
                // far at (-2.5, -1.5), about 2.5 away.
                Fire(game, 0, -2);
                game.Run("wait 1");
                // Ordering by instance id compares the survivors as a set, whatever order
                // FindObjectsOfType returns.
                Assert.Equal(new[] { d, far }.OrderBy(e => e.GetInstanceID()), Alive().OrderBy(e => e.GetInstanceID()));

                game.Run("wait 4"); // Explosive lasts 4 s at rank 0
                Assert.False(Censer.ExplosiveActive);
                Assert.Null(Game.Instance.CurrentActivePowerup);
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void AnOwnedShakeRankRefillsTheGaugeFasterWhileTheDeviceShakes()
        {
            using (var game = Start(() =>
            {
                Config.AmmoGaugeReplenishTimeSeconds = 20;
                Powerup(PowerupObject.PowerupKind.ShakeDeviceChargeFaster).CurrentPowerupRank = 1;
            }))
            {
                // Rank 1 gives a 0.5 bonus, so shaking should refill 1 + 0.5 = 1.5 times as fast
                // as calm.
                Assert.Equal(0.5f, Censer.CurrentShakePowerupBonus);
                Fire(game, 0, 1);
                var start = Censer.CurrentAmmoGaugeValue;
                game.Run("wait 1");
                var calm = Censer.CurrentAmmoGaugeValue - start;
                start = Censer.CurrentAmmoGaugeValue;
                // 45 frames alternating acceleration x between 1 and 0 shake the device; the check
                // assumes those frames span as much time as the calm 1 s wait.
                for (var i = 0; i < 45; i++) game.Run("accel " + ((i + 1) % 2) + " 0 0", "frames 1");
                var shaken = Censer.CurrentAmmoGaugeValue - start;
                Assert.Equal(1.5f * calm, shaken, 3);
                Assert.Empty(game.Errors);
            }
        }

        [Fact]
        public void InGodModeAnEnemyTouchingTheCharacterDiesInstead()
        {
            using (var game = Start(() => Config.GodMode = true))
            {
                // Walking at 1 unit/s from 1.5 away, the enemy reaches the character well within
                // the 2 s wait.
                Enemy(0, 1.5f, speed: 1);
                game.Run("wait 2");
                Assert.False(Game.Instance.CurrentCharacterController.IsDead);
                // God mode kills the enemy on contact, scoring 1, and the round goes on.
                Assert.Empty(Alive());
                Assert.Equal(1, Round.Score);
                Assert.IsType<InGameState>(Round);
                Assert.Empty(game.Errors);
            }
        }
    }
}
