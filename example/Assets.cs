// The assets a Unity project would hold: blank sprites, silent clips, the Level assets and the
// shop's copters.
using System;
using System.Collections.Generic;
using PeldeLix.Module.ShopLocal;
using UnityEngine;

public static partial class Assets
{
    /// <summary>A blank placeholder sprite, one unit square.</summary>
    public static Sprite Sprite(string name)
    {
        var sprite = UnityEngine.Sprite.Create(new Texture2D(32, 32), new Rect(0, 0, 32, 32), new Vector2(0.5f, 0.5f), 32);
        sprite.name = name;
        return sprite;
    }

    /// <summary>A silent clip of that length.</summary>
    public static AudioClip Clip(string name, float seconds)
    {
        return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }

    static List<Level> levels;
    static Level arenaLevel;

    /// <summary>The normal levels, in order; each plays its own scene ("Level1", ...).</summary>
    public static List<Level> Levels
    {
        get
        {
            if (levels == null)
            {
                levels = new List<Level>();
                for (int i = 1; i <= Scenes.LevelCount; i++)
                {
                    var level = ScriptableObject.CreateInstance<Level>();
                    level.name = "Level" + i;
                    level.number = i;
                    level.unlockedByDefault = i == 1;
                    level.unlocked = level.unlockedByDefault; // as saved in the asset: the first Play starts level 1 unloaded
                    level.scene = Scene(Scenes.LevelScene(i));
                    levels.Add(level);
                }
            }
            return levels;
        }
    }

    /// <summary>The arena's Level asset; the arena plays one of the arena scenes.</summary>
    public static Level ArenaLevel
    {
        get
        {
            if (arenaLevel == null)
            {
                arenaLevel = ScriptableObject.CreateInstance<Level>();
                arenaLevel.name = "Arena";
                arenaLevel.number = -1;
                arenaLevel.isArena = true;
                arenaLevel.unlockedByDefault = true;
            }
            return arenaLevel;
        }
    }

    /// <summary>A SceneField naming a scene, as the editor would serialize it.</summary>
    public static SceneField Scene(string name)
    {
        var field = new SceneField();
        typeof(SceneField).GetField("sceneName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(field, name);
        return field;
    }

    static List<ShopItem> shopCopters;

    /// <summary>
    /// The shop's copters, in shop order: each way to unlock one, and a pack of the Premium one.
    /// </summary>
    public static List<ShopItem> ShopCopters
    {
        get
        {
            if (shopCopters == null)
                shopCopters = new List<ShopItem> {
                    ShopCopter("Classic", UnlockType.Default, c => c.defaultItem = true),
                    ShopCopter("Ninja", UnlockType.Rewarded, c => c.rewardedCount = 3),
                    ShopCopter("Shark", UnlockType.Rewarded, c => c.rewardedCount = 2),
                    ShopCopter("Robo", UnlockType.Achievement, c => c.achievement = Achievement("Level2")),
                    ShopCopter("Ghost", UnlockType.Achievement, c => c.achievement = Achievement("Level3")),
                    ShopCopter("Tank", UnlockType.Achievement, c => c.achievement = Achievement("Level4")),
                    ShopCopter("Bird", UnlockType.URL, c => c.URL = "https://example.com/follow"),
                    ShopCopter("Gold", UnlockType.Premium, c => c.premiumBundleId = "goldpack"),
                    ShopCopter("GoldPack", UnlockType.PremiumPack, c => c.premiumBundleId = "goldpack"),
                };
            return shopCopters;
        }
    }

    static ShopItem ShopCopter(string name, UnlockType unlockType, Action<ShopCopter> setup)
    {
        var copter = ScriptableObject.CreateInstance<ShopCopter>();
        copter.name = name;
        copter.unlockType = unlockType;
        copter.itemImages = new List<Sprite> { Sprite(name), Sprite(name + "Weapon") };
        if (unlockType != UnlockType.PremiumPack)
            copter.prefab = Copter(name);
        setup(copter);
        return copter;
    }

    /// <summary>A one-time achievement on a key that the game marks.</summary>
    static Achievement Achievement(string oneTimeKey)
    {
        var achievement = ScriptableObject.CreateInstance<Achievement>();
        achievement.type = AchievementType.Once;
        achievement.amount = 1;
        achievement.oneTimeAchievementKey = oneTimeKey;
        return achievement;
    }
}
