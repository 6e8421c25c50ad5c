// The level scenes "Level1".."Level3" (build indexes 1 to 3) and the enemy and pickup prefabs. The
// camera sees the whole level: the copter spawns on the left (Spawn) and flies right, past UFOs,
// pickups, a building, a wind zone and over water, to the LevelFinish gate on the right.
using System.Collections.Generic;
using Com.LuisPedroFonseca.ProCamera2D;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>Per level: the enemies (the last of level 3 is the boss) and the pickups.</summary>
    static readonly Vector2[][] levelEnemies =
    {
        new[] { new Vector2(-6, 1), new Vector2(-6, 4.5f), new Vector2(8, -2) },
        new[] { new Vector2(-6, 1), new Vector2(0, 5), new Vector2(6, -2), new Vector2(11, 3) },
        new[] { new Vector2(-6, 1), new Vector2(-6, 4.5f), new Vector2(6, -2), new Vector2(12, 2) },
    };
    /// <summary>
    /// Row number - 1 belongs to level number, as in levelEnemies, which gives three, four and five
    /// diamonds for levels 1 to 3.
    /// </summary>
    static readonly Vector2[][] levelPickups =
    {
        new[] { new Vector2(-10, 1), new Vector2(0, 1), new Vector2(10, 1) },
        new[] { new Vector2(-10, 1), new Vector2(-2, -1), new Vector2(3, 4), new Vector2(10, 1) },
        new[] { new Vector2(-10, 1), new Vector2(-3, 3), new Vector2(0, 1), new Vector2(5, -3), new Vector2(10, 1) },
    };

    static partial void RegisterLevels()
    {
        // Levels take build indexes 1 to LevelCount, so the arena scenes start at LevelCount + 1.
        for (int i = 1; i <= LevelCount; i++)
        {
            // The copy matters because a C# for loop shares one variable across iterations.
            // Lambdas that captured i would all see LevelCount + 1 and index past the arrays.
            int number = i;
            Engine.RegisterScene(LevelScene(number), number, () => BuildLevel(number));
        }
    }

    static void BuildLevel(int number)
    {
        var camera = MainCamera();
        // orthographicSize is half the view height, so 10 shows 20 units vertically. That matches
        // the 20-unit-tall wind zone and finish.
        camera.GetComponent<Camera>().orthographicSize = 10;
        camera.AddComponent<ProCamera2DShake>();

        // Spawn and UFOPath are given size zero, so LevelObject adds no sprite or collider; they
        // are only named, positioned objects.
        LevelObject("Spawn", new Vector2(-14, 1), Vector2.zero);
        // The building's destructible sprite; its animator hands it the sprites its clips request.
        LevelObject("Building", new Vector2(-2, -6), new Vector2(3, 6), "Building").AddComponent<Destructible2D.D2dAnimator>();
        // The wind zone, the water and the finish are triggers, while the building keeps a solid
        // collider.
        LevelObject("WindZone", new Vector2(5, 0), new Vector2(3, 20), "WindZone", true);
        LevelObject("Water", new Vector2(0, -9), new Vector2(36, 2), "Water", true);
        LevelObject("LevelFinish", new Vector2(16, 0), new Vector2(2, 20), "LevelFinish", true);
        new GameObject("EnemiesPaths");
        LevelObject("UFOPath", new Vector2(0, 5), Vector2.zero, "EnemyPath");

        var enemies = new GameObject("Enemies").transform;
        Vector2[] places = levelEnemies[number - 1];
        for (int i = 0; i < places.Length; i++)
        {
            // Only the last entry of level 3 is the boss. Level 3 has four positions, so index 3
            // becomes "Boss" and indexes 0 to 2 become UFO1 to UFO3.
            bool boss = number == 3 && i == places.Length - 1;
            // The copies go under the Enemies object. Reading Assets.UFO or Assets.Boss builds
            // that prefab on first use.
            var enemy = Object.Instantiate(boss ? Assets.Boss : Assets.UFO, places[i], Quaternion.identity, enemies);
            enemy.name = boss ? "Boss" : "UFO" + (i + 1);
        }
        var pickups = new GameObject("Collectibles").transform;
        places = levelPickups[number - 1];
        for (int i = 0; i < places.Length; i++)
            Object.Instantiate(Assets.Pickup, places[i], Quaternion.identity, pickups).name = "Diamond" + (i + 1);

        // The five scene audio sources sit at the root, each with a silent half-second clip of its
        // own name.
        foreach (var name in new[] { "WaterInAudioSource", "WaterOutAudioSource", "MissileFireAudioSource", "MissileExplosionsAudioSource", "BuildingsExplosionsAudioSource" })
            LevelAudio(name, null);

        // A level ignores the returned manager; the arena builder uses it to attach ArenaTimer.
        BuildInGameUI(number);
    }

    /// <summary>
    /// Builds the one in-game canvas used by both levels and arenas: the standard HUD, the arena
    /// HUD, hit flashes, the pause panel, the lost screen and the loading screen. Each part is
    /// wired into an InGameUIManager field, and the manager is returned.
    /// </summary>
    static InGameUIManager BuildInGameUI(int number)
    {
        var ui = new GameObject("InGameUI").AddComponent<InGameUIManager>();
        var root = ui.transform;
        ui.standardUI = Ui<RectTransform>("StandardUI", root).gameObject;
        var hud = ui.standardUI.transform;
        ui.heartFull = Assets.Sprite("HeartFull");
        ui.heartLost = Assets.Sprite("HeartLost");
        ui.hearts = new List<Image>();
        // Each HUD gets five heart images, filled in later from the heartFull and heartLost
        // sprites set above.
        for (int i = 1; i <= 5; i++)
            ui.hearts.Add(Ui<Image>("Heart" + i, hud));
        ui.enemiesCountText = UiTmp("EnemiesKilled", hud, "0");
        ui.enemiesTotalText = UiTmp("EnemiesTotal", hud, "0");
        ui.collectiblesCountText = UiTmp("PickupsCollected", hud, "0");
        ui.collectiblesTotalText = UiTmp("PickupsTotal", hud, "0");
        ui.pauseButton = UiButton("PauseButton", hud, ui.Pause);
        ui.joystick = Ui<Image>("Joystick", root).gameObject;
        ui.fireButton = Ui<Image>("FireButton", root).gameObject;
        ui.tutoArrows = Ui<Image>("TutoArrows", root, false).gameObject;

        // The arena HUD is built in every scene, and the manager gets both HUD roots.
        ui.arenaUI = Ui<RectTransform>("ArenaUI", root).gameObject;
        var arena = ui.arenaUI.transform;
        ui.heartsArena = new List<Image>();
        for (int i = 1; i <= 5; i++)
            ui.heartsArena.Add(Ui<Image>("ArenaHeart" + i, arena));
        ui.timeTextArena = UiTmp("ArenaTime", arena, "");
        ui.diamondsTextArena = UiTmp("ArenaDiamonds", arena, "0");
        ui.endTimeTextArena = UiTmp("ArenaEndTime", arena, "");
        ui.startRoundTextArena = UiTmp("RoundText", arena, "");
        // The round text starts hidden.
        ui.startRoundTextArena.gameObject.SetActive(false);

        ui.copterHitFeedbackRed = Ui<Image>("HitFlashRed", root, false).gameObject;
        ui.copterHitFeedbackWhite = Ui<Image>("HitFlashWhite", root, false).gameObject;
        ui.hitColor = Color.red;

        // The pause panel slides in and out with the pause animator's clips.
        var pause = new GameObject("Pause", typeof(Animator), typeof(PauseClips));
        pause.transform.SetParent(root);
        ui.pauseAnimator = pause.GetComponent<Animator>();
        // These animation events make the "Pause" clip call PanelIn at time 0 and the "Unpause"
        // clip call PanelOut. The panel, created inactive below, therefore changes only through
        // the animator.
        ui.pauseAnimator.AddEvent("Pause", "PanelIn", 0);
        ui.pauseAnimator.AddEvent("Unpause", "PanelOut", 0);
        ui.swooshPlayer = LevelAudio("PauseSwoosh", pause.transform);
        ui.swooshIn = Assets.Clip("SwooshIn", 0.3f);
        ui.swooshOut = Assets.Clip("SwooshOut", 0.3f);
        var panel = Ui<Image>("PausePanel", pause.transform, false).transform;
        // PauseClips needs this reference before a Pause clip fires; otherwise PanelIn would act
        // on a null panel.
        pause.GetComponent<PauseClips>().panel = panel.gameObject;
        // The pause panel shows the number passed in, which is the level or arena number.
        ui.CurrentLevelText = UiTmp("PauseLevelText", panel, number.ToString());
        UiButton("ResumeButton", panel, ui.Unpause);
        ui.replayButton = UiButton("PauseReplayButton", panel, ui.RestartLevel);
        ui.homeButton = UiButton("PauseHomeButton", panel, ui.GoHome);
        UiButton("PauseMusicButton", panel, ui.MusicClick);
        ui.pauseMusicButtonImg = Ui<Image>("MusicIcon", panel);
        UiButton("PauseFXButton", panel, ui.FXClick);
        ui.pauseFXButtonImg = Ui<Image>("FXIcon", panel);
        ui.MusicOnSprite = Assets.Sprite("MusicOn");
        ui.MusicOffSprite = Assets.Sprite("MusicOff");
        ui.FXOnSprite = Assets.Sprite("FXOn");
        ui.FXOffSprite = Assets.Sprite("FXOff");

        // The lost screen starts inactive, with its own home and restart buttons bound to the same
        // manager methods as the pause panel.
        ui.LostCanvas = Ui<Image>("LostCanvas", root, false).gameObject;
        var lost = ui.LostCanvas.transform;
        UiTmp("LostTitle", lost, "You lost");
        UiButton("LostHomeButton", lost, ui.GoHome);
        UiButton("LostRestartButton", lost, ui.RestartLevel);

        // The loading canvas starts active, and the manager gets its fade timings of 0.2 s delay
        // and 0.5 s duration below.
        ui.LoadingCanvas = Ui<RawImage>("LoadingCanvas", root);
        ui.LoadingAlien = Ui<Image>("LoadingAlien", ui.LoadingCanvas.transform);
        ui.LoadingText = UiTmp("LoadingText", ui.LoadingCanvas.transform, "Loading...");
        ui.fadeDelay = 0.2f;
        ui.fadeDuration = 0.5f;
        return ui;
    }

    /// <summary>A placeholder world object: a sprite with a box collider the size of its scale, tagged.</summary>
    static GameObject LevelObject(string name, Vector2 position, Vector2 size, string tag = "Untagged", bool trigger = false)
    {
        var g = new GameObject(name);
        g.tag = tag;
        g.transform.position = position;
        if (size != Vector2.zero)
        {
            // The sprite from Assets.Sprite is one unit square (32 pixels at 32 per unit). Scaling
            // by size therefore makes it cover size units, so the water's (36, 2) becomes a 36 by
            // 2 strip.
            g.transform.localScale = new Vector3(size.x, size.y, 1);
            g.AddComponent<SpriteRenderer>().sprite = Assets.Sprite(name);
            g.AddComponent<BoxCollider2D>().isTrigger = trigger;
        }
        return g;
    }

    static AudioSourcePlayer LevelAudio(string name, Transform parent)
    {
        var g = new GameObject(name, typeof(AudioSource), typeof(AudioSourcePlayer));
        // With a null parent, the source stays at the scene root.
        g.transform.SetParent(parent);
        g.GetComponent<AudioSource>().clip = Assets.Clip(name, 0.5f);
        return g.GetComponent<AudioSourcePlayer>();
    }
}

