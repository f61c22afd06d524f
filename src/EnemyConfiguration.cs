/*
 * ScriptableObject asset holding prefab references for each enemy kind and tuning values for the
 * hit glow's duration, count and peak alpha.
 */
using System;
using UnityEngine;

[Serializable]
public class EnemyConfiguration : ScriptableObject
{
	public GameObject FatEnemyPrefab;
	public GameObject NormalEnemyPrefab;
	public GameObject SpeedyEnemyPrefab;
	public GameObject SpecialEnemyPrefab;
	public GameObject SpecialEnemy2Prefab;
	public GameObject SpecialEnemy3Prefab;
	public GameObject SpecialEnemy4Prefab;

	public float GlowWhenHitTimeSeconds = 0.4f;
	public int GlowWhenHitAmount = 2;
	public float MaxGlowWhenHitAlpha = 0.5f;
}
