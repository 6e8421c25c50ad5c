/*
 * Tracks the copter's hearts and ends the round. Enemy bullet hits lower life and refresh the UI,
 * reaching zero calls lose, and touching the level finish calls win. Both endings stop arena
 * spawning and the arena timer and set level state on GameManager. After a 2 second Sequence
 * delay, they either show the lost canvas or load the menu scene with an EndArena or EndGame
 * status. The lost and won flags let each ending run once and block the other.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using PeldeLix.Module.Invoke;
using UnityEngine;

public class CopterLifeController : MonoBehaviour
{
    public int startingLife = 5;
    public int life { get; private set; }
    public GameObject explosionPrefab;

    bool lost;
    bool won;

    


    public int ShakePresetIndex=2;

	[Header("Explosion")]
	public float slowMotionDuration = 2f;
	public float slowMotionStrength = 0.3f;

	void Start()
	{
		// Hardcore levels start with one heart, arena levels take arenaState.previousHearts, and
		// all others use startingLife.
		life = GameManager.Instance.levelManager.currentLevel.level.isHardCore ? 1
			: GameManager.Instance.levelManager.currentLevel.level.isArena ? GameManager.Instance.arenaState.previousHearts
			: startingLife;
		updateLifeUI();
        
    }


	void lose()
	{
		// This guard stops repeated hits after death from restarting the end sequence.
		if (lost)
			return;
		lost = true;

		StopArenaSpawn();

        GetComponent<CopterController>().enabled = false;
		GameManager.Instance.levelManager.currentLevel.playerDied = true;
		Sequence.Create().AddDelay( 2f )
			.AddMethod( () =>
			{
				if (GameManager.Instance.levelManager.currentLevel.level.isArena)
				{
					GameManager.Instance.arenaState.wonRound = false;
					GameManager.Instance.status = GameStatus.EndArena;
					GameManager.Instance.LoadYourAsyncScene( GameManager.Instance.menuScene );
				}
				else
				{
					GameManager.Instance.levelManager.currentLevel.inGameUiManager.ShowLostCanvas();
				}
			} )
			.Run();
		// The explosion, the copter's destruction and the time slowdown happen only when an
		// explosion prefab is set.
		if (explosionPrefab != null)
		{
			Instantiate( explosionPrefab, transform.position, Quaternion.identity );

            Destroy(gameObject);

			startSlowMotion();
        }
	}

	public void win( bool freezeCopter = false )
	{
		// A copter that lost and still drifts into the finish during the delay does not win.
		if (won || lost)
			return;
		StopArenaSpawn();
		won = true;

		// Freezing disables input and zeroes velocity and gravity so the copter stays where it
		// touched the finish.
		if (freezeCopter)
		{
			GetComponent<CopterController>().enabled = false;
			GetComponent<Rigidbody2D>().velocity = Vector3.zero;
			GetComponent<Rigidbody2D>().gravityScale = 0;
		}

		// The finish time is read from the in-game UI now, so the 2 second wait below is not
		// counted.
		GameManager.Instance.levelManager.currentLevel.time = GameManager.Instance.levelManager.currentLevel.inGameUiManager.GetTime();
		GameManager.Instance.levelManager.currentLevel.levelFinished = true;
		Sequence.Create().AddDelay(2f)
			.AddMethod(() =>
			{
				GameManager.Instance.arenaState.wonRound = true;
				GameManager.Instance.status = GameManager.Instance.levelManager.currentLevel.level.isArena ? GameStatus.EndArena :  GameStatus.EndGame;
				GameManager.Instance.LoadYourAsyncScene( GameManager.Instance.menuScene );
			} )
			.Run();
		if (GameManager.Instance.levelManager.currentLevel.level.isArena)
		{
			startSlowMotion();
		}
	}

	public void updateLifeUI() 
	{
		GameManager.Instance.levelManager.currentLevel.UpdateLifeUI(life);
		if(GameManager.Instance.levelManager.currentLevel.level.isArena)
		{
			// In arena levels the current heart count is also mirrored into
			// arenaState.totalHearts.
			GameManager.Instance.arenaState.totalHearts = life;
		}
    }

    void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.CompareTag("EnemyBullet"))
        {
			// Hits after the round has ended are ignored, so life cannot drop further or trigger
			// lose again.
			if (lost || won)
				return;
            ProCamera2DShake.Instance.ShakeUsingPreset(ShakePresetIndex);//your index in the Shake Presets
            life -= 1;
            updateLifeUI();
            if (life <= 0)
            {
                lose();
            }
            


            GameManager.Instance.levelManager.currentLevel.playCopterHit();
        }
    }

	void OnTriggerEnter2D(Collider2D other)
	{
		if (other.gameObject.CompareTag("LevelFinish"))
		{
			win(true);
		}
	}

	private void startSlowMotion()
	{
		(1f).CountTo(slowMotionStrength, 0.4f,
			(value) =>
			{
				Extensions.SetTimeScale(value);
			},
			() =>
			{
				Sequence.Create()
					.AddDelay(slowMotionDuration * slowMotionStrength)
					.AddMethod(() =>
					{
						(slowMotionStrength).CountTo(1f, 0.1f, (value) =>
						{
							Extensions.SetTimeScale(value);
						});
					})
					.Run();
			});
	}

	private void StopArenaSpawn()
	{
		var arenaSpawner = FindObjectOfType<ArenaSpawner>();
		if (arenaSpawner != null && arenaSpawner.spawnSequence != null)
		{
			arenaSpawner.spawnSequence.StopNow();
		}
		var timer = FindObjectOfType<ArenaTimer>();
		if (timer != null)
			timer.enabled = false;
	}
}
