using UnityEngine;
using Game.Data;

/// <summary>
/// Brings enemies into the arena during a round.
/// </summary>
public class ArenaSpawner : MonoBehaviour
{
    public ArenaVars arenaVars;
    public Sequence spawnSequence;
}
