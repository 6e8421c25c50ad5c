// Stand-in for the home-screen quick-actions plug-in (a device service): the shortcut the app was
// launched or resumed from, set by the host, and the dynamic shortcuts the game publishes.
using System.Collections.Generic;
using UnityEngine.StandIn;

public class QuickAction
{
    public string type;
}

[System.Serializable]
public class DynamicShortcut
{
    public string type;
    public string title;
    public string subtitle;
}

public static class QuickActionsPlugin
{
    static QuickAction launched;
    /// <summary>Stand-in: the shortcuts as the device shows them.</summary>
    public static List<DynamicShortcut> shortcuts = new List<DynamicShortcut>();

    /// <summary>The shortcut the app was opened from, once; null when it was not opened from one.</summary>
    public static QuickAction GetShortcut()
    {
        var a = launched;
        launched = null;
        return a;
    }

    public static void SetDynamicShortcuts(List<DynamicShortcut> list) { shortcuts = list; }

    /// <summary>Stand-in: the player opens the app from a home-screen shortcut.</summary>
    public static void LaunchFrom(string type) { launched = new QuickAction { type = type }; }
}