public static partial class Assets
{
    /// <summary>
    /// Prefab caches; each is filled on the first read of its property.
    /// </summary>
    static GameObject ufo, boss, pickup;

    /// <summary>A UFO: EnemyLife, a gun aimed at the copter, UFOAnimationController and an AfraidDetector child.</summary>
    public static GameObject UFO => ufo ?? (ufo = Enemy("UFO", 20, EnemyWeapon("UFOGun", 1.5f)));

    /// <summary>The boss: a big UFO firing bursts, with an ambient sound that resumes once the copter leaves the wind.</summary>
    public static GameObject Boss
    {
        get
        {
            if (boss == null)
            {
                // The boss has 60 life against a UFO's 20 and fires BossGun every 2 s in burst
                // mode.
                boss = Enemy("Boss", 60, EnemyWeapon("BossGun", 2, true));
                // Scale 2 doubles the 1.5 by 1 collider to 3 by 2 in the world, and the 5 by 8
                // AfraidDetector child to 10 by 16.
                boss.transform.localScale = new Vector3(2, 2, 1);
                var ambient = Engine.NewPrefab("BossAmbient", boss.transform, typeof(AudioSource), typeof(AudioSourcePlayer));
                ambient.GetComponent<AudioSource>().clip = Clip("BossAmbient", 4);
                ambient.GetComponent<AudioSource>().loop = true;
                // The looping ambient child's player is handed to BossAnimationController.
                boss.AddComponent<BossAnimationController>().ambientAudioPlayer = ambient.GetComponent<AudioSourcePlayer>();
            }
            return boss;
        }
    }

