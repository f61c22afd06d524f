using System;
using Assets.aaaGame.Scripts.GUI;
using Assets.BrateVex.Scripts.Infra;
using Assets.aaaGame.Scripts.Infra.Products;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Assets.BrateVex.Scripts.Billing
{
    /// <summary>
    /// Singleton that registers products from ProductsConfiguration with Unity IAP, links the store
    /// products back to the config objects and grants the rewards. It also handles coin-priced
    /// powerup upgrades in BuyPowerup.
    /// </summary>
    public class BillingController : SingletonMonoBehaviour<BillingController>,IStoreListener
    {
        #region Static

        public const string RefreshCoinsEvent = "onCoinAmountChanged";
        public const string RefreshPowerupsEvent = "refreshAvailablePowerups";

        public const string AndroidLicenseKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

        public static void RefreshCoinsGUI()
        {
            // BroadcastMessage reaches PanelController and all its children. DontRequireReceiver
            // means no error is raised when nothing handles the event.
            PanelController.Instance.BroadcastMessage(RefreshCoinsEvent, SendMessageOptions.DontRequireReceiver);
        }

        public static void RefreshPowerupsGUI()
        {
            PanelController.Instance.BroadcastMessage(RefreshPowerupsEvent, SendMessageOptions.DontRequireReceiver);
        }


        #endregion
// Unity IAP objects 
        private IStoreController _storeController;
        private IAppleExtensions _appleExtensions;

        private bool _purchaseInProgress;
        private bool _powerupPurchaseInProgress;

        public bool PurchaseInProgress
        {
            get { return _purchaseInProgress; }
        }

        protected override void Awake()
        {
            base.Awake();
            var module = StandardPurchasingModule.Instance();
            var builder = ConfigurationBuilder.Instance(module);
            builder.Configure<IGooglePlayConfiguration>().SetPublicKey(AndroidLicenseKey);

            // Add HardCurrency Support
            for (int i = 0; i < Game.Instance.ProductsConfiguration.PowerupObjects.Length; i++)
            {
                var powerupObject = Game.Instance.ProductsConfiguration.PowerupObjects[i];
                if (powerupObject.IsHardCurrencyItem)
                {
                    // Only hard-currency powerups are sold through the store. NonConsumable lets
                    // the store keep ownership so a restore can return it, while the coin packages
                    // below are Consumable and can be bought repeatedly.
                    builder.AddProduct(powerupObject.PackageID, ProductType.NonConsumable);
                }
            }

            // Add Coin Packages
            for (int i = 0; i < Game.Instance.ProductsConfiguration.CoinPackages.Length; i++)
            {
                builder.AddProduct(Game.Instance.ProductsConfiguration.CoinPackages[i].PackageID, ProductType.Consumable);
            }

            // Every product must be added to the builder before this call. Initialization finishes
            // later in OnInitialized or OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }


        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _storeController = controller;
            _appleExtensions = extensions.GetExtension<IAppleExtensions>();
            var availableItems = new System.Text.StringBuilder("Available items:\n");
            // Search for PowerupObjects StoreItems
            for (int i = 0; i < controller.products.all.Length; i++)
            {
                // Products that are unavailable are skipped, so their config objects keep whatever
                // IAPProduct they already had. IDs are compared ignoring case, and every config
                // entry with the same ID is linked.
                Product product = controller.products.all[i];
                    
                // Skip items that are unavailable
                if (!product.availableToPurchase)
                    continue;
                    
                availableItems.AppendLine(string.Format("{0} - {1} - {2} - {3} - {4}",
                    product.metadata.localizedTitle,
                    product.metadata.localizedDescription,
                    product.metadata.isoCurrencyCode,
                    product.metadata.localizedPrice,
                    product.metadata.localizedPriceString));

                // Search for PowerupObjects StoreItems
                for (int j = 0; j < Game.Instance.ProductsConfiguration.PowerupObjects.Length; j++)
                {
                    PowerupObject powerupObject = Game.Instance.ProductsConfiguration.PowerupObjects[j];

                    // Make sure its a HardCurrency Item
                    if (!powerupObject.IsHardCurrencyItem) continue;
                    // Make sure it matches the same ID
                    if (!powerupObject.PackageID.Equals(product.definition.id, StringComparison.OrdinalIgnoreCase))
                        continue;
                    // assign the IAPProduct to the powerupObject
                    powerupObject.IAPProduct = product;
                }

                // Search for CoinPackageObject StoreItems
                for (int j = 0; j < Game.Instance.ProductsConfiguration.CoinPackages.Length; j++)
                {
                    CoinPackageObject coinPackage = Game.Instance.ProductsConfiguration.CoinPackages[j];

                    // Make sure it matches the same ID
                    if (!coinPackage.PackageID.Equals(product.definition.id, StringComparison.OrdinalIgnoreCase))
                        continue;
                    // assign the IAPProduct to the coinPackage
                    coinPackage.IAPProduct = product;
                }
            }

            Debug.Log(availableItems.ToString());

            // Runs after linking so the powerup GUI sees the store products.
            RefreshPowerupsGUI();
                
        }


        /// <summary>
        /// After any failure, _storeController and _appleExtensions stay null, so Purchase and
        /// RestoreTransactions cannot be used. Reasons not listed below get only the first log
        /// line.
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log("Billing failed to initialize!");
            switch (error)
            {
                case InitializationFailureReason.AppNotKnown:
                    Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
                    break;
                case InitializationFailureReason.PurchasingUnavailable:
                    // Ask the user if billing is disabled in device settings.
                    Debug.Log("Billing disabled!");
                    break;
                case InitializationFailureReason.NoProductsAvailable:
                    // Developer configuration error; check product metadata.
                    Debug.Log("No products available for purchase!");
                    break;
            }
        }


        // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
        // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
        public void RestoreTransactions()
        {
            // Needs OnInitialized to have run, since _appleExtensions is assigned there.
            _appleExtensions.RestoreTransactions(OnTransactionsRestored);
        }
        private void OnTransactionsRestored(bool success)
        {
            Debug.LogFormat("Transactions restored = {0}", success);
            AudioController.Play("BuyItem");
        }

        // Purchasing has succeeded initiating. Show waiting indicator here if necessary.
        private void OnDeferred(Product item)
        {
            Debug.Log("Purchase deferred: " + item.definition.id);
        }



        /// <summary>
        /// Only one store purchase may be pending at a time. The flag is set before
        /// InitiatePurchase and cleared only in ProcessPurchase or OnPurchaseFailed. The loading
        /// state is also reset only there.
        /// </summary>
        public void Purchase(BaseProduct baseProduct)
        {
            if (_purchaseInProgress)
            {
                PanelController.Instance.ShowDialog(Language.Get("Billing_PurchaseAlreadyInProgress"),
                        Language.Get("Misc_Ok"));
                return;
            }
            _purchaseInProgress = true;

            Debug.LogFormat("Initializing Purchase: {0}", baseProduct.PackageID);
            Handheld.StartActivityIndicator();
            PanelController.Instance.LoadingController.SetLoadingState(true);
            AnalyticsController.Instance.TrackPurchaseStart(baseProduct);
            Debug.LogFormat("_storeController.InitiatePurchase({0})", baseProduct.PackageID);
            // Precondition: OnInitialized has run, since _storeController is only assigned there.
            // The outcome arrives later through ProcessPurchase or OnPurchaseFailed.
            _storeController.InitiatePurchase(baseProduct.PackageID);
        }




        /// <summary>
        /// Unity IAP calls this for every successful transaction, including ones left unfinished
        /// from an earlier session, so it may run with no Purchase call pending. The in-progress
        /// flag is cleared either way. A product ID that matches both a powerup and a coin package
        /// grants both rewards, and the reported category is the one from the last match.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            // The primary unity codeless IAP callback, where you should unlock items, etc
            Debug.LogFormat("Purchase OK: {0}. Receipt: {1}", e.purchasedProduct.definition.id, e.purchasedProduct.receipt);
            _purchaseInProgress = false;


            // Stays empty when no configured product matches; analytics is still reported with the
            // empty value.
            string powerupCategory = string.Empty;
            // Scan PowerupObjects for matching ItemID
            for (int i = 0; i < Game.Instance.ProductsConfiguration.PowerupObjects.Length; i++)
            {
                PowerupObject powerupObject = Game.Instance.ProductsConfiguration.PowerupObjects[i];
                    
                // Is it OK to purchase using hard currency
                if (!powerupObject.IsHardCurrencyItem) continue;
                
                // ID is different , skip 
                if (!powerupObject.PackageID.Equals(e.purchasedProduct.definition.id, StringComparison.OrdinalIgnoreCase)) continue;

                // assign the local iap object
                powerupObject.IAPProduct = e.purchasedProduct;
                    
                // Grab item Category to Report Purchase 
                powerupCategory = powerupObject.GetCategory();
                    
                // Process in-game rewards
                PowerupIAPurchaseSuccesful(powerupObject);
            }

            // Scan for matching Coins on Packages
            for (int i = 0; i < Game.Instance.ProductsConfiguration.CoinPackages.Length; i++)
            {
                CoinPackageObject coinPackage = Game.Instance.ProductsConfiguration.CoinPackages[i];

                // ID is different , skip 
                if (!coinPackage.PackageID.Equals(e.purchasedProduct.definition.id, StringComparison.OrdinalIgnoreCase)) continue;

                // Grab item Category to Report Purchase 
                powerupCategory = coinPackage.GetCategory();

                // apply the in-game rewards
                CoinPurchaseSuccesful(coinPackage);
            }


            // Report Purchase to Analytics server
            AnalyticsController.Instance.TrackBusinessEvent(e.purchasedProduct.metadata.isoCurrencyCode, e.purchasedProduct.metadata.localizedPrice, powerupCategory, e.purchasedProduct.definition.id, null, e.purchasedProduct.receipt, e.purchasedProduct.transactionID);

            // Reset UI
            Handheld.StopActivityIndicator();
            PanelController.Instance.LoadingController.SetLoadingState(false);

            // Complete tells the store this transaction is finished and will not be delivered
            // again, so the rewards above must already be applied and saved by this point.
            return PurchaseProcessingResult.Complete;
        }
        public void OnPurchaseFailed(Product item, PurchaseFailureReason purchaseFailureReason)
        {
            // A product purchase attempt did not succeed. Check failureReason for more detail
            Debug.LogFormat("Purchase failed!");
            _purchaseInProgress = false;
              
            // Reset UI
            Handheld.StopActivityIndicator();
            PanelController.Instance.LoadingController.SetLoadingState(false);

            Debug.LogFormat("[{0}] Purchase failed: {1}", item.definition.id, purchaseFailureReason);
        }


        #region Purchase Success Helpers
        /// <summary>
        /// Adds CoinAmount to the balance and then saves, e.g. 300 coins plus a 1000-coin package
        /// gives 1300. This runs once per package whose ID matches.
        /// </summary>
        private void CoinPurchaseSuccesful(CoinPackageObject coinPackage)
        {
            // add coins to current player
            Game.Instance.CurrentPlayerData.Coins += coinPackage.CoinAmount;

            // Update Coins GUI
            PanelController.Instance.BroadcastMessage(RefreshCoinsEvent, SendMessageOptions.DontRequireReceiver);

            // Show confirmation dialog
            PanelController.Instance.ShowDialog(string.Format(Language.Get("Dialog_GotCoins"), coinPackage.CoinAmount),
                        Language.Get("Misc_Ok"));

            // Save player data
            Game.Instance.CurrentPlayerData.SaveData();

            // play purchase sfx
            AudioController.Play("BuyItem");
        }
        /// <summary>
        /// The powerup itself is not changed here; only the save and the sound follow a store
        /// purchase.
        /// </summary>
        private void PowerupIAPurchaseSuccesful(PowerupObject targetPowerupObject)
        {
            // Save player data
            Game.Instance.CurrentPlayerData.SaveData();

            // play purchase sfx
            AudioController.Play("BuyItem");
        }
        #endregion
     

        public bool PowerupPurchaseInProgress
        {
            get { return _powerupPurchaseInProgress; }
        }
        /// <summary>
        /// Hard-currency powerups go through the store and return at once. All other powerups are
        /// paid in coins after a confirmation window.
        /// </summary>
        public System.Collections.IEnumerator BuyPowerup(PowerupObject targetPowerupObject)
        {
            // IAP Powerup purchase checking
            if (targetPowerupObject.IsHardCurrencyItem)
            {
                Purchase(targetPowerupObject);
                yield break;
            }

            // Up Current Rank to Get Next Price
            int currentPrice = targetPowerupObject.PricePerRank[targetPowerupObject.CurrentPowerupRank + 1];

            // The price is for the next rank: at rank 2 it reads PricePerRank[3], so PricePerRank
            // needs an entry at CurrentPowerupRank + 1. Coins are checked here, before
            // confirmation, and are deducted only after the player confirms.
            if (Game.Instance.CurrentPlayerData.Coins < currentPrice)
            {
                Debug.LogError(string.Format("Error on Powerup Purchase: Cost = {0}; Player Coins = {1}. Aborting..",
                    currentPrice, Game.Instance.CurrentPlayerData.Coins));
                PanelController.Instance.ShowDialog(Language.Get("Dialog_NotEnoughCoins"),
                    Language.Get("Misc_Ok"));
                yield break;
            }
            // This is true only while the confirmation window is open. It is cleared whether the
            // player confirms or cancels.
            _powerupPurchaseInProgress = true;
            // show the confirmation pop-up window
            GameStateMachine.Instance.CurrentState.ShowModalWindow(typeof(RelicConfirmationModalGUI));
            // The cast requires the modal opened just above to be the active one; an active modal
            // of any other type throws InvalidCastException.
            var
                relicConfirmationGUI =
                    (RelicConfirmationModalGUI) GameStateMachine.Instance.CurrentState.ActiveModalGui;
            relicConfirmationGUI.SetTargetPowerup(targetPowerupObject);
            while (!relicConfirmationGUI.CurrentConfirmationFuture.IsFinished) yield return null;
            _powerupPurchaseInProgress = false;

            // if cancel, return
            if (!relicConfirmationGUI.CurrentConfirmationFuture.Value)
            {
                Debug.Log("Purchase cancelled!");
                yield break;
            }

            // consume money
            Game.Instance.CurrentPlayerData.Coins -= currentPrice;

                // upgrade powerup rank
            targetPowerupObject.CurrentPowerupRank++;

            // play purchase sfx
            AudioController.Play("BuyItem");

            // Save player data
            Game.Instance.CurrentPlayerData.SaveData();

            // Coin and Powerup bar refresh GUI
            RefreshCoinsGUI();
            RefreshPowerupsGUI();

            Debug.Log("Purchase completed!");
        }



    }

}
