using System;
using UnityEngine;
using PeldeLix.Module;

/// <summary>
/// The player's experience level.
/// </summary>
public class PlayerXPManager : MonoBehaviour
{
    public static PlayerXPManager Instance { get; private set; }

    public void earnExp(int exp)
    {
        throw new NotImplementedException();
    }

    public int get(PlayerXPValue value)
    {
        throw new NotImplementedException();
    }

    public int getXpForLevel(int level)
    {
        throw new NotImplementedException();
    }
}
