using UnityEngine;
using Game.Data;

/// <summary>
/// Brings enemies into the arena during a round: every spawnDelay seconds one of the enemy prefabs
/// appears at one of the spawn points, under the scene's "Enemies" holder, until spawnSequence is
/// stopped.
/// </summary>
public class ArenaSpawner : MonoBehaviour
{
    public ArenaVars arenaVars;
    public Sequence spawnSequence;

    public GameObject[] enemyPrefabs;
    public Transform[] spawnPoints;
    public float spawnDelay = 3f;

    private Transform enemiesHolder;

    void Start()
    {
        enemiesHolder = GameObject.Find("Enemies").transform;
        spawnSequence = Sequence.Create().AddDelay(spawnDelay).AddMethod(Spawn);
        spawnSequence.RunRepeat(int.MaxValue);
    }

    void Spawn()
    {
        Transform point = spawnPoints[Random.Range(0, spawnPoints.Length)];
        GameObject prefab = enemyPrefabs[Random.Range(0, enemyPrefabs.Length)];
        Instantiate(prefab, point.position, Quaternion.identity, enemiesHolder);
    }
}
