// The assets a Unity project would hold: blank sprites, silent clips and the Level assets.
using System.Collections.Generic;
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
}
