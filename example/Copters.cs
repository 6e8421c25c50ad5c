// Copter prefabs and their weapons: FireType assets, the missiles they fire, explosions, the debris
// thrown off buildings and enemies, and the flash of a shot.
using System.Collections.Generic;
using System.Linq;
using PeldeLix.Module.Pooling;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

public static partial class Assets
{
    /// <summary>Layers: each side's missiles fly through their own side and each other.</summary>
    public const int PlayerLayer = 8, EnemyLayer = 9, PlayerBulletLayer = 10, EnemyBulletLayer = 11;

    /// <summary>
    /// Caches for assets built on first use. Weapons fills the list on its first read and Explosion
    /// builds its prefab on its first read. The shot-flash and debris pools are built by the first
    /// Fire or exploding Missile call that needs them, so every weapon and missile shares one
    /// instance of each.
    /// </summary>
    static List<FireType> weapons;
    static GameObject explosion;
    static PoolObject shootFx, buildingDebris, ufoDebris;

    /// <summary>
    /// A copter prefab: CopterController, ShootController firing the given weapon, CopterLifeController,
    /// a Rigidbody2D, a collider, its "HelicoSprite", the gun's spawn point, the aim point and the
    /// cooldown fill image. Without a weapon the name picks one, so shop copters shoot differently.
    /// </summary>
    public static GameObject Copter(string name, FireType fire = null)
    {
        // The root holds the physics components, the three copter components, the Player tag and
        // layer 8. The children added below are the sprite, the gun's spawn point, the aim point
        // and the cooldown image.
        var copter = Engine.NewPrefab(name, null, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(CopterController), typeof(ShootController), typeof(CopterLifeController));
        copter.tag = "Player";
        copter.layer = PlayerLayer;
        copter.GetComponent<BoxCollider2D>().size = new Vector2(1.5f, 0.8f);
        copter.GetComponent<Rigidbody2D>().drag = 0.5f;
        var sprite = Engine.NewPrefab("HelicoSprite", copter.transform, typeof(SpriteRenderer));
        sprite.GetComponent<SpriteRenderer>().sprite = Sprite(name);
        var gun = Engine.NewPrefab("WeaponSpawnPosition", copter.transform);
        // The gun sits 1.2 units ahead of the centre on local x. That is beyond the 1.5-wide
        // collider's half-width of 0.75, so shots leave from outside the copter's own box.
        gun.transform.localPosition = new Vector3(1.2f, 0, 0);
        var aim = Engine.NewPrefab("FeedbackTarget", copter.transform);
        var controller = copter.GetComponent<CopterController>();
        controller.sr = sprite.GetComponent<SpriteRenderer>();
        controller.powerFly = 20;
        controller.maxSpeed = 6;
        controller.windZoneSpeed = 2;
        // The same FeedbackTarget child is the controller's feedback target here and the shooter's
        // target below.
        controller.feedbackTarget = aim;
        var shoot = copter.GetComponent<ShootController>();
        // Without a given weapon, the name's character codes are summed and taken modulo the
        // weapon count. For example, "Classic" sums to 706, and 706 % 9 = 4 picks Grenade. Reading
        // Weapons here builds the list if it is still empty.
        shoot.fire = fire ?? Weapons[name.Sum(c => c) % Weapons.Count];
        shoot.weaponSpawnPosition = gun.transform;
        shoot.target = aim.transform;
        shoot.cooldownFeedBackImg = Engine.NewPrefab("CooldownFill", copter.transform, typeof(Image)).GetComponent<Image>();
        // The copter, the exploding missiles and the enemies all point at the one Explosion
        // prefab.
        copter.GetComponent<CopterLifeController>().explosionPrefab = Explosion;
        return copter;
    }

