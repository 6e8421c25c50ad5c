/*
 * Tracks the progress of one level run. It counts the enemies and collectibles placed under scene
 * holders, keeps the killed, collected and life counters, mirrors them into the in-game UI and,
 * when the run ends, turns them into star flags saved on the Level. StartLevel must run first,
 * because it finds the scene objects and the InGameUIManager that Collect, kill, the UI updaters
 * and the hit feedback all write to. Collect and kill also add to the shared arena state on
 * GameManager.Instance. EndGame compares the run counters with the totals to award stars.
 */
using PeldeLix.Module.Invoke;
using UnityEngine;

[System.Serializable]
public class CurrentLevel
{
    public Level level;

    public bool playerDied = false;
    public bool levelFinished = false;

    public int startingLife = 5;
    public GameObject currentCopter;
    public SpriteRenderer currentCopterSpriteRenderer;
    public int remainingLife;
    public int killedEnemies = 0;
    public int collectedCollectibles = 0;
    public float time = 0;

    private GameObject enemiesHolder;
    private GameObject collectiblesHolder;

    public int totalCollectibles { get; private set; }
    public int totalEnemies { get; private set; }

    private GameObject pathHolder;
    [HideInInspector]
    public InGameUIManager inGameUiManager;

    public void StartLevel(Level l)
    {
        level = l;
        enemiesHolder = GameObject.Find("Enemies");
        collectiblesHolder = GameObject.Find("Collectibles");

        // Totals are the child counts of the holders at level start, so each enemy or collectible
        // must be a direct child of its holder; AddComboCollectibles can raise the collectible
        // total later.
        totalEnemies = enemiesHolder.transform.childCount;
        totalCollectibles = collectiblesHolder.transform.childCount;
        killedEnemies = 0;
        collectedCollectibles = 0;
        remainingLife = startingLife;

        inGameUiManager = GameObject.Find("InGameUI").GetComponent<InGameUIManager>();
        // The UI is filled before the path check, so the early return below still leaves the
        // counters shown.
        UpdateInGameUI();

        pathHolder = GameObject.Find("EnemiesPaths");
        if (pathHolder == null)
        {
            Debug.LogWarning("GameObject \"EnemiesPaths\" not found !");
            return;
        }
        // Moves every object tagged EnemyPath under the single EnemiesPaths holder; when that
        // holder is missing, the method returns after a warning and the paths stay where they are.
        GameObject[] paths = GameObject.FindGameObjectsWithTag("EnemyPath");
        foreach (GameObject path in paths)
            path.transform.parent = pathHolder.transform;
    }
    public void EndGame(bool finished)
    {
        level.finished = finished;


        // Stars are recomputed only on a finished run, but Save and updateUI below run either way,
        // so a loss is recorded too.
        if (finished)
        {
            level.unlockNextLevel((level.isHardCore));
            level.nbStars = 0;

            // Each star flag is sticky: once earned, it counts on every later finish even if this
            // run misses it. Example: enemiesStar already set, lifeStar earned now and
            // collectibles missed gives nbStars 2.
            if (level.enemiesStar)
            {
                level.nbStars += 1;
            }
            else if (killedEnemies == totalEnemies)
            {
                level.nbStars += 1;
                level.enemiesStar = true;
            }
            if (level.lifeStar)
            {
                level.nbStars += 1;
            }
            else if (level.isHardCore || remainingLife == startingLife)
            {
                level.nbStars += 1;
                level.lifeStar = true;
            }
            if (level.collectiblesStar)
            {
                level.nbStars += 1;
            }
            else if (collectedCollectibles == totalCollectibles)
            {
                level.nbStars += 1;
                level.collectiblesStar = true;
            }

            // Each of the three checks adds at most one, so nbStars tops out at 3 and perfect is
            // set only when all three stars are held.
            if (level.nbStars >= 3)
            {
                level.nbStars = 3;
                level.perfect = true;
            }
        }

        level.Save();
        level.updateUI();
    }

