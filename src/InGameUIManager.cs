/*
 * Drives the in-game HUD of a level scene. On Awake it starts fading out the loading screen,
 * starts the in-game music and shows either the standard UI or the arena UI depending on
 * LevelManager.inArena. CurrentLevel writes counters, hearts and hit feedback into the public
 * fields here, while the buttons call Pause, Unpause, the sound toggles, GoHome and RestartLevel.
 * Pausing and unpausing ramp Time.timeScale instead of setting it at once. timeSpent counts scaled
 * time for the analytics sent by ShowLostCanvas.
 */
using PeldeLix.Module;
using PeldeLix.Module.Invoke;
using PeldeLix.Module.ShopLocal;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InGameUIManager : MonoBehaviour
{
    [Header("Main UI")]
    public GameObject standardUI;
    public GameObject arenaUI;

    [Header("Controls")]
    public GameObject joystick;
    public GameObject fireButton;
    public GameObject tutoArrows;

    [Header("Hearts")]
    public List<Image> hearts;
    public Sprite heartFull;
    public Sprite heartLost;

    [Header("Texts")]
    public TMPro.TMP_Text enemiesCountText;
    public TMPro.TMP_Text collectiblesCountText;
    public TMPro.TMP_Text enemiesTotalText;
    public TMPro.TMP_Text collectiblesTotalText;


    [Header("Copter Hit Feedback")]
    public GameObject copterHitFeedbackRed;
    public GameObject copterHitFeedbackWhite;
    public Color hitColor;
    public float copterHitFeedbackSpeed = 0.1f;
    public int copterHitFeedbackRepeatCount = 3;
    [HideInInspector]
    public string hitMaterialKey = "WhiteFilter";


    [Header("Pause")]
    public Animator pauseAnimator;
    public Image pauseMusicButtonImg;
    public Image pauseFXButtonImg;
    public Button homeButton;
    public Button pauseButton;
    public Button replayButton;

    public Sprite MusicOnSprite;
    public Sprite MusicOffSprite;
    public Sprite FXOnSprite;
    public Sprite FXOffSprite;
    public TMPro.TMP_Text CurrentLevelText;

    public AudioSourcePlayer swooshPlayer;
    public AudioClip swooshIn;
    public AudioClip swooshOut;

    [Header("Lost UI")]
    public GameObject LostCanvas;

    [Header("Loading UI")]
    public RawImage LoadingCanvas;
    public Image LoadingAlien;
    public TMPro.TMP_Text LoadingText;
    public float fadeDelay;
    public float fadeDuration;

    [Header("Arena")]
    public List<Image> heartsArena;
    public TMPro.TextMeshProUGUI timeTextArena;
    public TMPro.TextMeshProUGUI diamondsTextArena;
    public TMPro.TextMeshProUGUI startRoundTextArena;
    public TMPro.TextMeshProUGUI endTimeTextArena;


    private float timeSpent = 0;

    void Awake()
    {
        // Any failure during setup is logged and the loading canvas is hidden, so the player is
        // not left behind the loading screen.
        try
        {
            FadeOutLoading();

            SoundManager.Instance.SetPause(false, 0f);
            SoundManager.Instance.startInGameMusic();

            bool inArena = GameManager.Instance.levelManager.inArena;
            standardUI.SetActive(!inArena);
            arenaUI.SetActive(inArena);

            diamondsTextArena.text = "0";
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            LoadingCanvas.gameObject.SetActive(false);
        }
    }

    void OnEnable()
    {
        // Replay stays disabled until a pause ramp has finished; Unpause disables it again.
        replayButton.interactable = false;
    }

    // Update is called once per frame
    void Update()
    {
        // Time.deltaTime is scaled, so time spent at timeScale 0 while paused adds nothing.
        timeSpent += Time.deltaTime;
    }

    public float GetTime()
    {
        return timeSpent;
    }

    public void FadeOutLoading()
    {
        LoadingCanvas.gameObject.SetActive(true);
        // After fadeDelay, the alphas of the canvas, alien and text count from 1 to 0 over
        // fadeDuration, and then the canvas is hidden and the round text shown. If the alien or
        // the text is missing, the canvas is hidden at once.
        Sequence.Create().AddDelay(fadeDelay).AddMethod(() =>
        {
            if (LoadingAlien == null || LoadingText == null)
            {
                LoadingCanvas.gameObject.SetActive(false);
                ActivateStartRoundText();
                return;
            }
            // Color is a struct, so these copies are edited and assigned back on each step instead
            // of setting alpha on the properties directly.
            Color cLoading = LoadingCanvas.color, cAlien = LoadingAlien.color, cText = LoadingText.color;
            Extensions.CountTo(1, 0, fadeDuration, (val) =>
            {
                cLoading.a = val;
                cAlien.a = val;
                cText.a = val;
                LoadingCanvas.color = cLoading;
                LoadingAlien.color = cAlien;
                LoadingText.color = cText;
            }, () =>
            {
                LoadingCanvas.gameObject.SetActive(false);
                ActivateStartRoundText();
            });
        }).Run();

        // Fallback: after a delay of 2, the canvas is hidden and the round text shown if the fade
        // has not already done so. Example: fadeDelay 1 and fadeDuration 2 leave the canvas still
        // active at 2, so it is cut off here.
        Sequence.Create().AddDelay(2).AddMethod(() =>
        {
            if (LoadingCanvas.gameObject.activeSelf)
            {
                LoadingCanvas.gameObject.SetActive(false);
                ActivateStartRoundText();
            }
        }).Run();
    }

    public void ActivateStartRoundText()
    {
        startRoundTextArena.gameObject.SetActive(true);
        startRoundTextArena.text = "Round " + GameManager.Instance.arenaState.roundNb;
    }

    public void GoHome()
    {
        Extensions.SetTimeScale(1);
        GameManager.Instance.status = GameStatus.MainMenu;
        GameManager.Instance.LoadYourAsyncScene(GameManager.Instance.menuScene);
    }

    public void RestartLevel()
    {
        Extensions.SetTimeScale(1);
        // Restores normal time, because the pause ramp may have left it at 0, then restarts by
        // passing the current Level back to LevelManager.StartLevel.
        GameManager.Instance.levelManager.StartLevel(GameManager.Instance.levelManager.currentLevel.level);
    }

    public void ShowLostCanvas()
    {
        LostCanvas.SetActive(true);
        SoundManager.Instance.startLoseJingle();
        LevelManager lManager = GameManager.Instance.levelManager;
        // Reports the loss together with the run's counters and GetTime, which is the scaled time
        // since this manager was created.
        GameManager.Instance.analyticsManager.EndGame(false,
            lManager.currentLevel.level,
            PeldeLix.Module.ShopLocal.ShopManager.Instance.playersItem,
            PeldeLix.Module.ShopLocal.ShopManager.Instance.nbUnlocked,
            lManager.getNbUnlocked(),
            GetTime(),
            lManager.currentLevel.killedEnemies,
            lManager.currentLevel.remainingLife,
            lManager.currentLevel.collectedCollectibles);
    }

    public void Pause()
    {
        swooshPlayer.Play(swooshIn, -1);
        pauseMusicButtonImg.sprite = SoundManager.Instance.musicOn ? MusicOnSprite : MusicOffSprite;
        pauseFXButtonImg.sprite = SoundManager.Instance.fxOn ? FXOnSprite : FXOffSprite;
        pauseAnimator.SetTrigger("Pause");
        // Ramps the time scale from its current value to 0 with a duration argument of 1; the
        // replay button becomes usable only when the ramp completes.
        Extensions.CountTo(Time.timeScale, 0, 1, (value) =>
        {
            Extensions.SetTimeScale(value);
        }, () =>
        {
            replayButton.interactable = true;
        });
        bool inArena = GameManager.Instance.levelManager.currentLevel.level.isArena;
        CurrentLevelText.text = inArena ? GameManager.Instance.arenaState.roundNb.ToString() : GameManager.Instance.levelManager.currentLevel.level.number.ToString();
        // In the arena, replay is hidden and home is disabled, so a round cannot be restarted or
        // left from the pause menu.
        if (inArena)
        {
            GameManager.Instance.levelManager.currentLevel.inGameUiManager.replayButton.gameObject.SetActive(false);
            GameManager.Instance.levelManager.currentLevel.inGameUiManager.homeButton.interactable = false;
        }
        SoundManager.Instance.SetPause(true, -1f);
    }

    public void Unpause()
    {
        replayButton.interactable = false;
        swooshPlayer.Play(swooshOut, -1);
        pauseAnimator.SetTrigger("Unpause");
        // Starts from the current time scale, so an unpause during the pause ramp begins from the
        // partly slowed value.
        Extensions.CountTo(Time.timeScale, 1, 1, (value) =>
        {
            Extensions.SetTimeScale(value);
        });
        SoundManager.Instance.SetPause(false, -1f);
    }

    public void MusicClick()
    {
        SoundManager.Instance.swapMusic();
        pauseMusicButtonImg.sprite = SoundManager.Instance.musicOn ? MusicOnSprite : MusicOffSprite;
    }

    public void FXClick()
    {
        SoundManager.Instance.swapFX();
        pauseFXButtonImg.sprite = SoundManager.Instance.fxOn ? FXOnSprite : FXOffSprite;
    }

    public void hideButtons()
    {
        joystick.SetActive(false);
        fireButton.SetActive(false);
    }

    /// <summary>
    /// The tutorial arrows follow withTuto, so a plain ShowButtons call also hides them.
    /// </summary>
    public void ShowButtons(bool withTuto = false)
    {
        joystick.SetActive(true);
        fireButton.SetActive(true);
        tutoArrows.SetActive(withTuto);
    }

    public void ShowTutoArrow()
    {
        tutoArrows.SetActive(true);
    }

    public void HideTutoArrow()
    {
        tutoArrows.SetActive(false);
    }
}
