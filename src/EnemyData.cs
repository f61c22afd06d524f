/*
 * Declares an empty ScriptableObject type with no fields or methods.
 */
using UnityEngine;
using Assets.BrateVex.Scripts.Extension;
using Assets.BrateVex.Scripts.Infra;

public class EnemyData : ScriptableObject
{
}
