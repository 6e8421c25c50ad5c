/*
 * Plays level 1 through its menus and checks what the player would see and hear. PlayTest holds
 * the shared helpers. Play runs the start script with the stick already held, Current reaches the
 * level state through GameManager, and Count, Playing, Velocity and Shakes read objects in the
 * scene. Its Dispose fails the test on any engine error. Each test drives input with Do commands
 * such as stick, fire, click and wait, then asserts either on the text screen that Do returns or
 * on objects and components directly.
 */
using System;
using System.Linq;
using Com.LuisPedroFonseca.ProCamera2D;
using Destructible2D;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// Tests that play level 1 from the start command (Menu, level selection, the level's button); no
/// game callback may throw.
/// </summary>
public abstract class PlayTest : MenuTest, IDisposable
{
    protected static CurrentLevel Current => GameManager.Instance.levelManager.currentLevel;

    /// <summary>Starts level 1 in a mode, with the stick held so that the copter hovers at Spawn.</summary>
    protected static GameObject Play(string mode = "NormalModeButton")
    {
        StartGame();
        // The stick is set before the menus so it is already held when the copter spawns; wait 1
        // lets the level start before its copter is read.
        Do("stick 0 0.4905", "wait 3", "click LevelsButton", "click " + mode, "click Level1Button", "wait 1");
        return Current.currentCopter;
    }

    /// <summary>
    /// Only active objects count, so a grenade that is switched off after exploding no longer does.
    /// </summary>
    protected static int Count(string name) => Engine.Objects.Count(g => g.activeInHierarchy && g.name == name);

    /// <summary>
    /// True if any audio source on the named object or its children is playing.
    /// </summary>
    protected static bool Playing(string name) => GameObject.Find(name).GetComponentsInChildren<AudioSource>().Any(a => a.isPlaying);

    protected static Vector2 Velocity(string name) => GameObject.Find(name).GetComponent<Rigidbody2D>().velocity;

    protected static int Shakes => Camera.main.GetComponent<ProCamera2DShake>().shakeCount;

    void IDisposable.Dispose()
    {
        // Errors are copied before the base Dispose and asserted after it, so cleanup still runs
        // when the test fails on an error.
        var errors = Engine.Errors.ToList();
        Dispose();
        Assert.Empty(errors);
    }
}

public class PlayTests : PlayTest
{
    [Fact]
    public void LevelButtonStartsTheLevelWithCopterHudAndMusic()
    {
        StartGame();
        // The loading text shows as soon as the level is picked, before any wait.
        Assert.Contains("LoadingText: LOADING", Do("wait 3", "click LevelsButton", "click Level1Button"));
        string screen = Do("wait 0.1");
        Assert.Contains("Classic(Clone) at (-14.0, 1.0)", screen);
        // Level 1 starts with 3 enemies, 3 pickups and all 5 hearts full.
        Assert.Contains("EnemiesKilled: 0\n  EnemiesTotal: 3\n  PickupsCollected: 0\n  PickupsTotal: 3", screen);
        Assert.Equal(5, screen.Split('\n').Count(l => l.EndsWith("HeartFull")));
        Assert.True(GameObject.Find("LoadingCanvas").activeSelf);
        // By 0.9 s in, the round text has gone and the loading canvas is destroyed.
        Assert.DoesNotContain("RoundText", Do("wait 0.8"));
        Assert.Null(GameObject.Find("LoadingCanvas"));
        var music = Camera.main.GetComponent<AudioSource>();
        Assert.True(music.isPlaying && music.clip == SoundManager.Instance.inGameMusic);
        // The win jingle switches Snapshot to JingleOnly, and after 3.1 s it is back to AllSounds.
        SoundManager.Instance.startWinJingle();
        Assert.Equal("JingleOnly", Snapshot);
        Engine.Run(3.1f);
        Assert.Equal("AllSounds", Snapshot);
    }

