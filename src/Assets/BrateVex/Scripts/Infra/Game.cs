/*
 * Loads player data, applies the saved audio settings, waits for the state machine to initialize
 * and then tries to bring up Facebook, all while the loading screen is shown. Start begins Init as
 * a coroutine, and Init runs these steps strictly in sequence, so Initialized turns true only
 * after all of them. The audio toggles write into CurrentPlayerData, so that field has to be
 * loaded before any of them is called. The class also keeps the score and computes quadratic
 * difficulty curves from the GameConfiguration factors.
 */
using System;
using System.Collections;
using System.Diagnostics;
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Advertisements;
using Facebook.Unity;
using Assets.aaaGame.Scripts.Core.Powerups;
using Assets.BrateVex.Scripts.Ads;
using Assets.aaaGame.Scripts.Core;
using Assets.BrateVex.Scripts.Infra;
using Assets.BrateVex.Scripts.Social;
using Assets.aaaGame.Scripts.Infra;
using Debug = UnityEngine.Debug;

namespace Assets.BrateVex.Scripts.Infra
{
    /// <summary>
    /// Start marks the object DontDestroyOnLoad, so it survives scene loads. Other code reaches it
    /// through Game.Instance.
    /// </summary>
    public sealed class Game : SingletonMonoBehaviour<Game>
    {

        [NonSerialized] public bool ShouldSaveDataNextFrame;
        public PlayerData CurrentPlayerData;
        public Future<PlayerData> ConflictFuturePlayerData = null;
        public PlayerData ConflictLocalPlayerData = null;
        public PlayerData ConflictOnlinePlayerData = null;

        private bool _initialized;
        public bool Initialized { get { return _initialized; } }

        public Configuration GameConfiguration;
        public EnemyConfiguration EnemyConfiguration;
        public ProductsConfiguration ProductsConfiguration;

        /// <summary>
        /// Returns early if audio is already on, so repeated calls do not restart the music.
        /// Otherwise it replays the current state's soundtrack, because DisableAudio stopped
        /// everything. Unlike the music and SFX setters, it does not save player data, so the flag
        /// only changes in memory.
        /// </summary>
        public void EnableAudio()
        {
            if (!AudioController.Instance.DisableAudio) { return; }
            AudioController.Instance.DisableAudio = false;
            GameStateMachine.Instance.CurrentState.PlayStateSoundtrack();
            CurrentPlayerData.AudioEnabled = true;
        }

        /// <summary>
        /// The guard keeps StopAll from running a second time. As with EnableAudio, the flag is not
        /// saved here.
        /// </summary>
        public void DisableAudio()
        {
            if (AudioController.Instance.DisableAudio) { return; }
            
            AudioController.Instance.DisableAudio = true;
            AudioController.StopAll();
            CurrentPlayerData.AudioEnabled = false;
        }

        /// <summary>
        /// Music is muted by setting the "Music" category volume to 1 or 0, not by stopping clips.
        /// Turning it on restarts the soundtrack only if a state is current. Init passes false for
        /// savePlayerData because it is only reapplying values it just loaded.
        /// </summary>
        public void SetMusicActive(bool state, bool savePlayerData = true)
        {
            var volume = state ? 1F : 0;
            AudioController.SetCategoryVolume("Music", volume);

            CurrentPlayerData.MusicEnabled = state;
            if (state && GameStateMachine.Instance.CurrentState)
                GameStateMachine.Instance.CurrentState.PlayStateSoundtrack();

            if (savePlayerData)
                CurrentPlayerData.SaveData();
        }

        /// <summary>
        /// Uses the same 1-or-0 category volume scheme as music, but nothing needs restarting.
        /// </summary>
        public void SetSfxActive(bool state, bool savePlayerData = true)
        {
            var volume = state ? 1F : 0;
            AudioController.SetCategoryVolume("SFX", volume);

            CurrentPlayerData.SFXEnabled = state;

            if (savePlayerData)
                CurrentPlayerData.SaveData();
        }