    /// <summary>The copters' weapons: Straight, Shotgun, Range, Rocket, Grenade, Bomb, Stinger, Homing, Shrapnel.</summary>
    public static List<FireType> Weapons
    {
        get
        {
            if (weapons == null)
            {
                // After the missile, Fire takes the cooldown, the velocity and the damage.
                // Straight keeps the default damage of 10, while Shotgun deals 5 and Range deals
                // 7.
                var straight = Fire("Straight", FireBehaviour.Straight, Missile<Proj01Controller>("Bullet", false, false), 0.25f, 12);
                var shotgun = Fire("Shotgun", FireBehaviour.Shotgun, Missile<Proj02Controller>("Pellet", false, false), 0.8f, 10, 5);
                // Shotgun has five bullets over a 15 degree opening; Range, below, has three over
                // 10 degrees.
                shotgun.nbOfBulletsForShotgun = 5;
                shotgun.angleOpening = 15;
                shotgun.lifeTime = 0.8f;
                var range = Fire("Range", FireBehaviour.Range, Missile<Proj03Controller>("RangeBullet", false, false), 0.6f, 10, 7);
                range.nbOfBulletsForShotgun = 3;
                range.angleOpening = 10;
                // Rocket and Homing pass a velocity of 0 and get startVelocity, maxVelocity and
                // acceleration from Accelerate instead.
                var rocket = Fire("Rocket", FireBehaviour.Rocket, Missile<RocketMissileController>("Rocket", false, true), 1, 0, 20);
                Accelerate(rocket, 2, 14, 30);
                var grenade = Fire("Grenade", FireBehaviour.Grenade, Missile<Proj05Controller>("Grenade", false, true), 1, 8, 20);
                // Grenade leaves at a fixed 60 degree angle instead of Fire's default horizontal
                // direction.
                grenade.direction = Direction.FixedAngle;
                grenade.fixedAngle = 60;
                grenade.lifeTime = 1.2f;
                var bomb = Fire("Bomb", FireBehaviour.Bomb, Missile<Proj06Controller>("Bomb", false, true), 0.8f, 2, 20);
                // Bomb is the only missile here whose Rigidbody2D gets gravity back after Missile
                // set gravityScale to 0.
                bomb.weaponPrefab.GetComponent<Rigidbody2D>().gravityScale = 1;
                var stinger = Fire("Stinger", FireBehaviour.Stinger, Missile<Proj07Controller>("Stinger", false, true), 1, 3, 20);
                Accelerate(stinger, 2, 14, 30);
                stinger.stingerImpulseAngle = 160;
                stinger.stingerMoveDelay = 0.3f;
                var homing = Fire("Homing", FireBehaviour.Homing, Missile<Proj08Controller>("HomingMissile", false, true), 1, 0, 20);
                Accelerate(homing, 3, 10, 20);
                homing.direction = Direction.Arrow;
                homing.lifeTime = 2.5f;
                homing.rotationSpeed = 360;
                // The burst is not put in the weapons list. It exists only as the Shrapnel shell's
                // shrapnelFireType, so Weapon("ShrapnelBurst") finds no match and First throws. It
                // has cooldown 0 and eight pieces over 157 degrees, aimed by Direction.Copter,
                // with no shot flash.
                var burst = Fire("ShrapnelBurst", FireBehaviour.Range, Missile<Proj04ControllerShrapnel>("Shrapnel", false, false), 0, 8, 5);
                burst.nbOfBulletsForShotgun = 8;
                burst.angleOpening = 157;
                burst.direction = Direction.Copter;
                burst.lifeTime = 0.5f;
                burst.shootFx = null;
                // The shell flies straight for one second, uses ExplosionType.Shrapnel and carries
                // the burst above as its shrapnelFireType.
                var shrapnel = Fire("Shrapnel", FireBehaviour.Straight, Missile<ShrapnelMissileController>("ShrapnelShell", false, true), 1, 8, 10);
                shrapnel.lifeTime = 1;
                shrapnel.explosion = ExplosionType.Shrapnel;
                shrapnel.shrapnelFireType = burst;
                // The name hash in Copter indexes into this order. Reordering, adding or removing
                // weapons changes which weapon each copter built without an explicit fire
                // receives.
                weapons = new List<FireType> { straight, shotgun, range, rocket, grenade, bomb, stinger, homing, shrapnel };
            }
            return weapons;
        }
    }

    /// <summary>A weapon by name, e.g. Weapon("Rocket").</summary>
    public static FireType Weapon(string name) => Weapons.First(w => w.name == name);

    /// <summary>A UFO's gun: a slow bullet aimed at the copter.</summary>
    static FireType EnemyWeapon(string name, float cooldown, bool burst = false)
    {
        // Every enemy gun builds its own "UFOBullet" missile prefab, with the enemy tag and layer
        // and a velocity of 6. Direction.Target replaces the horizontal default.
        var fire = Fire(name, FireBehaviour.Straight, Missile<UFOBulletMissileController>("UFOBullet", true, true), cooldown, 6);
        fire.direction = Direction.Target;
        fire.lifeTime = 3;
        // Only the boss's gun passes burst as true.
        fire.BurstMode = burst;
        // Enemy guns clear the shared shot flash that Fire assigned, as the shrapnel burst does.
        fire.shootFx = null;
        return fire;
    }

    /// <summary>The explosion of a missile, an enemy or the copter; it goes after half a second.</summary>
    public static GameObject Explosion
    {
        get
        {
            if (explosion == null)
            {
                // Built once; every later read returns the same prefab object.
                explosion = Engine.NewPrefab("Explosion", null, typeof(SpriteRenderer), typeof(WeaponLifeTime));
                explosion.GetComponent<SpriteRenderer>().sprite = Sprite("Explosion");
                explosion.GetComponent<WeaponLifeTime>().lifeTime = 0.5f;
            }
            return explosion;
        }
    }

