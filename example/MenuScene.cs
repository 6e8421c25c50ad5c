// The Menu scene (build index 0).
public static partial class Scenes
{
    static void BuildMenu()
    {
        MainCamera();
    }
}
