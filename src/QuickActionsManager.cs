/*
 * Connects home-screen shortcuts to the game. On start it sets the two shortcut subtitles to the
 * last unlocked normal and hardcore levels and registers the shortcuts with the plugin. It then
 * handles any shortcut used to open the app, and does so again each time the app resumes. A
 * shortcut starts the last unlocked level in the chosen mode.
 */
using UnityEngine;
using PeldeLix.Module.ShopLocal;

using System.Linq;

public class QuickActionsManager : MonoBehaviour
{
    public DynamicShortcut[] shortcuts;

    void Start()
    {
        enableDynamicActions();
        HandleQuickAction();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // A pauseStatus of false means the app is resuming, which is when a shortcut may have
        // brought it back.
        if (!pauseStatus)
        {
            HandleQuickAction();
        }
    }

    public void HandleQuickAction()
    {
        QuickAction action = QuickActionsPlugin.GetShortcut();
        if (action == null)
        {
            return;
        }
        else if (action.type == "StartNextLevel")
        {
            PlayNow(false);
        }
        else if (action.type == "StartNextLevelHardcore")
        {
            PlayNow(true);
        }
    }

    public void enableDynamicActions()
    {
        Level lastUnlocked = GameManager.Instance.levelManager.getLastUnlockedLevel();
        // Falls back to level 1 when no level is returned.
        UpdatePlayNowAction(lastUnlocked != null ? lastUnlocked.number : 1);

        Level lastHardcoreUnlocked = GameManager.Instance.levelManager.getLastUnlockedLevel(true);
        UpdatePlayNowHardcoreAction(lastHardcoreUnlocked != null ? lastHardcoreUnlocked.number : 1);

        QuickActionsPlugin.SetDynamicShortcuts(shortcuts.ToList());
    }

    public void UpdatePlayNowAction(int nextLevel)
    {
        // Update "PlayNow" shortcut description
        foreach (DynamicShortcut shortcut in shortcuts)
        {
            // Only the first shortcut of this type gets the new subtitle, for example Level 4.
            if (shortcut.type == "StartNextLevel")
            {
                shortcut.subtitle = "Level " + nextLevel;
                break;
            }
        }

        // Refresh the shortcuts
        QuickActionsPlugin.SetDynamicShortcuts(shortcuts.ToList());
    }

    public void UpdatePlayNowHardcoreAction(int nextLevel)
    {
        // Update "PlayNow" shortcut description
        foreach (DynamicShortcut shortcut in shortcuts)
        {
            if (shortcut.type == "StartNextLevelHardcore")
            {
                shortcut.subtitle = "Level " + nextLevel;
                break;
            }
        }

        // Refresh the shortcuts
        QuickActionsPlugin.SetDynamicShortcuts(shortcuts.ToList());
    }

    public void PlayNow(bool hardcore){
        // Does nothing without a selected player item or outside the menu scene.
        if(ShopManager.Instance.playersItem==null){
            return;
        }
        if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != GameManager.Instance.menuScene){
            return;
        }
        // Setting the mode also saves it, so the menu opens in this mode later.
        GameManager.Instance.levelManager.gameMode = hardcore == false ? GameMode.Normal : GameMode.Hardcore;
        Level lastUnlocked = GameManager.Instance.levelManager.getLastUnlockedLevel(hardcore);
        GameManager.Instance.levelManager.StartLevel(lastUnlocked);
    }
}