    [Fact]
    public void StickFliesTheCopterAtCappedSpeedsWithWaterSounds()
    {
        var copter = Play();
        var body = copter.GetComponent<Rigidbody2D>();
        // At full right the speed settles between 6 and 6.4 and the copter tilts to 345, that is
        // -15 degrees; the precision of 1 compares to one decimal place.
        Do("stick 1 0.4905", "wait 1.5");
        Assert.InRange(body.velocity.x, 6, 6.4f);
        Assert.Equal(345, copter.transform.eulerAngles.z, 1);
        // After 3.2 s the copter is between x 3 and 6, and its speed has dropped to between 2 and
        // 2.4 while the stick is still held right.
        Do("wait 1.7");
        Assert.InRange(copter.transform.position.x, 3, 6);
        Assert.InRange(body.velocity.x, 2, 2.4f);
        // Full left flips the copter by setting its x scale to -1 and tilts it to 15 degrees.
        Do("stick -1 0.4905", "wait 0.5");
        Assert.Equal(-1, copter.transform.localScale.x);
        Assert.Equal(15, copter.transform.eulerAngles.z, 1);
        Do("wait 1");
        Assert.InRange(body.velocity.x, -6.4f, -5);
        // Pushing down: the water-in sound plays by 1.6 s, and the water-out sound only after 0.4
        // s more.
        Do("stick 0 -1", "wait 1.6");
        Assert.True(Playing("WaterInAudioSource"));
        Assert.False(Playing("WaterOutAudioSource"));
        Do("wait 0.4");
        Assert.True(Playing("WaterOutAudioSource"));
    }

    [Fact]
    public void FireShootsCoolsDownAndHitsExplodeWithDebris()
    {
        Play();
        Do("fire", "wait 0.1");
        // The grenade object is kept so the test can check later that the next shot reuses it.
        var grenade = GameObject.Find("Grenade(Clone)");
        Assert.True(Playing("MissileFireAudioSource"));
        // The cooldown fill reads 8% 0.1 s after firing and 78% at 0.8 s.
        Assert.Contains("[image] CooldownFill 8%", Do());
        Assert.True(Velocity("Grenade(Clone)").y > 0);
        // Firing during the cooldown does nothing: there is still one grenade, now falling.
        Do("fire", "wait 0.6");
        Assert.Equal(1, Count("Grenade(Clone)"));
        Assert.True(Velocity("Grenade(Clone)").y < 0);
        Assert.Contains("[image] CooldownFill 78%", Do("wait 0.1"));
        Do("wait 0.1");
        // At 0.9 s the grenade has hit, is switched off, and has left 7 debris objects.
        Assert.False(grenade.activeSelf);
        Assert.Equal(7, Count("UFODebris(Clone)"));
        Assert.True(Playing("MissileExplosionsAudioSource"));
        // By 1.1 s the fill shows no percentage, and firing works again, bringing back the same
        // grenade object.
        Assert.Contains("[image] CooldownFill\n", Do("wait 0.2"));
        Do("fire", "wait 0.1");
        Assert.True(grenade.activeSelf);
    }

    [Fact]
    public void BulletsKillAnEnemyWhichCountsAndExplodesAndEnemiesFire()
    {
        var copter = Play();
        // Gives the copter the Straight weapon before shooting.
        copter.GetComponent<ShootController>().fire = Assets.Weapon("Straight");
        var ufo = GameObject.Find("UFO1");
        // One hit leaves UFO1 at 10 life; the second kills it, which is counted both on screen and
        // in arenaState, and it is retagged ExplodedEnemy.
        Do("fire", "wait 0.7");
        Assert.Equal(10, ufo.GetComponent<EnemyLife>().life);
        string screen = Do("fire", "wait 0.7");
        Assert.Contains("EnemiesKilled: 1", screen);
        Assert.DoesNotContain("UFO1 at", screen);
        Assert.Equal(1, GameManager.Instance.arenaState.enemiesKilled);
        Assert.Equal("ExplodedEnemy", ufo.tag);
        // UFO2 becomes afraid when UFO1 dies.
        Assert.True(GameObject.Find("UFO2").GetComponent<UFOAnimationController>().isAfraid);
        Do("wait 1");
        Assert.Null(GameObject.Find("UFO1"));
        // UFO1 is destroyed a second later, with no UFO bullets in flight yet.
        Assert.Equal(0, Count("UFOBullet(Clone)"));
        // Once the copter moves right, UFO2 fires at it: the bullet's direction is within 0.3 of
        // the line from UFO2 to the copter.
        Do("stick 1 0.4905", "wait 0.6");
        Vector2 aim = copter.transform.position - GameObject.Find("UFO2").transform.position;
        Assert.True((Velocity("UFOBullet(Clone)").normalized - aim.normalized).magnitude < 0.3f);
    }