    /// <summary>
    /// Every FireType starts from these defaults: horizontal direction, two seconds of life,
    /// delayed destroy, and a 0.1 s flash that is also destroyed after its delay. Callers override
    /// only what differs.
    /// </summary>
    static FireType Fire(string name, FireBehaviour behaviour, MissileController missile, float cooldown, float velocity, float damage = 10)
    {
        var fire = ScriptableObject.CreateInstance<FireType>();
        fire.name = name;
        fire.behaviour = behaviour;
        fire.weaponPrefab = missile;
        fire.cooldown = cooldown;
        fire.velocity = velocity;
        fire.damage = damage;
        fire.direction = Direction.Horizontal;
        fire.destroyAfterDelay = true;
        fire.lifeTime = 2;
        // Bodies driven by forces start from the shooter's speed, not from a pooled missile's last flight.
        fire.applyShooterVelocity = behaviour != FireBehaviour.Straight && behaviour != FireBehaviour.Shotgun && behaviour != FireBehaviour.Range;
        // The flash pool is created on the first Fire call, and that same pool is assigned to
        // every FireType made afterwards.
        fire.shootFx = shootFx ?? (shootFx = Pooled<ShootFXPoolObject>("ShotFlash", 0.5f));
        fire.destroyFXAfterDelay = true;
        fire.FXLifeTime = 0.1f;
        return fire;
    }

    /// <summary>
    /// Sets only the three speed fields; the velocity that Fire stored is left as passed.
    /// </summary>
    static void Accelerate(FireType fire, float start, float max, float acceleration)
    {
        fire.startVelocity = start;
        fire.maxVelocity = max;
        fire.acceleration = acceleration;
    }

    /// <summary>A missile prefab of that MissileController; exploding ones also get an ExplosionSpawner.</summary>
    static MissileController Missile<T>(string name, bool enemy, bool explodes) where T : MissileController
    {
        // The prefab carries a SpriteRenderer, a Rigidbody2D, a BoxCollider2D and the controller
        // T. The controller is returned rather than the GameObject, because FireType.weaponPrefab
        // holds a MissileController.
        var go = Engine.NewPrefab(name, null, typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(T));
        go.tag = enemy ? "EnemyBullet" : "PlayerBullet";
        go.layer = enemy ? EnemyBulletLayer : PlayerBulletLayer;
        // The sprite from Sprite is one unit square, so at scale 0.3 a missile is 0.3 units wide.
        go.transform.localScale = Vector3.one * 0.3f;
        go.GetComponent<SpriteRenderer>().sprite = Sprite(name);
        go.GetComponent<Rigidbody2D>().gravityScale = 0;
        var missile = go.GetComponent<T>();
        // A bit mask of the missile's own layer and its shooter's layer. A player missile gets (1
        // << 10) | (1 << 8) = 1280, and an enemy missile gets (1 << 11) | (1 << 9) = 2560.
        missile.doNotExplodeOnLayers = (1 << go.layer) | (1 << (enemy ? EnemyLayer : PlayerLayer));
        missile.sounds = new[] { Clip(name + "Fire", 0.3f) };
        if (explodes)
        {
            var spawner = go.AddComponent<ExplosionSpawner>();
            spawner.explosion = Explosion;
            if (!enemy)
                spawner.enemyProjectilesPrefabs = new List<PoolObject> { ufoDebris ?? (ufoDebris = Pooled<ProjectileUFOPoolObject>("UFODebris", 0.2f)) };
            spawner.buildingProjectilesPrefabs = new List<PoolObject> { buildingDebris ?? (buildingDebris = Pooled<ProjectileBuildingPoolObject>("BuildingDebris", 0.2f)) };
            spawner.missileExplosionSounds = new[] { Clip("MissileExplosion", 0.8f) };
            spawner.missileBounceSounds = new[] { Clip("MissileBounce", 0.2f) };
        }
        return missile;
    }

    /// <summary>A pooled sprite (debris, shot flash); debris falls with its Rigidbody2D.</summary>
    static PoolObject Pooled<T>(string name, float scale) where T : PoolObject
    {
        var go = Engine.NewPrefab(name, null, typeof(SpriteRenderer), typeof(T));
        go.transform.localScale = Vector3.one * scale;
        go.GetComponent<SpriteRenderer>().sprite = Sprite(name);
        // Only a ShootFXPoolObject prefab is left without a Rigidbody2D; every other pooled type
        // gets one.
        if (typeof(T) != typeof(ShootFXPoolObject))
            go.AddComponent<Rigidbody2D>();
        // Returns the pool component of type T rather than its GameObject.
        return go.GetComponent<T>();
    }
}
