/*
 * Holds the game's tuning values as a ScriptableObject asset: spawn groups, default prefabs,
 * switches that force shot types, and factors and timings for enemy speed, score and spawning, the
 * ammo gauge, shooting and powerups. Field initialisers only set defaults; values saved in the
 * asset replace them.
 */
using System;
using UnityEngine;

namespace Assets.aaaGame.Scripts.Infra
{
	[Serializable]
	public class Configuration : ScriptableObject
	{
		[Header("NEVER commit with this enabled!")]
		[Tooltip("IDDQD! NEVER commit with this enabled!")]
		public bool GodMode;
		
		public EnemySpawnGroup[] SpawnGroups;

		public GameObject DefaultCoinPrefab;
		public GameObject DefaultCharacterPrefab;
		public GameObject DefaultEnemyPrefab;
		public GameObject DefaultShotPrefab;
		public GameObject DefaultFlamePrefab;

		public bool ReverseShotInput;
		public bool ForceFlameShot;
		public bool ForceBounceShot;
		public bool ForceExplosiveShot;

		public float EnemySpeedFormulaAngularFactor = 0.0f;

		[Header("Enemy Score Reward")]
		public float EnemyScoreFormulaAngularFactor = 0.0f;

		[Space(10)]
		public int CoinRewardPerWatchedVideo = 30;

		public float TimeToStartSpawningEnemies = 5.0f;

		public float AnimationDurationEnemySpawn = 0.6f;
		public float ComboTimeout = 2.0f;
		
		[Space(10)]
		public float shakeAmount = 0.3f;

		public float decreaseShakeTimeFactor = 60.0f;
		
		// Enemy Spawning
		[Space(10)]
		public float NoEnemySpawnCooldown = 0.5f;
		public float EnemySpawnPointCooldown = 1.0f;
		public float BaseEnemySpawnCooldown = 2.5f;

		public float EnemySpawnFormulaAngularFactor = 0.01f;
		public float EnemySpawnFormulaLinearFactor = 0.03f;

		public float MinSpawnTime = 6.0f;

		//Character
		public float SenserRotationSpeedDegrees = 360.0f;
		
		//Ammo Gauge
		[Range(0, 20)] public int ShotsPerAmmoGauge = 6;
		/// <summary>
		/// As with ShotsPerAmmoGauge, Range only bounds the Inspector slider; values set from code
		/// aren't clamped.
		/// </summary>
		[Range(0, 20)] public float AmmoGaugeReplenishTimeSeconds = 6.0f;
		[Range(0, 5)] public float AmmoGaugeFreezeTimeOnDepletion = 2.0f;
		[Range(0, 5)] public float AmmoGaugeReplenishTimeSecondsOnDepletion = 0.5f;

		/// <summary>
		/// The HUD blinks AmmoGaugeBarBlinkAmount times per AmmoGaugeBarBlinkDuration seconds: 2 /
		/// 0.3 gives about 6.67 pulses a second, each peaking at AmmoGaugeBlinkMaxAlpha.
		/// </summary>
		public float AmmoGaugeBarBlinkDuration = 0.3f;
		public float AmmoGaugeBarBlinkAmount = 2f;
		public float AmmoGaugeBlinkMaxAlpha = 0.3f;
		public int BaseScorePerEnemy = 1;

		// Shooting
		public float ShootCooldownTime = 0.5f;
		public float ShotSpeed = 2.0f;
		
		// Enemy Walking
		public float EnemyWalkSpeedMaxFluctuation = 0.05f;

		public float EnemyWalkSpeed = 0.5f;

		public float EnemySpeedFormulaLinearFactor = 0.001f;

		public float MaxEnemyWalkSpeed = 10.0f;

		public float EnemyScoreFormulaLinearFactor = 0.1f;

		[Header("Powerups")]
		public float PowerupMaxBounces = 2f;
		public float PowerupFrenzyExtraSpeedMultiplier = 0.3f;
		public float PowerupDisabledColliderTimeOnSpawn = 0.2f;
		public float DirectionCueDistance = 1f;
		public float DirectionCueFadeInTime = 0.3f;
	}	
}