    [Fact]
    public void TouchingAPickupCountsItAndItGoes()
    {
        Play();
        // Flying right for 0.8 s picks up Diamond1, which leaves the screen, and the arena diamond
        // text shows 1.
        string screen = Do("stick 1 0.4905", "wait 0.8");
        Assert.Contains("PickupsCollected: 1", screen);
        Assert.DoesNotContain("Diamond1", screen);
        Assert.Contains("Diamond2 at", screen);
        Assert.Equal("1", Current.inGameUiManager.diamondsTextArena.text);
    }

    [Fact]
    public void HardcoreCopterDiesOfOneHitThenLostCanvasRestarts()
    {
        var copter = Play("HardcoreModeButton");
        // Hardcore mode starts with one full heart and the second already lost.
        Assert.Contains("Heart1 HeartFull\n  [image] Heart2 HeartLost", Do("stick 1 0.4905"));
        // Steps up to 300 frames until the single heart is gone.
        for (int i = 0; i < 300 && Current.remainingLife > 0; i++)
            Engine.Step();
        Assert.Contains("[image] HitFlashRed", Do());
        // The hit flashes red and shakes the camera once.
        Assert.Equal(1, Shakes);
        Assert.Equal(2, Count("Explosion(Clone)")); // the bullet's and the copter's
        Do("wait 0.5");
        // UnityEngine.Object's == is true for a destroyed object even though the reference isn't
        // null, so Assert.Null wouldn't work here.
        Assert.True(copter == null);
        // Time slows to about 0.3; the lost canvas isn't shown at 3 s but is at 4 s, with the lose
        // jingle and exactly one EndGame analytics line.
        Assert.InRange(Time.timeScale, 0.29f, 0.31f);
        Assert.DoesNotContain("LostCanvas", Do("wait 2.5"));
        Assert.Contains("LostTitle: You lost", Do("wait 1"));
        var jingle = SoundManager.Instance.jingleAudioSource;
        Assert.True(jingle.isPlaying && jingle.clip.name == "LoseJingle");
        Assert.Single(Engine.Printed, p => p.StartsWith("Analytics: EndGame Finished=False, Level=1"));
        // The stick is set back to hover before restarting, and the level starts again at the
        // spawn point with one heart.
        string screen = Do("stick 0 0.4905", "click LostRestartButton", "wait 0.3");
        Assert.Contains("Classic(Clone) at (-14.0, 1.0)", screen);
        Assert.Contains("Heart1 HeartFull\n  [image] Heart2 HeartLost", screen);
    }

