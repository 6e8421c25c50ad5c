/*
 * Turns game moments into Unity Analytics custom events. Each public method builds one name/value
 * dictionary and sends it at once. The class keeps no state between calls, so callers may use the
 * methods in any order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using PeldeLix.Module.ShopLocal;

/// <summary>
/// Sends the game's analytics events, one per call, with their values.
/// </summary>
public class AnalyticsManager : MonoBehaviour
{
    public void EndGame(bool finished, Level level, ShopItem copter, int nbUnlockedItems, int nbUnlockedLevels, float time, int killedEnemies, int remainingLife, int collectedCollectibles, int totalScore = 0)
    {
        // Level is "Arena" for the arena; otherwise it is the level number, with "_hardcore" added
        // for hardcore levels, so level 3 in hardcore gives "3_hardcore". A missing copter is sent
        // as a null value.
        Analytics.CustomEvent("EndGame", new Dictionary<string, object> {
            { "Finished", finished },
            { "Level", level.isArena ? "Arena" : level.number + (level.isHardCore ? "_hardcore" : string.Empty) },
            { "Copter", copter != null ? copter.name : null },
            { "UnlockedItems", nbUnlockedItems },
            { "UnlockedLevels", nbUnlockedLevels },
            { "Time", time },
            { "KilledEnemies", killedEnemies },
            { "RemainingLife", remainingLife },
            { "CollectedCollectibles", collectedCollectibles },
            { "TotalScore", totalScore }
        });
    }

    public void EarnExp(int exp, bool isReward)
    {
        Analytics.CustomEvent("EarnExp", new Dictionary<string, object> { { "Exp", exp }, { "IsReward", isReward } });
    }

    public void ShowPage(GameStatus status)
    {
        // The page is sent by its enum name, e.g. GameStatus.EndGameLost is sent as "EndGameLost".
        Analytics.CustomEvent("ShowPage", new Dictionary<string, object> { { "Page", status.ToString() } });
    }

    public void printRewarded(string placement, Dictionary<string, object> properties = null)
    {
        // Copying properties means adding Placement never changes the caller's dictionary; a
        // Placement key already in properties is overwritten by the placement argument.
        Dictionary<string, object> values = properties != null ? new Dictionary<string, object>(properties) : new Dictionary<string, object>();
        values["Placement"] = placement;
        Analytics.CustomEvent("Rewarded", values);
    }

    public void SelectCopter(ShopItem item)
    {
        Analytics.CustomEvent("SelectCopter", new Dictionary<string, object> { { "Copter", item.name } });
    }

    public void SkinUnlock(ShopItem item)
    {
        Analytics.CustomEvent("SkinUnlock", new Dictionary<string, object> { { "Copter", item.name }, { "UnlockType", item.unlockType.ToString() } });
    }

    public void StartGame(Level level)
    {
        // Uses the same level label as EndGame, so both events group by the same values.
        Analytics.CustomEvent("StartGame", new Dictionary<string, object> {
            { "Level", level.isArena ? "Arena" : level.number + (level.isHardCore ? "_hardcore" : string.Empty) }
        });
    }
}
