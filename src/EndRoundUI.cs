/*
 * Caches the level manager's current level at Start, then returns early unless the status is
 * EndRound or EndArena in an arena level; nothing else follows.
 */
using PeldeLix.Module.AdsCenter;
using RSG;
using UnityEngine;

public class EndRoundUI: MonoBehaviour
{
    CurrentLevel currentLevel;

    #region lifecycle
    private void Start()
    {
        currentLevel = GameManager.Instance.levelManager.currentLevel;
        if (GameManager.Instance.status != GameStatus.EndRound && GameManager.Instance.status != GameStatus.EndArena
            || !currentLevel.level.isArena)
            return;
    }
    #endregion lifecycle  

}