    [Fact]
    public void LevelFinishFreezesTheCopterAndReturnsToMenuWithEndGame()
    {
        var copter = Play();
        Do("stick 1 0.4905");
        // Steps up to 900 frames until the level reports that it is finished.
        for (int i = 0; i < 900 && !Current.levelFinished; i++)
            Engine.Step();
        float time = Current.time;
        // Holding right, level 1 takes between 6 and 7 s.
        Assert.InRange(time, 6, 7);
        Assert.False(copter.GetComponent<CopterController>().enabled);
        Assert.Contains("Classic(Clone) at (14.4, 1.0)", Do());
        // The copter stays at 14.4 and the level timer stays unchanged for 1.9 s; at 2.1 s the
        // game is back in the menu.
        Assert.Contains("Classic(Clone) at (14.4, 1.0)", Do("wait 1.9"));
        Assert.Equal(time, Current.time);
        Assert.StartsWith("Scene: Menu", Do("wait 0.2"));
        Assert.Equal(GameStatus.EndGame, GameManager.Instance.status);
        Assert.Equal("WinJingle", SoundManager.Instance.jingleAudioSource.clip.name);
    }

    [Fact]
    public void PauseRampsTimeWithMusicFxReplayAndHomeButtons()
    {
        Play();
        Do("click PauseButton");
        // Pausing plays a swoosh and ramps time down: halfway at 0.5 s, with replay not yet
        // pressable, and stopped at 1.1 s.
        Assert.True(Playing("PauseSwoosh"));
        Assert.Contains("[button] PauseReplayButton (can't be pressed)", Do("wait 0.5"));
        Assert.InRange(Time.timeScale, 0.45f, 0.55f);
        Assert.Contains("[button] PauseReplayButton\n", Do("wait 0.6"));
        Assert.Equal(0f, Time.timeScale);
        // The music and FX toggles show their off icons; music is toggled back on before resuming.
        string screen = Do("click PauseMusicButton", "click PauseFXButton", "wait 0.1");
        Assert.Contains("[image] MusicIcon MusicOff", screen);
        Assert.Contains("[image] FXIcon FXOff", screen);
        // Resuming hides the panel and ramps time back up the same way.
        Assert.DoesNotContain("PausePanel", Do("click PauseMusicButton", "click ResumeButton", "wait 0.5"));
        Assert.InRange(Time.timeScale, 0.45f, 0.55f);
        Do("wait 0.6");
        Assert.Equal(1f, Time.timeScale);
        var copter = Current.currentCopter;
        // Replay destroys the copter and spawns a new one at the start; home goes to the menu with
        // time at 1 and status MainMenu.
        Do("click PauseButton", "wait 1.1", "click PauseReplayButton", "wait 0.5");
        Assert.True(copter == null);
        Assert.Contains("Classic(Clone) at (-14.0, 1.0)", Do());
        Assert.StartsWith("Scene: Menu", Do("click PauseButton", "wait 1.1", "click PauseHomeButton", "wait 0.5"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(GameStatus.MainMenu, GameManager.Instance.status);
        // In the arena the pause hides replay and disables home.
        Do("click LevelsButton", "click Level1Button", "wait 1");
        // Swapping the current level's level for arenaLevel is enough to get the arena's pause
        // panel.
        Current.level = GameManager.Instance.levelManager.arenaLevel;
        screen = Do("click PauseButton", "wait 1.1");
        Assert.DoesNotContain("PauseReplayButton", screen);
        Assert.Contains("[button] PauseHomeButton (can't be pressed)", screen);
    }

    [Fact]
    public void AnimatorHandsARequestedSpriteOrTextureToItsDestructibleOnce()
    {
        Play();
        var building = GameObject.Find("Building");
        // Each request set on the D2dAnimator is applied to the renderer on the next frame.
        var animator = building.GetComponent<D2dAnimator>();
        var renderer = building.GetComponent<SpriteRenderer>();
        var cracked = Assets.Sprite("Cracked");
        animator.ReplaceTextureWithSprite = cracked;
        Engine.Step();
        Assert.Same(cracked, renderer.sprite);
        var texture = new Texture2D(16, 16);
        animator.ReplaceTextureWithTexture = texture;
        Engine.Step();
        Assert.Same(texture, renderer.sprite.texture);
        // Setting the sprite back by hand holds after a frame, so the texture request isn't
        // applied again.
        renderer.sprite = cracked;
        Engine.Step();
        Assert.Same(cracked, renderer.sprite);
    }
}
