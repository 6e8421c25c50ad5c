// The end-of-level screen of the Menu scene: the canvas with EndGameUI that MenusUIManager shows
// when a won level comes back to the menu with status EndGame.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The end-of-level canvas, inactive: MenusUIManager.UpdateUI shows it on EndGame and
    /// EndGameUI.OnEnable then plays the sequence. Stage, score, best score, the three stars (life,
    /// pickups, enemies) with their percentage and bonus, the XP bar, and the buttons EndNextButton,
    /// EndRestartButton, EndCopterButton, EndHomeButton, EndLeaderboardButton and X2DiamondsButton.
    /// </summary>
    static GameObject MenuEndLevelScreen(Transform canvas)
    {
        var end = UiObject("EndGameCanvas", canvas, false, typeof(AudioSource), typeof(EndGameUI)).GetComponent<EndGameUI>();
        var t = end.transform;
        end.audioSource = end.GetComponent<AudioSource>();
        end.audioSource.clip = Assets.Clip("ScoreCount", 1);
        end.hardCoreBackground = UiImage("EndHardcoreBackground", t, Assets.Sprite("HardcoreBackground"), false).gameObject;
        end.stageNumberText = UiTmp("EndStage", t, "");
        end.scoreText = UiTmp("EndScore", t, "0");
        end.bestScoreText = UiTmp("EndBestScore", t, "0");
        end.completedStarColor = Color.yellow;
        end.notCompletedStarColor = Color.gray;
        end.lifeStar = EndStar("Life", t, out end.lifePercentageText, out end.lifeEarnedDiamondsText);
        end.diamondsStar = EndStar("Pickups", t, out end.diamondsPercentageText, out end.diamondsEarnedDiamondsText);
        end.enemiesStar = EndStar("Enemies", t, out end.enemiesPercentageText, out end.enemiesEarnedDiamondsText);
        end.xpUI = MenuXPBar(t);
        end.collectibleShowerPS = new[] { "Left", "Right" }.Select(side => UiObject("DiamondShower" + side, t, true, typeof(ParticleSystem)).GetComponent<ParticleSystem>()).ToArray();
        end.blingBling = UiImage("EndBlingBling", t, Assets.Sprite("BlingBling")).gameObject;
        end.buttons = new List<Button> {
            EndButton("EndNextButton", t, end.StartNextGame),
            EndButton("EndRestartButton", t, end.RestartLevel),
            EndButton("EndCopterButton", t, end.SelectHelico),
            EndButton("EndHomeButton", t, end.GoHome),
            EndButton("EndLeaderboardButton", t, end.ShowLevelLeaderboard),
        };
        end.x2Diamonds = EndButton("X2DiamondsButton", t, end.WatchRewarded);
        UiImage("X2DiamondsDiamond", end.x2Diamonds.transform, Assets.Sprite("Diamond"));
        return end.gameObject;
    }

    /// <summary>A star of the end screen, with its percentage and the diamonds it gives when full.</summary>
    static Image EndStar(string name, Transform parent, out TextMeshProUGUI percentage, out TextMeshProUGUI bonus)
    {
        var star = UiImage(name + "Star", parent, Assets.Sprite("Star"));
        percentage = UiTmp(name + "Percentage", star.transform, "0 %");
        bonus = UiTmp(name + "Bonus", star.transform, "");
        return star;
    }

    /// <summary>A button of the end screen with its icon.</summary>
    static Button EndButton(string name, Transform parent, UnityAction onClick)
    {
        var button = UiButton(name, parent, onClick);
        UiImage(name + "Icon", button.transform, Assets.Sprite(name + "Icon"));
        return button;
    }
}
