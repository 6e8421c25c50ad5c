// The scenes the host registers, by name and build index (Menu is 0), with the builders that make
// the objects each scene holds.
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.StandIn;

public static partial class Scenes
{
    /// <summary>
    /// The menu scene's name, registered at build index 0.
    /// </summary>
    public const string Menu = "Menu";
    public const int LevelCount = 3;

    /// <summary>
    /// Level scene names are "Level" followed by the number, so LevelScene(2) gives "Level2".
    /// </summary>
    public static string LevelScene(int number) => "Level" + number;

    public static void Register()
    {
        // The menu is registered under build index 0 with BuildMenu as its builder.
        Engine.RegisterScene(Menu, 0, BuildMenu);
        // Both calls are to partial methods; if no implementing part exists, C# drops the calls.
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
        // The "MainCamera" tag is what Camera.main looks up.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioSource>();
        return camera;
    }

    /// <summary>A UI object (with a RectTransform) under parent, with these components.</summary>
    static GameObject UiObject(string name, Transform parent, bool active = true, params Type[] components)
    {
        // Every UI object gets a RectTransform first, then the listed components.
        var g = new GameObject(name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
        // A null parent leaves the object at the root; SetParent with false keeps its local values
        // instead of its world position.
        if (parent != null)
            g.transform.SetParent(parent, false);
        g.SetActive(active);
        return g;
    }

    static T Ui<T>(string name, Transform parent, bool active = true) where T : Component
    {
        return UiObject(name, parent, active, typeof(T)).GetComponent<T>();
    }

    /// <summary>
    /// Listeners are added in the order given; with no actions, the button gets no listener.
    /// </summary>
    static Button UiButton(string name, Transform parent, params UnityAction[] onClick)
    {
        var button = UiObject(name, parent, true, typeof(Image), typeof(Button)).GetComponent<Button>();
        foreach (var action in onClick)
            button.onClick.AddListener(action);
        return button;
    }

    static Image UiImage(string name, Transform parent, Sprite sprite = null, bool active = true)
    {
        var image = UiObject(name, parent, active, typeof(Image)).GetComponent<Image>();
        image.sprite = sprite;
        return image;
    }

    static Text UiText(string name, Transform parent, string text, bool active = true)
    {
        var t = UiObject(name, parent, active, typeof(Text)).GetComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// Unlike UiText, this one always builds its object active.
    /// </summary>
    static TextMeshProUGUI UiTmp(string name, Transform parent, string text)
    {
        var t = UiObject(name, parent, true, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }
}
