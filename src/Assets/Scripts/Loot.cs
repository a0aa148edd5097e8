/*
 * Drop settings read by GameManager.spawnLoot; prefabs and thresholds share indexes.
 */
using UnityEngine;

public class Loot : MonoBehaviour
{
    public float lootChance;
    public GameObject[] lootPrefabs;
    [Range(0, 1)]
    public float[] lootProbability;
}
