using UnityEngine;
using System;
using Assets.aaaGame.Scripts.Infra.Products;
using Newtonsoft.Json;
using Assets.aaaGame.Scripts.Infra;

/// <summary>
/// PowerupObject (Projectile) Specs
/// Prefab: Powerup prefab that will be instantiated when the player shoots while having this powerup active
/// Instantiable: Can this powerup be instantiable into a live bullet?
/// Current Powerup Rank: Used while the game is running.
/// Description: The powerup description
/// FirstRankdescription: Some powerups don't say too much on what's for, this will be displayed instead if they haven't been purchased.
/// Bonus Per Rank: Bonus to be applied to the powerup (damage bonus for example), used only for non-instantiable powerups
/// Duration Per Rank: How long does the player gets to use this powerup. calculated in seconds.
/// Price Per Rank: How much does it costs to buy
/// PowerupHitParticle: Powerup particle prefab that will be instantiated when the powerup is spawned AND hits something
/// </summary>
[Serializable]
public class PowerupObject : BaseProduct
{
    /// <summary>
    /// PlayerData key per kind, e.g. Shield gives "PowerupRank_Shield"; kinds share a rank, not
    /// IDs.
    /// </summary>
    public const string PlayerDataKeyPowerups = "PowerupRank_{0}";

    /* THIS DEFINES THE POWERUP BEHAVIOUR IN GAME */
    #region Instantiable Properties
    [Header("Instantiable Properties")]
    public GameObject Prefab;
    public GameObject PowerupSpawnParticle; // Particle fx that will be fired when a powerup is spawned
    public GameObject PowerupHitParticle;
    #endregion Instantiable Properties

    /* THIS DEFINES THE POWERUP IN GAME BEHAVIOUR AND ENABLES/DISABLES THE POWERUP */
    #region PowerupData
    [Header("Powerup Data")]
    public string PowerupID = System.Guid.NewGuid().ToString();
    public bool Instantiable = true; // If enabled defines a prefab that will instantiated and act as a projectile
    public PowerupKind CurrentPowerupKind;
    public string FirstRankDescription = "Unlock this powerup";
    public string Description;
    [Tooltip("Powerup's initial rank. If -1 the player has to unlock it!")]
    public int StartingRank = -1;
    [NonSerialized]
    public int CurrentPowerupRank = -1; // Current powerup rank
    #endregion PowerupData

    /* THIS DEFINES THE POWERUP PRICE, FROM RANK TO RANK */
    #region SoftCoinPriceData
    [Header("Soft Coins Price")]
    public int[] PricePerRank = new int[5];
    #endregion SoftCoinPriceData

    #region UnityEvents
    [Space(5)]
    public string TriggerFeedbackAudio = "Frenzy";
    public string TriggerFeedbackLabel = "RAMPAGE!!!";
    public Color TriggerFeedbackLabelColor = Color.red;
    /// <summary>
    /// Seconds for each rank, indexed the same way as PricePerRank.
    /// </summary>
    public float[] DurationPerRank = new float[5];
    #endregion DurationPerRank

    #region Non-Instantiable Properties Per Rank
    /* THIS DEFINES THE BONUS YOU'LL GET ON ALL POWERUP RANKS, USED ONLY BY NON-INSTANTIABLE POWER-UPS */
    [Header("Non-Instantiable Properties")]
    public float[] BonusPerRank = new float[5];
    #endregion BonusPerRank

    public enum PowerupKind
    {
        Bounce,
        Explosive,
        Frenzy,
        Piercing,
        Shield,
        ShakeDeviceChargeFaster, // rotation
        CoinDoubler,
        DisableAds
    }

    public string GetPowerupKindRankKey()
    {
        return string.Format(PlayerDataKeyPowerups, CurrentPowerupKind.ToString());
    }

    /// <summary>
    /// Gets the current duration based on the current rank
    /// </summary>
    /// <returns></returns>
    public float GetCurrentDuration()
    {
        // Needs a rank of 0 or more; while locked at -1 the index is out of range and throws.
        return DurationPerRank[CurrentPowerupRank];
    }

    /// <summary>
    /// Gets the next rank duration based on the next rank
    /// </summary>
    /// <returns>Returns float containing the seconds</returns>
    public float GetNextDuration()
    {
        // At the top rank the index passes the end of the array and throws; check GetNextRankPrice
        // first.
        return DurationPerRank[CurrentPowerupRank + 1];
    }

    public string GetHardCurrencyDescription()
    {
        return BaseDescription;
    }

    public string GetDescription(int targetRank)
    {
        // Rank 0, the unlock rank, shows the unlock text, and so does the rank already owned.
        if (targetRank == 0 || targetRank == CurrentPowerupRank)
        {
            return Language.Get(FirstRankDescription);
        }
        return Language.Get(Description);
    }

    /// <summary>
    /// return -1 if CurrentPowerupRank  + 1 >= PricePerRank.Length
    /// </summary>
    /// <returns>-1 if no soft currency price is available for the next rank</returns>
    public int GetNextRankPrice()
    {
        // At -1 (locked) this gives index 0, the unlock price.
        int nextRankIndex = CurrentPowerupRank + 1;
        if (nextRankIndex >= PricePerRank.Length)
        {
            return -1;
        }

        return PricePerRank[nextRankIndex];
    }

    public override string GetCategory()
    {
        return "Powerup";
    }
}
