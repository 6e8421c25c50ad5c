// The host's commands: what a player does with the device (touches, the joystick, the fire
// button, time passing, leaving and coming back to the app) and what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using CnControls;
using PeldeLix.Tools.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;

/// <summary>
/// Host drives the game one text line at a time. Start must run first; then each Execute call feeds
/// input or advances time through Engine and returns the text to print, or an empty string when
/// there is nothing to report.
/// </summary>
public static class Host
{
    /// <summary>
    /// Sent back in full when a command word is unknown.
    /// </summary>
    public const string Help = "click NAME | stick X Y | fire | wait SECONDS | screen | app pause|resume|quit | app shortcut TYPE | quit";

    public static bool Quitted { get; private set; }

    /// <summary>Lists what the store sells, registers the scenes and runs the first frame, which loads Menu.</summary>
    public static void Start()
    {
        Quitted = false;
        // Store prices are keyed by product id; "goldpack" is the premiumBundleId of the Gold and
        // GoldPack shop copters.
        UnityPurchasing.storePrices = new Dictionary<string, string> { { "goldpack", "$2.99" }, { "noads", "$1.99" } };
        Scenes.Register();
        SceneManager.LoadScene(Scenes.Menu);
        // One frame runs here, after the Menu load is requested, so Start ends with that frame
        // done.
        Engine.Step();
    }

    public static string Execute(string line)
    {
        // Removing empty entries lets repeated spaces pass, and a blank line returns an empty
        // string without doing anything.
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return "";
        float x, y, seconds;
        switch (words[0])
        {
            case "click":
                return words.Length == 2 ? Click(words[1]) : "Usage: click NAME\n";
            case "stick":
                // Both axes parse with the invariant culture, so "0.5" reads the same whatever the
                // system locale.
                if (words.Length != 3 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x) || !float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                    return "Usage: stick X Y (each from -1 to 1)\n";
                CnInputManager.SetAxis("Horizontal", x);
                CnInputManager.SetAxis("Vertical", y);
                return "";
            case "fire":
                CnInputManager.PressButton("FireCopter");
                return "";
            case "wait":
                // Negative or unparsable seconds are refused before Engine.Run, while zero is
                // accepted.
                if (words.Length != 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0)
                    return "Usage: wait SECONDS\n";
                Engine.Run(seconds);
                return "";
            case "screen":
                return Screen();
            case "app":
                return App(words);
            case "quit":
                // Engine.Quit runs before Quitted is set.
                Engine.Quit();
                Quitted = true;
                return "Bye.\n";
            default:
                return "Unknown command '" + words[0] + "'. Commands: " + Help + "\n";
        }
    }

    static string App(string[] words)
    {
        string what = words.Length > 1 ? words[1] : "";
        // Pausing takes focus away before pausing, and resuming undoes the two steps in reverse
        // order.
        if (what == "pause") { Engine.Focus(false); Engine.Pause(true); return ""; }
        if (what == "resume") { Engine.Pause(false); Engine.Focus(true); return ""; }
        if (what == "quit") return Execute("quit");
        if (what == "shortcut" && words.Length == 3)
        {
            // The shortcut TYPE is handed to QuickActionsPlugin first; the app then resumes and
            // regains focus in the same order as "app resume".
            QuickActionsPlugin.LaunchFrom(words[2]);
            Engine.Pause(false);
            Engine.Focus(true);
            return "";
        }
        return "Usage: app pause|resume|quit | app shortcut TYPE\n";
    }

    /// <summary>Presses the first button of that name on screen, if it can be pressed.</summary>
    public static string Click(string name)
    {
        // Every object with this name and a Button is gathered first. That lets the reply tell an
        // absent button from a hidden one, and only the first visible match is pressed.
        var objects = Engine.Objects.Where(g => g.name == name && g.GetComponent<Button>() != null).ToList();
        var shown = objects.FirstOrDefault(Visible);
        if (shown == null)
            return objects.Count == 0 ? "There is no button named '" + name + "'.\n" : "The button '" + name + "' is not on screen.\n";
        var button = shown.GetComponent<Button>();
        if (!button.interactable)
            return "The button '" + name + "' can't be pressed now.\n";
        try
        {
            // An exception thrown by a click handler is logged and the command still returns an
            // empty string, so the command loop keeps going.
            button.onClick.Invoke();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        return "";
    }

    /// <summary>Active, not faded out, and (for UI) on the page its scroll views show.</summary>
    public static bool Visible(GameObject g)
    {
        if (g == null || !g.activeInHierarchy)
            return false;
        var graphic = g.GetComponent<Graphic>();
        // A graphic with alpha at most 0.01 counts as hidden, unless the object also has a Button,
        // which stays visible even with a clear image.
        if (graphic != null && graphic.color.a <= 0.01f && g.GetComponent<Button>() == null)
            return false;
        var rect = g.transform as RectTransform;
        // Objects without a RectTransform pass here; UI objects must also pass
        // ShopTools.IsFullyVisible.
        return rect == null || ShopTools.IsFullyVisible(rect);
    }

    /// <summary>The active scene and the visible UI: texts, images and buttons.</summary>
    public static string Screen()
    {
        var sb = new StringBuilder("Scene: " + SceneManager.GetActiveScene().name + "\n");
        foreach (var g in Engine.Objects.Where(Visible))
        {
            var button = g.GetComponent<Button>();
            var image = g.GetComponent<Image>();
            string text = g.GetComponent<Text>()?.text ?? g.GetComponent<TMP_Text>()?.text;
            // Each visible object is listed once, in this priority: button, then text, then image.
            // An image whose fill is under 1 gets a percentage, so a fillAmount of 0.4 prints "
            // 40%".
            if (button != null)
                sb.Append("  [button] " + g.name + (button.interactable ? "" : " (can't be pressed)") + "\n");
            else if (text != null)
                sb.Append("  " + g.name + ": " + text + "\n");
            else if (image != null)
                sb.Append("  [image] " + g.name + (image.sprite != null ? " " + image.sprite.name : "") + (image.fillAmount < 1 ? " " + Math.Round(image.fillAmount * 100) + "%" : "") + "\n");
        }
        // In a level: where the copter, the enemies, the pickups and the finish are.
        foreach (var g in Engine.Objects.Where(g => g.activeInHierarchy && new[] { "Player", "Enemy", "Collectible", "LevelFinish" }.Contains(g.tag)))
            sb.Append(string.Format(CultureInfo.InvariantCulture, "  {0} at ({1:0.0}, {2:0.0})\n", g.name, g.transform.position.x, g.transform.position.y));
        return sb.ToString();
    }
}
