using UnityEngine;
using Assets.BrateVex.Scripts.Infra;

[System.Serializable]
public class ProductsConfiguration : ScriptableObject
{
    public PowerupObject[] PowerupObjects;
    public CoinPackageObject[] CoinPackages;

    // The Rotating shield
    public float ShieldRotationRadius = 1.5f;
    public float ShieldRotationAngularSpeed = 60.0f;

    [Header("Shake Intensity Required To Activate Powerup")]

    public float ShakeRequiredToActivatePowerup = 0.5f;

    /// <summary>
    /// Checks if any powerup rank can be purchased with the currency available
    /// </summary>
    /// <returns></returns>
    public bool CheckAvailablePowerups()
    {
        // A null PowerupObjects array throws here; an empty one returns false.
        for (int i = 0; i < PowerupObjects.Length; ++i)
        {
            PowerupObject product = PowerupObjects[i];

            // Maxed power-ups return -1 and cannot be bought, like ranks that cost more than the coins.
            if (product.GetNextRankPrice() < 0 || product.GetNextRankPrice() > Game.Instance.CurrentPlayerData.Coins)
            {
                continue;
            }

            return true;
        }

        return false;
    }
}
