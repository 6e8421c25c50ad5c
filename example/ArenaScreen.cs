// The Menu's arena parts: the end-of-round screen (EndRoundArenaUI) and the arena unlock clip.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The end-of-round screen, inactive: EndRoundArenaUI acts in Start, so it runs when the menus
    /// show this canvas for EndArena, once per Menu scene copy.
    /// </summary>
    static GameObject MenuEndArena(MenusUIManager menus, Transform canvas)
    {
        var end = UiObject("EndArenaCanvas", canvas, false, typeof(AudioSource), typeof(EndRoundArenaUI)).GetComponent<EndRoundArenaUI>();
        var t = end.transform;
        end.audioSource = end.GetComponent<AudioSource>();
        end.audioSource.clip = Assets.Clip("ScoreCount", 1);
        end.heartImg = Assets.Sprite("HeartFull");
        end.heartLostImg = Assets.Sprite("HeartLost");
        end.hearts = Enumerable.Range(1, 5).Select(i => UiImage("ArenaEndHeart" + i, t, end.heartImg)).ToArray();
        end.killedImage = UiImage("ArenaEndKilledImage", t, Assets.Sprite("UFO"));
        end.killedText = UiTmp("ArenaEndKilled", t, "");
        end.roundText = UiTmp("ArenaEndRound", t, "");
        end.roundExpText = UiTmp("ArenaEndRoundExp", t, "");
        end.finishedTextColor = Color.green;
        end.notFinishedTextColor = Color.gray;
        end.scoreText = UiTmp("ArenaEndScore", t, "");
        end.bestScoreText = UiTmp("ArenaEndBestScore", t, "");
        end.xpUI = MenuXPBar(t);
        end.collectibleShowerPS = new[] { UiObject("ArenaEndDiamondShower", t, true, typeof(ParticleSystem)).GetComponent<ParticleSystem>() };

        var next = UiButton("ArenaNextRoundButton", t, end.NextRound);
        var restart = UiButton("ArenaRestartButton", t, end.RestartArena);
        var home = UiButton("ArenaHomeButton", t, end.GoHome);
        var ranks = UiButton("ArenaRanksButton", t, menus.OpenArenaRanks);
        end.EarnHeartButton = UiButton("ArenaHeartButton", t, end.RewardedForHeart);
        end.EarnHeartButton.gameObject.AddComponent<Animator>();
        end.blingBling = UiImage("ArenaHeartBling", t, Assets.Sprite("Bling")).gameObject;
        end.endArenaButtons = new[] { restart, home, ranks };
        end.allButtons = new[] { next, restart, home, ranks, end.EarnHeartButton };
        return end.gameObject;
    }

    /// <summary>The locked arena button's animator, with the clip that opens the lock when it plays.</summary>
    static Animator MenuArenaUnlockAnimator(Button locked)
    {
        locked.gameObject.AddComponent<ArenaUnlockClip>();
        return locked.gameObject.AddComponent<Animator>();
    }
}

/// <summary>
/// Stands in for the arena unlock clip: once its Animator plays (is enabled), the lock has opened
/// and the locked arena button can be pressed.
/// </summary>
public class ArenaUnlockClip : MonoBehaviour
{
    void Update()
    {
        if (GetComponent<Animator>().enabled)
            GetComponent<Button>().interactable = true;
    }
}
