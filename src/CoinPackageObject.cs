/*
 * Coin-pack product that adds an amount and display tags, and builds its description by formatting
 * the amount into BaseDescription.
 */
using UnityEngine;
using System;
using Assets.aaaGame.Scripts.Infra.Products;
using Assets.aaaGame.Scripts.Infra;
using Newtonsoft.Json; 

/// <summary>
/// CoinPackageObject
/// </summary>
[Serializable]
public class CoinPackageObject : BaseProduct
{
    #region CoinPackageData
    [Header("Coin Package Data")]
    public int CoinAmount;
    public bool BestPriceTag;
    public bool BestValueTag;
    #endregion CoinPackageData

    #region Methods
    public string GetDescription()
    {
        // For example, "{0} Coins" with 500 gives "500 Coins"; a store description without {0}
        // leaves the amount out.
        return string.Format(BaseDescription, CoinAmount);
    }
    public override string GetCategory()
    {
        return "CoinPackage";
    }
    #endregion Methods
}