    public void Collect(int i = 1)
    {
        // Adds to both this run's count and the arena-wide count, then refreshes the level diamond
        // text and the arena diamond text.
        collectedCollectibles += i;
        GameManager.Instance.arenaState.collectedCollectibles += i;
        inGameUiManager.collectiblesCountText.text = collectedCollectibles.ToString();
        inGameUiManager.diamondsTextArena.text = GameManager.Instance.arenaState.collectedCollectibles.ToString();
    }

    public void kill(int i = 1)
    {
        killedEnemies += i;
        inGameUiManager.enemiesCountText.text = killedEnemies.ToString();
        GameManager.Instance.arenaState.enemiesKilled += i;
    }

    public void AddComboCollectibles(int count)
    {
        // Raising the total means the collectibles star in EndGame also needs these extra
        // collectibles.
        totalCollectibles += count;
        inGameUiManager.collectiblesTotalText.text = totalCollectibles.ToString();
    }

    public void UpdateInGameUI()
    {
        inGameUiManager.enemiesTotalText.text = totalEnemies.ToString();
        inGameUiManager.collectiblesTotalText.text = totalCollectibles.ToString();
        inGameUiManager.collectiblesCountText.text = collectedCollectibles.ToString();
        inGameUiManager.enemiesCountText.text = killedEnemies.ToString();
    }

    public void UpdateLifeUI(int life)
    {
        remainingLife = life;

        // Hearts with an index below life show as full. Example: life 2 with five hearts gives
        // indices 0 and 1 full and 2 to 4 lost. heartsArena is indexed with the same i, so it
        // needs at least as many entries as hearts.
        for (int i = 0; i < inGameUiManager.hearts.Count; i++)
        {
            inGameUiManager.hearts[i].sprite = i < life ? inGameUiManager.heartFull : inGameUiManager.heartLost;
            inGameUiManager.heartsArena[i].sprite = i < life ? inGameUiManager.heartFull : inGameUiManager.heartLost;
        }
    }

    public void playCopterHit()
    {
        // Builds one timed sequence per call. With the defaults of 3 repeats and 0.1 speed, each
        // repeat is flash, 0.1, white, 0.1, reset. A 0.1 gap separates repeats but does not follow
        // the last one, so the whole feedback lasts 0.8.
        Sequence s = Sequence.Create();
        SpriteRenderer cSr = currentCopterSpriteRenderer;
        for (int n = 0; n < inGameUiManager.copterHitFeedbackRepeatCount; n++)
        {
            // Only the first repeat toggles the red and then the white screen overlays; later
            // repeats flash the copter sprite alone.
            bool border = n == 0;
            s.AddMethod(() =>
            {
                if (border)
                {
                    inGameUiManager.copterHitFeedbackRed.SetActive(true);
                }
                // The field is read when each step runs, not when it is queued, so a renderer
                // cleared mid-sequence is simply skipped.
                if (currentCopterSpriteRenderer != null)
                {
                    currentCopterSpriteRenderer.material.SetFloat(inGameUiManager.hitMaterialKey, 1f);
                    currentCopterSpriteRenderer.color = inGameUiManager.hitColor;
                }
            }).AddDelay(inGameUiManager.copterHitFeedbackSpeed)
            .AddMethod(() =>
            {
                if (border)
                {
                    inGameUiManager.copterHitFeedbackRed.SetActive(false);
                    inGameUiManager.copterHitFeedbackWhite.SetActive(true);
                }
                if (currentCopterSpriteRenderer != null)
                {
                    currentCopterSpriteRenderer.color = Color.white;
                }
            }).AddDelay(inGameUiManager.copterHitFeedbackSpeed)
            .AddMethod(() =>
            {
                if (border)
                {
                    inGameUiManager.copterHitFeedbackWhite.SetActive(false);
                }
                if (currentCopterSpriteRenderer != null)
                {
                    currentCopterSpriteRenderer.material.SetFloat(inGameUiManager.hitMaterialKey, 0f);
                }
            });

            if (n < inGameUiManager.copterHitFeedbackRepeatCount - 1)
            {
                s.AddDelay(inGameUiManager.copterHitFeedbackSpeed);
            }
        }
        s.Run();
    }
}
