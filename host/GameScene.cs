using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.aaaGame.Scripts;
using Assets.aaaGame.Scripts.Core;
using Assets.aaaGame.Scripts.Core.Coins;
using Assets.aaaGame.Scripts.Core.Powerups;
using Assets.aaaGame.Scripts.GUI;
using Assets.aaaGame.Scripts.GUI.GUIItems;
using Assets.aaaGame.Scripts.Infra;
using Assets.aaaGame.Scripts.Infra.Products;
using Assets.aaaGame.Scripts.States;
using Assets.aaaGame.States;
using Assets.BrateVex.Scripts.Ads;
using Assets.BrateVex.Scripts.Billing;
using Assets.BrateVex.Scripts.Example;
using Assets.BrateVex.Scripts.GUI;
using Assets.BrateVex.Scripts.Infra;
using Assets.BrateVex.Scripts.Render.Animations;
using Assets.BrateVex.Scripts.Social;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// The scene the editor would have saved, built in code: the framework's singletons, the UI
    /// root with its panels, modals and dialog template, the states, the world and the prefabs.
    /// </summary>
    public static class GameScene
    {
        public static void Build(string dataPath, bool example)
        {
            EngineHost.Reset(dataPath);
            ModalGUIController.ModalGuiControllersStack.Clear();
            FacebookController.ShouldBroadcastFriendRefreshEvt = false;
            EngineHost.BeginLoad();

            var game = Add<Game>(Go("Game"));
            game.GameConfiguration = ScriptableObject.CreateInstance<Configuration>();
            game.EnemyConfiguration = ScriptableObject.CreateInstance<EnemyConfiguration>();
            game.ProductsConfiguration = LoadProducts();

            var panelController = Add<PanelController>(Go("PanelController"));
            var uiCamera = Go("UICamera", panelController.transform);
            Add<Camera>(uiCamera);
            Add<UICamera>(uiCamera);
            panelController.UICamera = uiCamera;
            panelController.LoadingController = BuildLoading(uiCamera.transform);
            panelController.FadeController = BuildFade(uiCamera.transform);
            var hudRoot = Add<HUDRoot>(Go("HUDRoot", uiCamera.transform));
            hudRoot.HudText = Add<HUDText>(Go("HUDText", hudRoot.transform));
            panelController.BaseUIDialogTemplate = new[] { DialogTemplate() };

            Add<AudioController>(Go("AudioController"));
            Add<InternetReachabilityVerifier>(Go("InternetReachabilityVerifier"));
            Add<AnalyticsController>(Go("AnalyticsController"));
            Add<ParseController>(Go("ParseController"));
            Add<FacebookController>(Go("FacebookController"));
            var machine = Add<GameStateMachine>(Go("GameStateMachine"));

            if (example)
            {
                Set(panelController, "_availableModalGUI", new ModalGUIController[0]);
                BuildExample(machine);
            }
            else
            {
                Add<BillingController>(Go("BillingController"));
                Add<UnityAdsController>(Go("UnityAdsController"));
                Add<AdMobController>(Go("AdMobController"));
                Add<InputManager>(Go("InputManager"));
                Set(panelController, "_availableModalGUI", new ModalGUIController[]
                {
                    RelicStoreModal(), RelicConfirmationModal(), PlayerDataConflictModal(), TutorialModal(), CoinStoreModal()
                });
                BuildStates(machine, BuildWorld(game));
            }

            EngineHost.EndLoad();
        }

        private static ProductsConfiguration LoadProducts()
        {
            var products = ScriptableObject.CreateInstance<ProductsConfiguration>();
            var data = JObject.Parse(File.ReadAllText(DataFile("Products.json")));
            products.PowerupObjects = data["PowerupObjects"].Select(entry => Product<PowerupObject>(entry)).ToArray();
            products.CoinPackages = data["CoinPackages"].Select(entry => Product<CoinPackageObject>(entry)).ToArray();
            return products;
        }

        private static T Product<T>(JToken entry) where T : BaseProduct
        {
            var product = ScriptableObject.CreateInstance<T>();
            JsonConvert.PopulateObject(entry.ToString(), product);
            product.name = product.Name;
            product.Icon = Blank;
            return product;
        }

        private static LoadingController BuildLoading(Transform parent)
        {
            var go = Panel("Loading", parent);
            var loading = Add<LoadingController>(go);
            loading.LoadingLabel = Label(go.transform, "LoadingLabel");
            loading.LoadingSprite = Sprite2D(go.transform, "LoadingSprite");
            loading.ColliderGO = Go("LoadingCollider", go.transform);
            Add<BoxCollider>(loading.ColliderGO);
            loading.BackgroundTexture = Texture(go.transform, "LoadingBackground");
            return loading;
        }

        private static FadeController BuildFade(Transform parent)
        {
            var go = Panel("Fade", parent);
            var fade = Add<FadeController>(go);
            fade.FadeTexture = Add<UITexture>(go);
            fade.FadeTexture.color = Color.black;
            return fade;
        }

        private static GameObject DialogTemplate()
        {
            var go = Panel("Dialog");
            var dialog = Add<DialogGUIController>(go);
            dialog.ContentLabel = Label(go.transform, "ContentLabel");
            dialog.ButtonsGrid = Add<UIGrid>(Go("ButtonsGrid", go.transform));
            var option = Button(dialog.ButtonsGrid.transform, "Option", null, null, "");
            option.gameObject.SetActive(false);
            dialog.OptionSelectedButton = option.gameObject;
            return Prefab(go);
        }

        private static void State(GameState state, GameObject[] panels, params GameState[] validPrevious)
        {
            Set(state, "_panels", panels);
            Set(state, "_validPreviousStates", validPrevious);
        }

        private static void BuildExample(GameStateMachine machine)
        {
            var assembly = typeof(CNExampleScript).Assembly;
            var states = new GameState[3];
            var screens = new GameObject[3];
            for (var i = 0; i < 3; i++)
            {
                var n = i + 1;
                states[i] = (GameState)Go("ExampleState" + n, machine.transform).AddComponent(assembly.GetType("Assets.BrateVex.Scripts.Example.ExampleState" + n));
                var panel = Panel("ExampleScreen" + n);
                var screen = (MonoBehaviour)panel.AddComponent(assembly.GetType("Assets.BrateVex.Scripts.Example.ExampleScreen" + n));
                Label(panel.transform, "Title", "Example screen " + n);
                for (var target = 1; target <= 3; target++)
                {
                    Button(panel.transform, "ChangeToState" + target, screen, "ChangeToState" + target + "_ButtonClick");
                }
                if (n == 1) Button(panel.transform, "ShowDialog", screen, "ShowDialog_ButtonClick");
                screens[i] = Prefab(panel);
            }
            State(states[0], new[] { screens[0] }, states[1], states[2]);
            State(states[1], new[] { screens[1] }, states[0], states[2]);
            State(states[2], new[] { screens[2] }, states[0], states[1]);
            machine.InitialState = states[0];
            Add<CNExampleScript>(Go("CNExampleScript"));
        }

        private static void BuildStates(GameStateMachine machine, Transform[] spawnPoints)
        {
            var mainMenu = Add<MainMenuState>(Go("MainMenuState", machine.transform));
            var inGame = Add<InGameState>(Go("InGameState", machine.transform));
            var result = Add<GameResultState>(Go("GameResultState", machine.transform));
            var leaderboards = Add<LeaderboardsState>(Go("LeaderboardsState", machine.transform));
            mainMenu.Soundtrack = new[] { "MainMenuMusic" };
            inGame.Soundtrack = new[] { "InGameMusic1", "InGameMusic2" };
            result.Soundtrack = new[] { "MainMenuMusic" };
            leaderboards.Soundtrack = new[] { "MainMenuMusic" };

            var header = HeaderPanel();
            var finished = GameFinishedPanel();
            State(mainMenu, new[] { MainMenuPanel(), header }, inGame, result, leaderboards);
            State(inGame, new[] { InGamePanel() }, mainMenu, result, leaderboards);
            State(result, new[] { finished, header }, inGame);
            State(leaderboards, new[] { finished, header }, mainMenu);
            inGame.PauseGUIPrefab = PausePanel();
            inGame.SpawnPoints = spawnPoints;
            machine.InitialState = mainMenu;
        }

        private static GameObject MainMenuPanel()
        {
            var go = Panel("MainMenu");
            var gui = Add<MainMenuGUI>(go);
            var t = go.transform;
            gui.HighscoreLabel = Label(t, "HighscoreLabel");
            var play = Button(t, "startGame", gui, "startGame_ButtonClick");
            var playLabel = Add<DraftTranslation>(Label(play.transform, "PlayLabel").gameObject);
            playLabel.DraftKey = "MainMenuPanel_PlayButton";
            playLabel.TextStyle = DraftTranslation.TextStyles.Uppercase;
            Button(t, "leaderboards", gui, "leaderboards_ButtonClick", "Leaderboards");
            var relics = Button(t, "relicStore", gui, "relicStore_ButtonClick");
            var relicsLabel = Label(relics.transform, "RelicsLabel", "Relics");
            gui.PowerupsTweenColor = Add<TweenColor>(relicsLabel.gameObject);
            gui.PowerupsTweenColor.from = Color.white;
            gui.PowerupsTweenColor.to = Color.yellow;
            Button(t, "getCoins", gui, "getCoins_ButtonClick", "Get coins");
            Button(t, "showTutorial", gui, "showTutorial_ButtonClick", "How to play");
            gui.FacebookLoginButton = Button(t, "facebookLogin", gui, "facebookLogin_ButtonClick");
            gui.FacebookLoginLabel = Label(gui.FacebookLoginButton.transform, "FacebookLoginLabel");
            gui.UserPictureTexture = Texture(t, "UserPictureTexture");
            gui.UserPictureTexture.enabled = false;
            return Prefab(go);
        }

        private static GameObject HeaderPanel()
        {
            var go = Panel("Header");
            var gui = Add<HeaderGUI>(go);
            var t = go.transform;
            gui.HighscoreLabel = Label(t, "HighscoreLabel");
            gui.CoinsLabel = Label(t, "CoinsLabel");
            gui.MusicDisabledToggle = Toggle(t, "MusicDisabledToggle", gui, "toggleValueChanged");
            gui.SfxDisabledToggle = Toggle(t, "SfxDisabledToggle", gui, "toggleValueChanged");
            var buyCoins = Button(t, "BuyCoinsButton", gui, "getCoins_ButtonClick");
            gui.BuyCoinsLabel = Label(buyCoins.transform, "BuyCoinsLabel", "+");
            gui.BuyCoinsButtonCollider = buyCoins.GetComponent<Collider>();
            return Prefab(go);
        }

        private static GameObject InGamePanel()
        {
            var go = Panel("InGame");
            var gui = Add<InGameGUI>(go);
            var t = go.transform;
            gui.ScoreLabel = Label(t, "ScoreLabel");
            gui.ComboLabel = Label(t, "ComboLabel");
            gui.CoinsLabel = Label(t, "CoinsLabel");
            gui.BarHighlightSprite = Sprite2D(t, "BarHighlightSprite");
            gui.AmmoGaugeSlider = Add<UISlider>(Go("AmmoGaugeSlider", t));
            gui.AmmoGaugeSlider.foregroundWidget = Sprite2D(gui.AmmoGaugeSlider.transform, "AmmoGaugeForeground");
            gui.PowerupObtainedLabel = Label(t, "PowerupObtainedLabel");
            gui.PowerupTweenAlhpa = Add<TweenAlpha>(gui.PowerupObtainedLabel.gameObject);
            gui.PowerupTweenScale = Add<TweenScale>(gui.PowerupObtainedLabel.gameObject);
            gui.PausePanel = Add<UIPanel>(Go("PauseWidget", t));
            gui.PauseButton = Button(gui.PausePanel.transform, "pause", gui, "pause_ButtonClick", "II");
            return Prefab(go);
        }

        private static LeaderboardGUIItem Leaderboard(Transform parent)
        {
            var item = Add<LeaderboardGUIItem>(Go("Leaderboard", parent));
            var t = item.transform;
            item.FacebookLoginButton = Button(t, "facebookLogin", item, "facebookLogin_ButtonClick");
            item.FacebookLoginLabel = Label(item.FacebookLoginButton.transform, "FacebookLoginLabel", "Login");
            item.InviteFriendsButton = Button(t, "inviteFriends", item, "inviteFriends_ButtonClick", "Invite");
            // Hidden until UpdateLeaderboard finds credentials and a live session: without them
            // only the login button shows.
            item.InviteFriendsButton.gameObject.SetActive(false);
            item.SortedLeaderboardEntries = Enumerable.Range(1, 4).Select(i =>
            {
                var entry = Add<LeaderboardGUIEntry>(Go("LeaderboardEntry" + i, t));
                entry.PlayerImageTexture = Texture(entry.transform, "PlayerImageTexture");
                entry.PlayerPositionLabel = Label(entry.transform, "PlayerPositionLabel");
                entry.PlayerNameLabel = Label(entry.transform, "PlayerNameLabel");
                entry.PlayerScoreLabel = Label(entry.transform, "PlayerScoreLabel");
                return entry;
            }).ToArray();
            return item;
        }

        private static GameObject PausePanel()
        {
            var go = Panel("Pause");
            var gui = Add<PauseGUI>(go);
            var t = go.transform;
            gui.HighScoreLabel = Label(t, "HighScoreLabel");
            gui.LastScoreLabel = Label(t, "LastScoreLabel");
            gui.LeaderboardGuiItem = Leaderboard(t);
            gui.LeaderboardsScopeButton = Button(t, "LeaderboardsScopeButton", null, null, "Friends");
            gui.ShareButton = Button(t, "ShareButton", null, null, "Share");
            gui.MusicDisabledToggle = Toggle(t, "MusicDisabledToggle", gui, "toggleValueChanged");
            gui.SfxDisabledToggle = Toggle(t, "SfxDisabledToggle", gui, "toggleValueChanged");
            Button(t, "pause", gui, "pause_ButtonClick", "Resume");
            Button(t, "startGame", gui, "startGame_ButtonClick", "Restart");
            Button(t, "mainMenu", gui, "mainMenu_ButtonClick", "Main menu");
            return Prefab(go);
        }

        private static GameObject GameFinishedPanel()
        {
            var go = Panel("GameFinished");
            var gui = Add<GameFinishedGUI>(go);
            var t = go.transform;
            gui.TitleLabel = Label(t, "TitleLabel");
            gui.HighScoreLabel = Label(t, "HighScoreLabel");
            gui.LastScoreLabel = Label(t, "LastScoreLabel");
            gui.LeaderboardGuiItem = Leaderboard(t);
            gui.LeaderboardsScopeButton = Button(t, "LeaderboardsScopeButton", null, null, "Friends");
            gui.ShareButton = Button(t, "ShareButton", null, null, "Share");
            var relics = Button(t, "relicStore", gui, "relicStore_ButtonClick");
            var relicsLabel = Label(relics.transform, "RelicsLabel", "Relics");
            gui.PowerupsTweenColor = Add<TweenColor>(relicsLabel.gameObject);
            gui.PowerupsTweenColor.from = Color.white;
            gui.PowerupsTweenColor.to = Color.yellow;
            Button(t, "backToMainMenu", gui, "backToMainMenu_ButtonClick", "Main menu");
            var play = Button(t, "startGame", gui, "startGame_ButtonClick");
            gui.PlayButtonLabel = Label(play.transform, "PlayButtonLabel");
            return Prefab(go);
        }

        private static T Modal<T>(string name, out Transform t) where T : ModalGUIController
        {
            var go = Panel(name);
            var modal = Add<T>(go);
            t = go.transform;
            modal.CloseButton = Button(t, "CloseButton", null, null, "X");
            return modal;
        }

        private static ModalGUIController RelicStoreModal()
        {
            Transform t;
            var modal = Modal<RelicStoreModalGUI>("RelicStore", out t);
            modal.PowerupGrid = Add<UIGrid>(Go("PowerupGrid", t));
            var item = Add<PowerupGUIItem>(Go("PowerupItem", modal.PowerupGrid.transform, false));
            Clickable(item.gameObject, item, "powerup_ButtonClick");
            item.BackgroundTexture = Add<UI2DSprite>(item.gameObject);
            item.PowerupIconTexture = Texture(item.transform, "PowerupIconTexture");
            item.ProductLabel = Label(item.transform, "ProductLabel");
            item.ProductDescriptionLabel = Label(item.transform, "ProductDescriptionLabel");
            item.StatusLabel = Label(item.transform, "StatusLabel");
            item.StatusLabel.gameObject.SetActive(false);
            item.CostContainer = Add<UIWidget>(Go("CostContainer", item.transform));
            item.CoinSprite = Sprite2D(item.CostContainer.transform, "CoinSprite");
            item.CallToActionLabel = Label(item.CostContainer.transform, "CallToActionLabel");
            item.CostLabel = Label(item.CostContainer.transform, "CostLabel");
            modal.BasePowerupItem = item;
            Button(t, "getCoins", modal, "getCoins_ButtonClick", "Get coins");
            modal.RestorePurchasesButton = Button(t, "restorePurchases", modal, "restorePurchases_ButtonClick", "Restore");
            Prefab(modal.gameObject);
            return modal;
        }

        private static ModalGUIController RelicConfirmationModal()
        {
            var go = Panel("RelicConfirmation");
            var modal = Add<RelicConfirmationModalGUI>(go);
            var t = go.transform;
            modal.TitleLabel = Label(t, "TitleLabel");
            modal.RelicIcon = Texture(t, "RelicIcon");
            modal.DescriptionLabel = Label(t, "DescriptionLabel");
            modal.PriceLabel = Label(t, "PriceLabel");
            Button(t, "confirmPurchase", modal, "confirmPurchase_ButtonClick", "Buy");
            Button(t, "cancelPurchase", modal, "cancelPurchase_ButtonClick", "Cancel");
            Prefab(go);
            return modal;
        }

        private static ModalGUIController PlayerDataConflictModal()
        {
            Transform t;
            var modal = Modal<PlayerDataConflictModalGUI>("PlayerDataConflict", out t);
            modal.LocalToggle = Toggle(t, "LocalToggle", null, null, 1);
            modal.OnlineToggle = Toggle(t, "OnlineToggle", null, null, 1);
            modal.OnlineToggle.value = true;
            modal.LocalSaveDate = Label(t, "LocalSaveDate");
            modal.LocalScore = Label(t, "LocalScore");
            modal.LocalCoins = Label(t, "LocalCoins");
            modal.OnlineSaveDate = Label(t, "OnlineSaveDate");
            modal.OnlineScore = Label(t, "OnlineScore");
            modal.OnlineCoins = Label(t, "OnlineCoins");
            Prefab(modal.gameObject);
            return modal;
        }

        private static ModalGUIController TutorialModal()
        {
            Transform t;
            var modal = Modal<TutorialModalGUI>("Tutorial", out t);
            Label(t, "TutorialLabel", "Swipe from the Pope to throw holy fire at the enemies.");
            Prefab(modal.gameObject);
            return modal;
        }

        private static ModalGUIController CoinStoreModal()
        {
            Transform t;
            var modal = Modal<CoinStoreModalGUI>("CoinStore", out t);
            modal.CoinPackageGrid = Add<UIGrid>(Go("CoinPackageGrid", t));
            var item = Add<CoinPackageGUIItem>(Go("CoinPackageItem", modal.CoinPackageGrid.transform, false));
            Clickable(item.gameObject, item, "coinPackage_ButtonClick");
            item.ProductLabel = Label(item.transform, "ProductLabel");
            item.ProductDescriptionLabel = Label(item.transform, "ProductDescriptionLabel");
            item.CostLabel = Label(item.transform, "CostLabel");
            modal.BaseCoinPackageItem = item;
            Button(t, "watchVideo", modal, "watchVideo_ButtonClick", Language.Get("CoinStore_WatchVideo"));
            Prefab(modal.gameObject);
            return modal;
        }

        private static Transform[] BuildWorld(Game game)
        {
            var camera = Go("Main Camera");
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 0, -10);
            Add<Camera>(camera);
            Add<CameraShake>(camera);
            var spawnPoints = Go("SpawnPoints");

            var config = game.GameConfiguration;
            config.DefaultCharacterPrefab = Character();
            config.DefaultShotPrefab = Shot("Shot");
            config.DefaultFlamePrefab = Shot("Flame");
            config.DefaultCoinPrefab = Coin();
            var death = Particle("DeathParticle");
            var enemies = game.EnemyConfiguration;
            enemies.NormalEnemyPrefab = Enemy("NormalEnemy", 1, 0.5f, death);
            enemies.SpeedyEnemyPrefab = Enemy("SpeedyEnemy", 1, 0.9f, death);
            enemies.FatEnemyPrefab = Enemy("FatEnemy", 3, 0.35f, death);
            config.DefaultEnemyPrefab = enemies.NormalEnemyPrefab;
            config.SpawnGroups = new[]
            {
                new EnemySpawnGroup { EnemyPrefab = enemies.NormalEnemyPrefab },
                new EnemySpawnGroup { EnemyPrefab = enemies.SpeedyEnemyPrefab, EnemyAmount = 2, TargetPope = false, MinimumScore = 10 },
                new EnemySpawnGroup { EnemyPrefab = enemies.FatEnemyPrefab, MinimumScore = 20 }
            };

            var powerupParticle = Particle("PowerupParticle");
            foreach (var powerup in game.ProductsConfiguration.PowerupObjects.Where(p => p.Instantiable))
            {
                var pickup = WorldSprite("Powerup_" + powerup.CurrentPowerupKind);
                Add<PowerupPickup>(pickup).PowerupObject = powerup;
                Add<CircleCollider2D>(pickup).isTrigger = true;
                var spin = Add<AnimateTransform>(pickup);
                spin.AnimateRotation = true;
                spin.RotationPerSecond = 90;
                powerup.Prefab = Prefab(pickup);
                powerup.PowerupSpawnParticle = powerupParticle;
                powerup.PowerupHitParticle = powerupParticle;
            }

            // Spawn points around the character, inside the camera's view (5 high, 2.81 wide each side).
            return Enumerable.Range(0, 8).Select(i =>
            {
                var angle = i * Mathf.PI / 4;
                var point = Go("SpawnPoint" + i, spawnPoints.transform);
                point.transform.position = new Vector3(Mathf.Cos(angle) * 2.5f, Mathf.Sin(angle) * 4.5f, 0);
                return point.transform;
            }).ToArray();
        }

        private static GameObject Character()
        {
            var pope = WorldSprite("Pope");
            var controller = Add<PopeCharacterController>(pope);
            Add<CircleCollider2D>(pope).radius = 0.4f;
            Add<Rigidbody2D>(pope).isKinematic = true;
            var censerGo = WorldSprite("Censer", pope.transform);
            var censer = Add<CenserScript>(censerGo);
            censer.SpriteRenderer = censerGo.GetComponent<SpriteRenderer>();
            censer.GaugeFullParticleSystem = Add<ParticleSystem>(Go("GaugeFullParticles", censerGo.transform));
            censer.ShotDirectionCueSpriteRenderer = WorldSprite("ShotDirectionCue", censerGo.transform).GetComponent<SpriteRenderer>();
            censer.ShotDirectionCueSpriteRenderer.enabled = false;
            controller.Censer = censer;
            return Prefab(pope);
        }

        private static GameObject Shot(string name)
        {
            var go = Go(name);
            var shot = Add<ShotScript>(go);
            Add<Rigidbody2D>(go).isKinematic = true;
            var collider = Add<CircleCollider2D>(go);
            collider.radius = 0.15f;
            collider.isTrigger = true;
            shot.DefaultShotSpriteRenderer = WorldSprite("DefaultShotSprite", go.transform).GetComponent<SpriteRenderer>();
            shot.BounceShotSpriteRenderer = WorldSprite("BounceShotSprite", go.transform).GetComponent<SpriteRenderer>();
            shot.BounceShotSpriteRenderer.enabled = false;
            return Prefab(go);
        }

        private static GameObject Coin()
        {
            var go = WorldSprite("Coin");
            var coin = Add<CoinScript>(go);
            coin.Value = 1;
            coin.ParticleHit = Particle("CoinParticle");
            Add<CircleCollider2D>(go).isTrigger = true;
            var spin = Add<AnimateTransform>(go);
            spin.AnimateYRotation = true;
            spin.YRotationPerSecond = 180;
            return Prefab(go);
        }

        private static GameObject Enemy(string name, int hitPoints, float walkSpeed, GameObject death)
        {
            var go = Go(name);
            var enemy = Add<BaseEnemy>(go);
            Add<Rigidbody2D>(go).isKinematic = true;
            Add<CircleCollider2D>(go).radius = 0.35f;
            var body = WorldSprite("Body", go.transform);
            Add<Animator>(body);
            Add<TriggerAnimationEvents>(body);
            Set(enemy, "_spriteRenderer", body.GetComponent<SpriteRenderer>());
            Set(enemy, "_hitPointsTotal", hitPoints);
            Set(enemy, "_walkSpeed", walkSpeed);
            enemy.ParticleDeath = death;
            enemy.AudioDamage = "EnemyHit";
            return Prefab(go);
        }
    }
}