        public long LastScore;
        public GameObject CurrentCharacterPrefab;
        public PopeCharacterController CurrentCharacterController; 
        public ActivePowerup CurrentActivePowerup;

        /// <summary>
        /// With runInBackground false, the game pauses when it loses focus. Init is a coroutine
        /// because loading and initialization finish over several frames.
        /// </summary>
        public void Start()
        {
            DontDestroyOnLoad(gameObject);

            Application.runInBackground = false;
            Application.targetFrameRate = 45;
            Debug.Log(string.Format("Current Language: {0}", Application.systemLanguage));

            StartCoroutine(Init());
        }

        private IEnumerator Init()
        {
            var initTime = DateTime.UtcNow;

            Debug.Log(string.Format("Loading Player Data"));

            // The loading screen stays up until CustomInit ends, which can include its wait of up
            // to 20 seconds for a connection.
            PanelController.Instance.LoadingController.SetLoadingState(state: true);

            yield return StartCoroutine(LoadPlayerData());

            // Audio is only switched off here, never switched on, so when the saved flag is true
            // AudioController keeps its current setting.
            if (!CurrentPlayerData.AudioEnabled)
                DisableAudio();

            SetMusicActive(CurrentPlayerData.MusicEnabled, false);

            SetSfxActive(CurrentPlayerData.SFXEnabled, false);

            Debug.Log(string.Format("Initializing Game"));
            
            // The Future is polled once per frame; yield return 0 waits a single frame.
            var futStateMachineInitialized = new Future();
            GameStateMachine.Instance.Init(futStateMachineInitialized);
            while (!futStateMachineInitialized.IsFinished)
            {
                yield return 0;
            }

            yield return StartCoroutine(CustomInit());

            _initialized = true;
            PanelController.Instance.LoadingController.SetLoadingState(state: false);

            Debug.LogWarning("Game initialized!");

            // Measures wall-clock time in UTC. For example, 3.5 s elapsed is sent as the float
            // 3.5.
            var initTimeSpan = DateTime.UtcNow - initTime;

            AnalyticsController.Instance.TrackDesignEvent(eventName: "GameInitialized", parameterName: "InitializationTime", parameterValue: Convert.ToSingle(initTimeSpan.TotalSeconds));

            PanelController.Instance.FadeController.FadeIn();
        }

        /// <summary>
        /// Polls the loading Future at the end of each frame and reads Value only after IsFinished.
        /// Powerup ranks are refreshed from the loaded data before they are logged.
        /// </summary>
        public IEnumerator LoadPlayerData()
        {
            var playerDataFuture = PlayerData.LoadData();
            while (!playerDataFuture.IsFinished)
            {
                yield return new WaitForEndOfFrame();
            }

            CurrentPlayerData = playerDataFuture.Value;
            CurrentPlayerData.UpdatePowerupRanksFromDataLoaded();

            var powerupRanks = new StringBuilder("Current Powerup Ranks:");
            foreach (var pair in CurrentPlayerData.PowerupRankByID)
            {
                powerupRanks.AppendLine(string.Format("Powerup ID: {0}; Rank: {1}", pair.Key, pair.Value));
            }
            Debug.Log(powerupRanks);
        }

        private bool _usingOhShitButton;
        public bool UsingOhShitButton { get { return _usingOhShitButton; } set { _usingOhShitButton = value; } }

