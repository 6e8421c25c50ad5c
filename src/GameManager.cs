/*
 * Keeps a single manager alive across scenes. It holds references to the other managers and to the
 * arena state, and exposes a status whose every change refreshes the menu UI. When a later copy
 * wakes, it hands control back to the surviving instance through ReachedMenu and then destroys
 * itself. ReachedMenu resets the time scale and sound pause and picks music based on the status.
 * LoadYourAsyncScene loads a scene and runs a callback once it is ready.
 */
using PeldeLix.Module.ShopLocal;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    private GameStatus _status;


    public SceneField menuScene;

    public LevelManager levelManager;
    public ShopManager shopManager;
    public SoundManager soundManager;
    public AnalyticsManager analyticsManager;
    public AdsManager adsManager;
    public GameCenterManager gameCenterManager;
    public ArenaState arenaState;
    public MenusUIManager menusUiManager;

    public static GameManager Instance
    {
        get;
        private set;
    }

    public GameStatus status
    {
        get { return _status; }
        set
        {
            _status = value;
            if (menusUiManager != null)
            {
                menusUiManager.UpdateUI();
            }
        }
    }

    void Awake()
    {
        if (Instance == null)
        {
            Application.targetFrameRate = 60;
            DontDestroyOnLoad(gameObject);
            Instance = this;
            status = GameStatus.MainMenu;
        }
        else
        {
            // The kept instance redoes its menu setup with the status that was set before the
            // load, and then the copy is removed.
            Instance.ReachedMenu();
            Destroy(this.gameObject);
        }

    }

    // Use this for initialization
    public void Start()
    {
        ReachedMenu();
    }

    public void ReachedMenu()
    {
        ArenaState.updateUI(false);

        Extensions.SetTimeScale(1);
        SoundManager.Instance.SetPause(false, 0f);
        // Returning from an ended game or round plays the win jingle; any other status, including
        // the MainMenu set by GoHome, plays the home music.
        if (status == GameStatus.EndGame || status == GameStatus.EndRound)
        {
            soundManager.startWinJingle();
        }
        else
        {
            soundManager.startHomeMusic();
        }
    }

    public void LoadYourAsyncScene(SceneField s, System.Action a = null)
    {
        StartCoroutine(SubLoadYourAsyncScene(s, a));
    }

    IEnumerator SubLoadYourAsyncScene(SceneField s, System.Action a = null)
    {
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(s);

        // Wait until the level finish loading
        while (!asyncLoad.isDone)
            yield return null;

        // The time scale is reset after loading, and then one more frame passes before the
        // callback runs.
        Extensions.SetTimeScale(1);
        yield return null;
        if (a != null)
        {
            a();
        }
    }
}
