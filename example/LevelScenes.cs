// The level scenes, minimal until the levels issue brings their content: a main camera each.
using UnityEngine.StandIn;

public static partial class Scenes
{
    static partial void RegisterLevels()
    {
        for (int i = 1; i <= LevelCount; i++)
            Engine.RegisterScene(LevelScene(i), i, () => MainCamera());
    }
}