    /// <summary>A diamond: a trigger the copter collects.</summary>
    public static GameObject Pickup
    {
        get
        {
            if (pickup == null)
            {
                // global:: is needed because, inside Assets, the name Pickup means this property
                // rather than the Pickup component type.
                pickup = Engine.NewPrefab("Diamond", null, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(global::Pickup));
                pickup.tag = "Collectible";
                pickup.transform.localScale = new Vector3(0.6f, 0.6f, 1);
                pickup.GetComponent<SpriteRenderer>().sprite = Sprite("Diamond");
                pickup.GetComponent<BoxCollider2D>().isTrigger = true;
            }
            return pickup;
        }
    }

    /// <summary>
    /// Shared by UFO and Boss: the prefab gets the Enemy tag, layer 9, EnemyLife with the given
    /// life and the Explosion prefab, and EnemyGun with the given FireType.
    /// </summary>
    static GameObject Enemy(string name, float life, FireType gun)
    {
        var enemy = Engine.NewPrefab(name, null, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Animator), typeof(UFOAnimationController), typeof(EnemyLife), typeof(EnemyGun));
        enemy.tag = "Enemy";
        enemy.layer = EnemyLayer;
        enemy.GetComponent<SpriteRenderer>().sprite = Sprite(name);
        enemy.GetComponent<BoxCollider2D>().size = new Vector2(1.5f, 1);
        enemy.GetComponent<UFOAnimationController>().animator = enemy.GetComponent<Animator>();
        enemy.GetComponent<EnemyLife>().life = life;
        enemy.GetComponent<EnemyLife>().explosionPrefab = Explosion;
        enemy.GetComponent<EnemyGun>().fire = gun;
        // A trigger child of 5 by 8 around the enemy, carrying AfraidDetector.
        var detector = Engine.NewPrefab("AfraidDetector", enemy.transform, typeof(BoxCollider2D), typeof(AfraidDetector));
        detector.GetComponent<BoxCollider2D>().isTrigger = true;
        detector.GetComponent<BoxCollider2D>().size = new Vector2(5, 8);
        return enemy;
    }
}

/// <summary>
/// Stands in for the pause panel's animation clips: the "Pause" clip brings the panel on screen,
/// "Unpause" takes it off.
/// </summary>
public class PauseClips : MonoBehaviour
{
    /// <summary>
    /// Set by BuildInGameUI to the inactive PausePanel.
    /// </summary>
    public GameObject panel;

    /// <summary>
    /// Called by name from the animation events registered on the pause animator.
    /// </summary>
    void PanelIn() { panel.SetActive(true); }

    void PanelOut() { panel.SetActive(false); }
}
