// The arena scenes "Arena1" and "Arena2" (build indexes after the levels) and the arena's assets.
// An arena is an open field: the copter spawns in the middle, pickups lie around, and the
// ArenaSpawner brings UFOs in at spawn points on the sides until the ArenaTimer on the HUD's time
// text reaches zero.
using Com.LuisPedroFonseca.ProCamera2D;
using Game.Data;
using UnityEngine;
using UnityEngine.StandIn;

public static partial class Scenes
{
    public const int ArenaCount = 2;

    public static string ArenaScene(int number) => "Arena" + number;

    /// <summary>Per arena: the spawn points, and the pickups.</summary>
    static readonly Vector2[][] arenaSpawnPoints =
    {
        new[] { new Vector2(-12, 4), new Vector2(12, 4), new Vector2(-10, -4), new Vector2(10, -4) },
        new[] { new Vector2(0, 8), new Vector2(-13, 0), new Vector2(13, 0) },
    };
    static readonly Vector2[][] arenaPickups =
    {
        new[] { new Vector2(-5, 1), new Vector2(5, 1), new Vector2(0, 5) },
        new[] { new Vector2(-6, 3), new Vector2(6, 3), new Vector2(0, -3), new Vector2(4, -5) },
    };

    static partial void RegisterArenas()
    {
        for (int i = 1; i <= ArenaCount; i++)
        {
            int number = i;
            Engine.RegisterScene(ArenaScene(number), LevelCount + number, () => BuildArena(number));
        }
    }

    static void BuildArena(int number)
    {
        var camera = MainCamera();
        camera.GetComponent<Camera>().orthographicSize = 10;
        camera.AddComponent<ProCamera2DShake>();

        LevelObject("Spawn", new Vector2(0, 1), Vector2.zero);
        LevelObject("Water", new Vector2(0, -9), new Vector2(36, 2), "Water", true);
        new GameObject("Enemies");
        var pickups = new GameObject("Collectibles").transform;
        Vector2[] places = arenaPickups[number - 1];
        for (int i = 0; i < places.Length; i++)
            Object.Instantiate(Assets.Pickup, places[i], Quaternion.identity, pickups).name = "Diamond" + (i + 1);
        foreach (var name in new[] { "WaterInAudioSource", "WaterOutAudioSource", "MissileFireAudioSource", "MissileExplosionsAudioSource", "BuildingsExplosionsAudioSource" })
            LevelAudio(name, null);

        var spawner = new GameObject("ArenaSpawner").AddComponent<ArenaSpawner>();
        spawner.arenaVars = Assets.ArenaVars;
        spawner.enemyPrefabs = number == 1 ? new[] { Assets.UFO } : new[] { Assets.UFO, Assets.UFO, Assets.Boss };
        places = arenaSpawnPoints[number - 1];
        spawner.spawnPoints = new Transform[places.Length];
        for (int i = 0; i < places.Length; i++)
        {
            spawner.spawnPoints[i] = LevelObject("SpawnPoint" + (i + 1), places[i], Vector2.zero).transform;
            spawner.spawnPoints[i].SetParent(spawner.transform);
        }

        // The round's clock on the HUD's time text; the end-time text shows the last seconds with
        // its bounce clip.
        var ui = BuildInGameUI(number);
        ui.timeTextArena.gameObject.AddComponent<ArenaTimer>();
        ui.endTimeTextArena.gameObject.AddComponent<Animator>();
        ui.endTimeTextArena.gameObject.SetActive(false);
    }
}

public static partial class Assets
{
    static ArenaVars arenaVars;

    /// <summary>The arena's settings: 30 s rounds, the last 5 s counted down on screen.</summary>
    public static ArenaVars ArenaVars
    {
        get
        {
            if (arenaVars == null)
            {
                arenaVars = ScriptableObject.CreateInstance<ArenaVars>();
                arenaVars.roundDuration = 30;
                arenaVars.redTimerStart = 5;
            }
            return arenaVars;
        }
    }

    /// <summary>The arena scenes, one of which each round plays at random.</summary>
    public static SceneField[] ArenaScenes
    {
        get
        {
            var scenes = new SceneField[Scenes.ArenaCount];
            for (int i = 0; i < scenes.Length; i++)
                scenes[i] = Scene(Scenes.ArenaScene(i + 1));
            return scenes;
        }
    }
}
