using Assets.BrateVex.Scripts.Billing;
using UnityEngine;

namespace Assets.aaaGame.Scripts.GUI.GUIItems
{
    public class CoinPackageGUIItem : MonoBehaviour
    {
        public CoinPackageObject CurrentCoinPackage;
        public UILabel ProductLabel;
        public UILabel ProductDescriptionLabel;
        public UILabel CostLabel;

        /// <summary>
        /// Clones this template tile beside it, named after the package; the template itself stays
        /// as the source for every clone.
        /// </summary>
        public CoinPackageGUIItem InstantiateCoinPackageItem(CoinPackageObject coinPackage)
        {
            var coinPackageGuiObject = Instantiate(gameObject);
            var coinPackageGuiItem = coinPackageGuiObject.GetComponent<CoinPackageGUIItem>();

            coinPackageGuiItem.CurrentCoinPackage = coinPackage;
            coinPackageGuiObject.name = coinPackage.PackageID;

            coinPackageGuiObject.SetActive(true);

            coinPackageGuiObject.transform.parent = transform.parent;
            coinPackageGuiObject.transform.localPosition = Vector3.zero;
            coinPackageGuiObject.transform.localScale = Vector3.one;

            // With an IAPProduct the name comes from the store as given; without one it is a
            // localisation key.
            coinPackageGuiItem.ProductLabel.text = coinPackage.IAPProduct != null ? coinPackage.Name : Language.Get(coinPackage.Name);
            coinPackageGuiItem.ProductDescriptionLabel.text = coinPackage.GetDescription();
            coinPackageGuiItem.CostLabel.text = coinPackage.Price;

            return coinPackageGuiItem;
        }

        public void coinPackage_ButtonClick()
        {
            BillingController.Instance.Purchase(CurrentCoinPackage);
        }
    }
}