        /// <summary>
        /// The gyroscope is enabled only if the device supports it; OnApplicationQuit turns it off
        /// again.
        /// </summary>
        private IEnumerator CustomInit()
        {
            if (SystemInfo.supportsGyroscope)
            {
                Input.gyro.enabled = true;
                Debug.Log("Gyroscope supported!");
            }
            else
            {
                Debug.Log("Gyroscope NOT supported!");
            }

            // realtimeSinceStartup is not affected by Time.timeScale, so the 20-second limit holds
            // even while the game is paused. On timeout, yield break ends the coroutine without
            // calling Facebook init.
            var startTime = Time.realtimeSinceStartup;
            while (InternetReachabilityVerifier.Instance.status != InternetReachabilityVerifier.Status.NetVerified)
            {
                if (Time.realtimeSinceStartup > startTime + 20)
                {
                    Debug.LogWarning("TIMEOUT VERIFYING INTERNET CONNECTION!!!");
                    yield break;
                }

                yield return new WaitForEndOfFrame();
            }
                
            // After the call it waits frame by frame for FB.IsInitialized, with no time limit.
            FacebookController.Instance.CallFBInit();
            while (!FB.IsInitialized)
            {
                yield return null;
            }
        }

        /// <summary>
        /// LastScore is always recorded. HighScore rises only on a strictly greater score and is
        /// not saved here.
        /// </summary>
        public void CheckScore(long score)
        {
            Game.Instance.LastScore = score;

            if (score > CurrentPlayerData.HighScore)
            {
                CurrentPlayerData.HighScore = score;
            }
        }

        /// <summary>
        /// Computes a*n² + b*n over the number of spawned enemies. With a=0.01, b=0.5 and n=10,
        /// this gives 1 + 5 = 6.
        /// </summary>
        public float GetCurrentEnemySpawnDecrease(int spawnedEnemies)
        {
            return GameConfiguration.EnemySpawnFormulaAngularFactor * Mathf.Pow(spawnedEnemies, 2) +
                   GameConfiguration.EnemySpawnFormulaLinearFactor * spawnedEnemies;
        }

        /// <summary>
        /// Uses the same quadratic shape, then rounds down. A result of 6.7 gives 6, and -2.3 gives
        /// -3.
        /// </summary>
        public int GetCurrentEnemyScoreBonus(int spawnedEnemies)
        {
            return Mathf.FloorToInt(GameConfiguration.EnemyScoreFormulaAngularFactor * Mathf.Pow(spawnedEnemies, 2) +
                   GameConfiguration.EnemyScoreFormulaLinearFactor * spawnedEnemies);
        }

        /// <summary>
        /// The curve is driven by the score, which is a long and is converted to float for
        /// Mathf.Pow, so very large scores lose precision.
        /// </summary>
        public float GetCurrentEnemySpeedBonus(long currentScore)
        {
            return GameConfiguration.EnemySpeedFormulaAngularFactor * Mathf.Pow(currentScore, 2) +
                   GameConfiguration.EnemySpeedFormulaLinearFactor * currentScore;
        }

        public void WaitFrameAndShowAd()
        {
            StartCoroutine(WaitFrameAndShowAdCoRoutine());
        }

        /// <summary>
        /// Waits until the end of the current frame before trying the interstitial. The analytics
        /// event is sent only when TryShowInterstitialAd reports that the ad was shown.
        /// </summary>
        public IEnumerator WaitFrameAndShowAdCoRoutine()
        {
            yield return new WaitForEndOfFrame();
            if (AdMobController.Instance.TryShowInterstitialAd())
            {
                AnalyticsController.Instance.TrackDesignEvent("AdShown", "AdNetwork", "AdMob");
                yield break;
            }
        }

        public void ShowOfflineDialog()
        {
            PanelController.Instance.ShowDialog(Language.Get("Error_NoConnection"), "OK");
        }

        /// <summary>
        /// Logs out the Parse user and logs whether CurrentUser is now null.
        /// </summary>
        void OnApplicationQuit()
        {
            Parse.ParseUser.LogOut();
            Debug.Log(string.Format("Parse User logged out: {0}", Parse.ParseUser.CurrentUser == null));

            // Disable supported sensors when the application quits
            if (SystemInfo.supportsGyroscope)
                Input.gyro.enabled = false;
        }
    }
}
