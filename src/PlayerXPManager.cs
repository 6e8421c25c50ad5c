using UnityEngine;
using PeldeLix.Module;
using PeldeLix.Module.Cache;
using PeldeLix.Module.ShopLocal;

/// <summary>
/// The player's experience level: the level, the experience gained in it and the total, all saved.
/// Each level needs levelExpIncrease more than the one before; each level reached marks the
/// achievement key "Level" + level.
/// </summary>
public class PlayerXPManager : MonoBehaviour
{
    private static string levelKey = "PlayerLevelKey";
    private static string expKey = "PlayerExpKey";
    private static string totalExpKey = "PlayerTotalExpKey";

    public static PlayerXPManager Instance { get; private set; }

    public int firstLevelExp = 200;
    public int levelExpIncrease = 50;

    /// <summary>
    /// A copy that comes with a reloaded menu leaves the first manager in place.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
            Instance = this;
    }

    /// <summary>
    /// Adds the experience, going up as many levels as it fills, and reports the new total.
    /// </summary>
    public void earnExp(int exp)
    {
        int level = get(PlayerXPValue.Level);
        int firstLevelReached = level + 1;
        int levelExp = get(PlayerXPValue.Exp) + exp;
        while (levelExp >= getXpForLevel(level))
        {
            levelExp -= getXpForLevel(level);
            level++;
        }
        int total = DataCache.GetInt(totalExpKey, 0) + exp;
        DataCache.CacheValue(level, levelKey);
        DataCache.CacheValue(levelExp, expKey);
        DataCache.CacheValue(total, totalExpKey);
        for (int l = firstLevelReached; l <= level; l++)
        {
            Achievement.markAchivementKey("Level" + l);
        }
        GameManager.Instance.gameCenterManager.SendTotalExp(total);
    }

    public int get(PlayerXPValue value)
    {
        switch (value)
        {
            case PlayerXPValue.Level:
                return DataCache.GetInt(levelKey, 1);
            case PlayerXPValue.Exp:
                return DataCache.GetInt(expKey, 0);
            default:
                return getXpForLevel(get(PlayerXPValue.Level));
        }
    }

    /// <summary>
    /// The experience that the given level needs to reach the next one.
    /// </summary>
    public int getXpForLevel(int level)
    {
        return firstLevelExp + (level - 1) * levelExpIncrease;
    }
}
