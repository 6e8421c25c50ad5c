/*
 * Plays level 1 and checks the rules of weapons and the copter's life: cooldown, burst timing,
 * spreads, aim per direction, missile movement per weapon, lifetime explosions, and a single end
 * of the level. `Arm` starts the level and keeps the copter and its `ShootController`. `Rule`
 * builds a bare `FireType`, and `Shots` fires it, or steps one frame, and returns only the
 * directions of missiles that did not exist before.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PeldeLix.Module.Pooling;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The rules that weapons and the copter's life rest on, played in level 1.</summary>
public class WeaponTests : PlayTest
{
    /// <summary>
    /// Set by `Arm`, which every test calls before using them.
    /// </summary>
    GameObject copter;
    ShootController gun;

    void Arm(string mode = "NormalModeButton")
    {
        copter = Play(mode);
        gun = copter.GetComponent<ShootController>();
    }

    /// <summary>A FireType firing the level's bullets at speed 1, with no cooldown.</summary>
    static FireType Rule(FireBehaviour behaviour = FireBehaviour.Straight, Direction direction = Direction.Horizontal)
    {
        var fire = ScriptableObject.CreateInstance<FireType>();
        fire.behaviour = behaviour;
        fire.direction = direction;
        fire.weaponPrefab = Assets.Weapon("Straight").weaponPrefab;
        return fire;
    }

    /// <summary>The aims of the missiles the copter fires now, or within a frame.</summary>
    List<Vector3> Shots(FireType fire = null, Transform target = null)
    {
        // Taking the missiles that exist beforehand and removing them with `Except` keeps only the
        // new shots. Without a fire type, one frame is stepped so that queued burst shots appear.
        var before = Object.FindObjectsOfType<WeaponMover>();
        if (fire != null)
            fire.Fire(copter, gun, target);
        else
            Engine.Step();
        return Object.FindObjectsOfType<WeaponMover>().Except(before).Select(m => m.dir).ToList();
    }

    /// <summary>
    /// Vectors count as equal when their difference is shorter than 0.001.
    /// </summary>
    static void Close(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 0.001f);

    [Fact]
    public void CooldownRatioBurstSpacingAndSpreads()
    {
        Arm();
        var fire = Rule();
        fire.cooldown = 2;
        Assert.Single(Shots(fire));
        Engine.Run(0.5f);
        // After 0.5 s of a 2 s cooldown, `GetCooldown` reads 0.25, the share that has passed, and
        // firing does nothing until the full 2 s are up.
        Assert.Equal(0.25f, fire.GetCooldown(copter), 2);
        Assert.Empty(Shots(fire));
        Engine.Run(1.5f);
        Assert.True(fire.IsReady(copter));
        Assert.Single(Shots(fire));

        fire = Rule();
        fire.cooldown = 2;
        fire.BurstMode = true;
        float start = Time.time;
        Assert.Single(Shots(fire));
        // Each extra shot over 60 frames is stamped with its time since the first shot, rounded to
        // 0.05 s; the burst adds shots at 0.25 s and 0.5 s.
        var times = Enumerable.Range(0, 60).SelectMany(i => Shots().Select(_ => Math.Round((Time.time - start) * 20) / 20)).ToList();
        Assert.Equal(new[] { 0.25, 0.5 }, times);
        Assert.InRange(fire.GetCooldown(copter), 0.24f, 0.26f);

        var angles = Shots(Rule(FireBehaviour.Shotgun)).Select(d => FireType.vector3ToAngle(d)).ToList();
        Assert.Equal(5, angles.Count);
        // The five shotgun angles are whole degrees between -120 and -60 and not all the same.
        Assert.All(angles, a => Assert.True(a > -120.001f && a < -59.999f && Math.Abs(Math.Round(a) - a) < 0.001));
        Assert.True(angles.Distinct().Count() > 1);
        angles = Shots(Rule(FireBehaviour.Range)).Select(d => (float)Math.Round(FireType.vector3ToAngle(d), 3)).OrderBy(a => a).ToList();
        // Range fires five fixed directions 15 degrees apart, centred on -90.
        Assert.Equal(new[] { -120f, -105, -90, -75, -60 }, angles);
    }

    [Fact]
    public void EachDirectionAimsAsFireTypeSays()
    {
        Arm();
        // With a 30-degree tilt, velocity (3, 4), the feedback target 2 units above and the target
        // at (-3, 4) from the missile start, each direction maps to its own vector. Copter gives
        // (cos 30, sin 30) and Arrow gives up toward the feedback target. ArrowInverse gives
        // -(0.6, 0.8), against the velocity, and Target gives (-0.6, 0.8).
        copter.transform.rotation = Quaternion.Euler(0, 0, 30);
        copter.GetComponent<Rigidbody2D>().velocity = new Vector2(3, 4);
        copter.GetComponent<CopterController>().feedbackTarget.transform.position = copter.transform.position + Vector3.up * 2;
        var target = new GameObject("Target").transform;
        target.position = gun.GetMissileStartingPosition() + new Vector3(-3, 4);
        Func<Direction, Vector3> aim = d =>
        {
            var fire = Rule(FireBehaviour.Straight, d);
            fire.angleOpening = 10;
            return Shots(fire, target).Single();
        };
        float c = Mathf.Sqrt(3) / 2, h = Mathf.Sqrt(0.5f);
        Close(Vector3.right, aim(Direction.Horizontal));
        Close(new Vector3(c, 0.5f), aim(Direction.Copter));
        Close(new Vector3(-c, -0.5f), aim(Direction.CopterInverse));
        Close(Vector3.down, aim(Direction.Drop));
        Close(Vector3.up, aim(Direction.Arrow));
        Close(new Vector3(-0.6f, -0.8f), aim(Direction.ArrowInverse));
        Close(new Vector3(-0.6f, 0.8f), aim(Direction.Target));
        Close(new Vector3(h, h), aim(Direction.FixedAngle));
        // Random stays within the 10-degree opening around the 45-degree FixedAngle aim.
        for (int i = 0; i < 10; i++)
            Assert.InRange(-FireType.vector3ToAngle(aim(Direction.Random)), 35, 56);
        // Flipping the copter's x scale mirrors Horizontal and FixedAngle.
        copter.transform.localScale = new Vector3(-1, 1, 1);
        Close(Vector3.left, aim(Direction.Horizontal));
        Close(new Vector3(-h, h), aim(Direction.FixedAngle));
    }

    [Fact]
    public void EachWeaponMovesItsMissilesAsItsFireTypeSays()
    {
        Arm();
        // Enemy guns are disabled so that their missiles do not count or hit.
        foreach (var enemy in Object.FindObjectsOfType<EnemyGun>())
            enemy.enabled = false;
        copter.transform.position = new Vector3(-3.2f, 1); // above the building
        var velocities = new Dictionary<string, Vector2[][]>();
        // Ordering on a bool puts Bomb after every other weapon. Velocities are sampled at 0.1 s
        // and 0.4 s after each shot.
        foreach (var weapon in Assets.Weapons.OrderBy(w => w.name == "Bomb"))
        {
            gun.fire = weapon;
            Do("fire", "wait 0.1");
            var bodies = Engine.Objects.Where(g => g.activeInHierarchy && g.name == weapon.weaponPrefab.name + "(Clone)").Select(g => g.GetComponent<Rigidbody2D>()).ToList();
            var first = bodies.Select(m => m.velocity).ToArray();
            Do("wait 0.3");
            velocities[weapon.name] = new[] { first, bodies.Select(m => m.velocity).ToArray() };
        }
        var rules = new Dictionary<string, Func<Vector2[], Vector2[], bool>>
        {
            ["Straight"] = (a, b) => a[0] == new Vector2(12, 0) && b[0] == a[0],
            ["Shotgun"] = (a, b) => a.Length == 5 && a.All(x => Mathf.Abs(x.magnitude - 10) < 0.01f),
            ["Range"] = (a, b) => a.Length == 3 && a.Sum(x => x.y) == 0,
            ["Rocket"] = (a, b) => a[0].y == 0 && a[0].x >= 2 && b[0].x > a[0].x,
            ["Grenade"] = (a, b) => a[0].y > 0 && b[0].y < a[0].y && b[0].x == a[0].x,
            ["Bomb"] = (a, b) => a[0].x == 0 && a[0].y < 0 && b[0].y < a[0].y,
            ["Stinger"] = (a, b) => a[0].y < 0 && b[0].x > a[0].x,
            ["Homing"] = (a, b) => b[0].magnitude > a[0].magnitude,
            ["Shrapnel"] = (a, b) => a[0] == new Vector2(8, 0),
        };
        Assert.All(rules, r => Assert.True(r.Value(velocities[r.Key][0], velocities[r.Key][1]), r.Key));
        Do("wait 0.4");
        // The later wait lets the shots break the building and split into 8 shrapnel.
        Assert.True(Count("BuildingDebris(Clone)") > 2);
        Assert.True(Playing("BuildingsExplosionsAudioSource"));
        Assert.Equal(8, Count("Shrapnel(Clone)"));
    }

    [Fact]
    public void MissileExplodesAtItsLifetimeEndNotOutOfView()
    {
        Arm();
        var rocket = Rule();
        rocket.weaponPrefab = Assets.Weapon("Rocket").weaponPrefab;
        rocket.destroyAfterDelay = true;
        rocket.lifeTime = 0.3f;
        Shots(rocket);
        Engine.Run(0.25f);
        // The rocket explodes only once its 0.3 s lifetime is over.
        Assert.Equal(0, Count("Explosion(Clone)"));
        Engine.Run(0.1f);
        Assert.Equal(1, Count("Explosion(Clone)"));
        Assert.Equal(0, Count("Rocket(Clone)"));
        Engine.Run(0.6f);
        rocket.velocity = 60;
        copter.transform.localScale = new Vector3(-1, 1, 1);
        // At speed 60 facing left, the rocket is gone within 0.1 s with no explosion then or at
        // its lifetime end.
        Shots(rocket);
        Engine.Run(0.1f);
        Assert.Equal(0, Count("Rocket(Clone)"));
        Assert.Equal(0, Count("Explosion(Clone)"));
        Engine.Run(0.4f);
        Assert.Equal(0, Count("Explosion(Clone)"));
    }

    [Fact]
    public void CopterLosesOrWinsOnceAndLaterHitsCostNothing()
    {
        Arm("HardcoreModeButton");
        Action hit = () => PoolingManager.Instance.Spawn(GameObject.Find("UFO1").GetComponent<EnemyGun>().fire.weaponPrefab, copter.transform.position);
        copter.GetComponent<CopterLifeController>().explosionPrefab = null;
        // In hardcore, two hits end the game once: there is one shake and one EndGame event, and
        // reaching x 14.5 afterwards does not finish the level.
        hit();
        hit();
        Engine.Step(2);
        copter.transform.position = new Vector3(14.5f, 1);
        Engine.Run(5);
        Assert.False(Current.levelFinished);
        Assert.Equal(1, Shakes);
        Assert.Single(Engine.Printed, p => p.StartsWith("Analytics: EndGame"));

        Reset();
        Arm();
        // In normal mode, reaching x 14.5 finishes the level. After that a hit costs no life and
        // causes no shake, and a second win leaves the time and the end page event unchanged.
        copter.transform.position = new Vector3(14.5f, 1);
        Engine.Step(2);
        Assert.True(Current.levelFinished);
        float time = Current.time;
        hit();
        Engine.Run(0.5f);
        Assert.Equal(0, Shakes);
        Assert.Equal(5, Current.remainingLife);
        copter.GetComponent<CopterLifeController>().win();
        Engine.Run(3);
        Assert.Equal(time, Current.time);
        Assert.Single(Engine.Printed, p => p == "Analytics: ShowPage Page=EndGame");
    }
}
