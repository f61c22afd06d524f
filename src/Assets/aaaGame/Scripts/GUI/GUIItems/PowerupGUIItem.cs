/*
 * Builds shop cards for one powerup by cloning the card this component sits on, so that object
 * acts as a template and each call adds sibling cards under its parent. A non-empty PackageID
 * marks a hard-currency product, which gets a single bought or available card. Otherwise the
 * powerup is rank-based and may get one card for the owned rank and one for the next rank. The
 * clone's CurrentPowerupObject is assigned before its SetBaseData or SetBaseHardCurrencyData runs,
 * because both read it.
 */
using Assets.BrateVex.Scripts.Ads;
using Assets.BrateVex.Scripts.Billing;
using Assets.BrateVex.Scripts.Infra;
using UnityEngine;

namespace Assets.aaaGame.Scripts.GUI.GUIItems
{
    public class PowerupGUIItem : MonoBehaviour
    {
        public PowerupObject CurrentPowerupObject;
        public UI2DSprite BackgroundTexture;
        public UITexture PowerupIconTexture;
        public UILabel ProductLabel;
        public UILabel ProductDescriptionLabel;
		public UILabel StatusLabel;

        [Header("Cost Container Items")]
        public UIWidget CostContainer;
		public UI2DSprite CoinSprite;
        public UILabel CallToActionLabel;
        public UILabel CostLabel;

        [Header("Color used as tint")]
        public Color AvailableColor = new Color(1, 0.785f, 0.396f);
        public Color BoughtColor = new Color(0, 1, 0.255f);
        
        #region Details On Selected Item
        public void InstantiatePowerupItem(PowerupObject currentPowerupObject)
        {
            var isHardCurrency = !string.IsNullOrEmpty(currentPowerupObject.PackageID);
            if (isHardCurrency)
            {
                if (currentPowerupObject.Purchased)
                {
                    var boughtPowerupGuiItem = ConfigurePurchasedItem(currentPowerupObject);

                    // The leading digit of each clone's name differs per case: 0 is available
                    // hard-currency, 1 is an available upgrade, 2 is bought hard-currency and 3 is
                    // a bought rank.
                    boughtPowerupGuiItem.gameObject.name = string.Format("2_bought_{0}_rank{1}", currentPowerupObject.Name,
						currentPowerupObject.CurrentPowerupRank);

                    boughtPowerupGuiItem.SetBaseHardCurrencyData();
                    return;
                }
                
                var availablePowerupGuiItem = ConfigureAvailableItem(currentPowerupObject);
				availablePowerupGuiItem.gameObject.name = string.Format("0_available_{0}_rank{1}", currentPowerupObject.Name, currentPowerupObject.CurrentPowerupRank);
                availablePowerupGuiItem.SetBaseHardCurrencyData();
                return;
            }
            
            // A rank below zero means nothing is owned, so no bought card is made. With three
            // prices, rank -1 gives only an available "Lvl 1" card. Rank 0 gives a bought "Lvl 1"
            // and an available "Lvl 2". Rank 2 gives only a bought "Lvl 3", because upgradeRank 3
            // is not below 3.
            if (currentPowerupObject.CurrentPowerupRank >= 0)
            {
                var boughtPowerupGuiItem = ConfigurePurchasedItem(currentPowerupObject);

                boughtPowerupGuiItem.name = string.Format("3_bought_{0}_rank{1}"
                    , currentPowerupObject.Name, currentPowerupObject.CurrentPowerupRank);

                boughtPowerupGuiItem.SetBaseData(currentPowerupObject.CurrentPowerupRank);
            }

            var upgradeRank = currentPowerupObject.CurrentPowerupRank + 1;
            if (upgradeRank < currentPowerupObject.PricePerRank.Length)
            {
                var availablePowerupGuiItem = ConfigureAvailableItem(currentPowerupObject);

                availablePowerupGuiItem.name = string.Format("1_available_{0}_rank{1}"
                    , currentPowerupObject.Name, upgradeRank);

                availablePowerupGuiItem.SetBaseData(upgradeRank);
            }
        }

        /// <summary>
        /// Clones the template, tints it with AvailableColor and adds a press-scale effect. The
        /// call-to-action text is the update text when some rank is owned and the purchase text
        /// otherwise.
        /// </summary>
        private PowerupGUIItem ConfigureAvailableItem(PowerupObject currentPowerupObject)
        {
            var availablePowerupGuiObject = Instantiate(gameObject);
            var availablePowerupGuiItem = availablePowerupGuiObject.GetComponent<PowerupGUIItem>();

            availablePowerupGuiItem.CurrentPowerupObject = currentPowerupObject;
            availablePowerupGuiItem.BackgroundTexture.color = AvailableColor;

            // Activating the clone here lets it show even when the template object is inactive.
            availablePowerupGuiObject.SetActive(true);

            // Assigning transform.parent keeps the world position and scale, so local position and
            // scale are reset right after.
            availablePowerupGuiObject.transform.parent = transform.parent;
            availablePowerupGuiObject.transform.localPosition = Vector3.zero;
            availablePowerupGuiObject.transform.localScale = Vector3.one;
            availablePowerupGuiObject.AddComponent<UIButtonScale>();

            if(currentPowerupObject.CurrentPowerupRank >= 0)
                availablePowerupGuiItem.CallToActionLabel.text = Language.Get("Powerup_General_UpdateCall");
            else
                availablePowerupGuiItem.CallToActionLabel.text = Language.Get("Powerup_General_PurchaseCall");

            return availablePowerupGuiItem;
        }

