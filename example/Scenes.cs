// The scenes the host registers, by name and build index (Menu is 0), with the builders that make
// the objects each scene holds.
using UnityEngine;
using UnityEngine.StandIn;

public static partial class Scenes
{
    public const string Menu = "Menu";
    public const int LevelCount = 3;

    public static string LevelScene(int number) => "Level" + number;

    public static void Register()
    {
        Engine.RegisterScene(Menu, 0, BuildMenu);
        RegisterLevels();
        RegisterArenas();
    }

    /// <summary>Level scenes (LevelScenes.cs).</summary>
    static partial void RegisterLevels();

    /// <summary>Arena scenes (ArenaScenes.cs).</summary>
    static partial void RegisterArenas();

    /// <summary>The main camera, with the AudioSource that plays the music.</summary>
    public static GameObject MainCamera()
    {
        var camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioSource>();
        return camera;
    }
}