        /// <summary>
        /// Clones the template like ConfigureAvailableItem, but makes the card non-interactive: the
        /// cost area is hidden, the button and click-sound components are removed, and the status
        /// label shows the obtained text.
        /// </summary>
        private PowerupGUIItem ConfigurePurchasedItem(PowerupObject currentPowerupObject)
        {
            var boughtPowerupGuiObject = Instantiate(gameObject);
            var boughtPowerupGuiItem = boughtPowerupGuiObject.GetComponent<PowerupGUIItem>();

            boughtPowerupGuiItem.CurrentPowerupObject = currentPowerupObject;
            boughtPowerupGuiItem.BackgroundTexture.color = BoughtColor;

            boughtPowerupGuiItem.CostContainer.gameObject.SetActive(false);
            // Destroy takes effect at the end of the frame, so these components still exist for
            // the rest of this frame.
            Destroy(boughtPowerupGuiItem.GetComponent<UIButton>());
            Destroy(boughtPowerupGuiItem.GetComponent<CustomUIPlaySound>());

            boughtPowerupGuiObject.SetActive(true);

            boughtPowerupGuiObject.transform.parent = transform.parent;
            boughtPowerupGuiObject.transform.localPosition = Vector3.zero;
            boughtPowerupGuiObject.transform.localScale = Vector3.one;

            boughtPowerupGuiItem.StatusLabel.gameObject.SetActive(true);
            boughtPowerupGuiItem.StatusLabel.text = Language.Get("Powerup_General_ObtainedCall");

            return boughtPowerupGuiItem;
        }

        /// <summary>
        /// Takes a zero-based rank index. The title shows index + 1, so index 0 reads "Lvl 1", and
        /// the price comes from PricePerRank at that index, which must be in range.
        /// </summary>
        protected void SetBaseData(int targetRankIndex, bool purchased = false)
        {
            ProductLabel.text = string.Format("{0} Lvl {1}", Language.Get(CurrentPowerupObject.Name), targetRankIndex + 1);

            ProductDescriptionLabel.text = CurrentPowerupObject.GetDescription(targetRankIndex);
            CostLabel.text = CurrentPowerupObject.PricePerRank[targetRankIndex].ToString();
            PowerupIconTexture.mainTexture = CurrentPowerupObject.Icon;
            
            AdjustPowerupIconSize();
        }

        /// <summary>
        /// When IAPProduct is set, Name and BaseDescription are shown as they are; otherwise they
        /// are used as localization keys. The price is shown as a string, and the coin sprite is
        /// hidden.
        /// </summary>
        protected void SetBaseHardCurrencyData(bool purchased = false)
        {
            ProductLabel.text = CurrentPowerupObject.IAPProduct != null ? CurrentPowerupObject.Name : Language.Get(CurrentPowerupObject.Name);

            ProductDescriptionLabel.text = CurrentPowerupObject.IAPProduct != null ? CurrentPowerupObject.BaseDescription : Language.Get(CurrentPowerupObject.BaseDescription);

            CostLabel.text = CurrentPowerupObject.Price;
			CoinSprite.gameObject.SetActive(false);

            PowerupIconTexture.mainTexture = CurrentPowerupObject.Icon;

            if (!purchased)
            {
                // Without a verified connection, and always in the editor, the button is disabled.
                // The texts then fall back to the localized keys, with a no-connection message in
                // place of the price.
                if (InternetReachabilityVerifier.Instance.status != InternetReachabilityVerifier.Status.NetVerified
                    || Application.isEditor)
                {
                    var button = GetComponent<UIButton>();
                    button.isEnabled = false;

                    ProductLabel.text = Language.Get(CurrentPowerupObject.Name);
                    ProductDescriptionLabel.text = Language.Get(CurrentPowerupObject.BaseDescription);
                    CostLabel.text = Language.Get("Error_NoConnectionAtProductItem");
                }
            }

            AdjustPowerupIconSize();
        }

        /// <summary>
        /// Resets the icon to its native pixel size with a free aspect. Only the coin-doubler icon
        /// is then widened by half, for example from 100 to 150, with its height following the
        /// width.
        /// </summary>
        private void AdjustPowerupIconSize()
        {
            PowerupIconTexture.keepAspectRatio = UIWidget.AspectRatioSource.Free;
            PowerupIconTexture.MakePixelPerfect();

            if (CurrentPowerupObject.CurrentPowerupKind == PowerupObject.PowerupKind.CoinDoubler)
            {
                PowerupIconTexture.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
                PowerupIconTexture.width = Mathf.RoundToInt(PowerupIconTexture.width * 1.5f);
            }
        }
        #endregion

        #region Clicked Button

        public void powerup_ButtonClick()
        {
            // The purchase coroutine runs on this card, so Unity stops it if the card is disabled
            // or destroyed.
            StartCoroutine(BillingController.Instance.BuyPowerup(CurrentPowerupObject));
        }
        #endregion
    }
}
