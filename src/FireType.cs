/*
 * Defines a weapon as an asset. Fire checks a per-shooter cooldown, records the shot time and
 * schedules any burst follow-ups, then either fans out several pellets for Shotgun and Range or
 * spawns one pooled missile and attaches the movement components its behaviour needs, and then
 * spawns the muzzle effect. Every missile passes through subSpawnMissile, which strips components
 * left from its last use and sets lifetime, shrapnel and damage. Cooldown times live in a
 * dictionary on the asset keyed by shooter instance ID, so shooters sharing it keep separate
 * timers. Angles use 0 for up and grow counterclockwise, like z rotation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using PeldeLix.Tools.Unity;
using PeldeLix.Module.Pooling;
using PeldeLix.Module.Invoke;

[CreateAssetMenu(menuName = "FireType", order = 1)]
public class FireType : ScriptableObject {
    //Projectiles
    public MissileController weaponPrefab;
    public float cooldown;
    public float damage = 10f;
    public bool destroyAfterDelay = false;
    public float lifeTime = 3f;
    public bool randomLifeTime = false;
    public float minLifeTime = 1f, maxLifeTime = 3f;
    public bool destroyOutOfSight = true;
    public bool applyShooterVelocity = false;
    public float shooterVelocityMultiplier = 0.5f;

    //Behaviour
    public FireBehaviour behaviour;

    //Velocity
    public float velocity = 1f;
    public float startVelocity;
    public float maxVelocity = 5f;
    public float acceleration = 5f;

    //Direction
    public Direction direction;
    public float fixedAngle = 45f;

    //BurstMode
    public bool BurstMode = false;
    public int nbOfBurst = 3;
    public float burstCooldown = 0.25f;

    //Explosion
    public ExplosionType explosion = ExplosionType.NoExplosion;
    public GameObject explosionPrefab;

    //Shotgun bullets.
    public int angleOpening = 30;
    public int nbOfBulletsForShotgun = 5;
    public bool randomNbOfBulletsForShotgun = false;
    public int minNbOfBulletsForShotgun = 3;
    public int maxNbOfBulletsForShotgun = 10;

    //Shrapnel
    public FireType shrapnelFireType;
    

    //Stinger
    public int stingerImpulseAngle;
    public float stingerMoveDelay;

    //Homing
    public float rotationSpeed = 180f;

    //Particles
    public PoolObject shootFx	;
    public bool destroyFXAfterDelay = false;
    public float FXLifeTime;
    public bool rotateTowardsDirection = true;
    public float rotateTowardsDirectionOffset = 0f;

    /// <summary>
    /// Last shot time per shooter instance ID; -1 marks a shooter that has never fired or whose
    /// stored time lies in the future.
    /// </summary>
    Dictionary<int, float> lastShootTime = new Dictionary<int, float>();

    public void Fire(GameObject shooterObject, IShooter iShooter) {
        SubFire(shooterObject, iShooter);
    }

    /// <summary>
    /// The target is needed by Direction.Target and steers Homing missiles; the overload without it
    /// passes null.
    /// </summary>
    public void Fire(GameObject shooterObject, IShooter iShooter, Transform target) {
        SubFire(shooterObject, iShooter, 0, target);
    }

    void SubFire(GameObject shooterObject, IShooter iShooter, int burstCount = 0, Transform target = null) {
        // Follow-up burst shots skip this gate, so a burst is never cut short by the cooldown it
        // starts.
        if (burstCount == 0 && !IsReady(shooterObject))
            return;

        Image cooldownFeedbackImg = iShooter.GetCoolDownFeedbackImg();
        //Do not check cooldown in case of burst.    
        if (burstCount == 0 && cooldownFeedbackImg != null) {
            // A ScriptableObject cannot run coroutines, so the fill animation is hosted on
            // MainThreadExecutor's instance, which is initialised first.
            MainThreadExecutor.initUnityThread();
            MainThreadExecutor.instance.StartCoroutine(updateCooldownFeedback(shooterObject, cooldownFeedbackImg));
        }
        Vector3 shooterDirection = iShooter.GetShooterDirection();
        // Every burst shot rewrites this time, so the cooldown counts from the last shot of the
        // burst.
        lastShootTime[shooterObject.GetInstanceID()] = Time.time;

        // Each shot schedules the next one, so with nbOfBurst 3 and burstCooldown 0.25 shots go
        // out at 0, 0.25 and 0.5 seconds; an nbOfBurst of 1 or less gives a single shot.
        if (BurstMode && burstCount < nbOfBurst - 1) {
            Sequence.Create().AddDelay(burstCooldown)
                     .AddMethod(() => {
                         SubFire(shooterObject, iShooter, burstCount + 1, target);
                     }).Run();
        }

        if (behaviour == FireBehaviour.Shotgun || behaviour == FireBehaviour.Range) {
            // The int overload of Random.Range excludes its maximum, hence the +1 so
            // maxNbOfBulletsForShotgun can be drawn.
            int nb = randomNbOfBulletsForShotgun ? Random.Range(minNbOfBulletsForShotgun, maxNbOfBulletsForShotgun + 1) : nbOfBulletsForShotgun;
            // The aim angle is truncated to whole degrees because pellets are placed by integer
            // angles.
            int angle = (int)vector3ToAngle(getDirection(shooterDirection, shooterObject, iShooter, target));
            for (int i = 0; i < nb; i++) {
                float nAngle = 0f;
                if (behaviour == FireBehaviour.Shotgun) {
                    // Shotgun picks a random whole-degree angle per pellet, inclusive at both
                    // ends: aim 0 and opening 30 give any of -30 to 30.
                    nAngle = Random.Range(angle - angleOpening, angle + angleOpening + 1);
                } else {
                    float angleAmp = 2 * angleOpening;
                    // Range spreads pellets evenly across the opening: 5 pellets and opening 30
                    // give offsets -30, -15, 0, 15 and 30. A single pellet goes straight along the aim.
                    float step = nb > 1 ? (float)i / (float)(nb - 1) : 0.5f;
                    nAngle = angle - angleOpening + (step * angleAmp);
                }
                shootShotGunBullet((int)nAngle, shooterObject, iShooter, target);
            }
            applyFX(shooterDirection, shooterObject, iShooter, target);
            return;
        }
        // Every other behaviour spawns one missile, already rotated toward its direction, before
        // the matching movement setup is attached; a behaviour not listed gets no movement
        // component.
        MissileController missile = spawnMissile(shooterDirection, shooterObject, iShooter, target);

        if (behaviour == FireBehaviour.Straight) {
            shootStraight(missile, shooterDirection, shooterObject, iShooter, target);
        } else if (behaviour == FireBehaviour.Rocket) {
            shootRocket(missile, shooterDirection, shooterObject, iShooter, target);
        } else if (behaviour == FireBehaviour.Grenade) {
            shootGrenade(missile, shooterDirection, shooterObject, iShooter, target);
        } else if (behaviour == FireBehaviour.Bomb) {
            dropBomb(missile);
        } else if (behaviour == FireBehaviour.Stinger) {
            shootStinger(missile, shooterDirection, shooterObject, iShooter, target);
        } else if (behaviour == FireBehaviour.Homing) {
            ShootHoming(missile, shooterDirection, shooterObject, iShooter, target);
        }

        applyFX(shooterDirection, shooterObject, iShooter, target);
    }

    void applyFX(Vector3 playerDirection, GameObject shooterObject, IShooter iShooter, Transform target) {
        if (shootFx != null) {
            PoolObject fx = PoolingManager.Instance.Spawn<PoolObject>(shootFx, iShooter.GetMissileStartingPosition());
            if (destroyFXAfterDelay) {
                WeaponLifeTime lifetime = fx.gameObject.AddComponent<WeaponLifeTime>();
                lifetime.lifeTime = FXLifeTime;
            }
            fx.transform.rotation = Quaternion.Euler(0, 0, vector3ToAngle(getDirection(playerDirection, shooterObject, iShooter, target)));
        }
    }



    /// <summary>
    /// Runs once per frame, filling the image with the elapsed fraction of the cooldown until it
    /// reaches 1, then sets it full; the first frame is written even if the weapon is already
    /// ready.
    /// </summary>
    IEnumerator updateCooldownFeedback(GameObject shooterObject, Image cooldownImg) {
        if (cooldownImg != null) {
            float percentage = GetCooldown(shooterObject);
            do {
                cooldownImg.fillAmount = percentage;
                yield return null;
                percentage = GetCooldown(shooterObject);
            } while (percentage < 1);
            cooldownImg.fillAmount = 1f;
        }
    }

    public bool IsReady(GameObject shooterObject) {
        float percentage = GetCooldown(shooterObject);
        return percentage >= 1;
    }

    /// <summary>
    /// Returns the elapsed fraction of the cooldown, with 1 meaning ready: cooldown 2, last shot at
    /// 10 and time 11 give 0.5. Unknown shooters are registered as never fired, and a cooldown of 0
    /// or less always reports 1.
    /// </summary>
    public float GetCooldown(GameObject shooterObject) {
        if (!lastShootTime.ContainsKey(shooterObject.GetInstanceID())) {
            lastShootTime[shooterObject.GetInstanceID()] = -1;
        }

        // A stored time later than now is treated as never fired rather than producing a negative
        // fraction.
        if(lastShootTime[shooterObject.GetInstanceID()] > Time.time) {
            lastShootTime[shooterObject.GetInstanceID()] = -1;
        }

        if (lastShootTime[shooterObject.GetInstanceID()] == -1 || cooldown <= 0)
            return 1f;

        float delta = Time.time - lastShootTime[shooterObject.GetInstanceID()];
        if (delta >= cooldown) {
            return 1f;
        } else {
            return (delta) / cooldown;
        }
    }

    /// <summary>
    /// Rotation and travel direction come from the same angle, so each pellet faces where it flies,
    /// at the constant speed velocity.
    /// </summary>
    void shootShotGunBullet(int angle, GameObject shooterObject, IShooter iShooter, Transform target) {
        MissileController missile = spawnMissile(angle, shooterObject, iShooter, target);
        WeaponMover mover = missile.gameObject.AddComponent<WeaponMover>();
        mover.speed = velocity;
        mover.dir = angleToVector3(angle);
    }

    void shootStraight(MissileController missile, Vector3 playerDirection, GameObject shooterObject, IShooter iShooter, Transform target) {
        WeaponMover mover = missile.gameObject.AddComponent<WeaponMover>();
        mover.speed = velocity;
        mover.dir = getDirection(playerDirection, shooterObject, iShooter, target);
    }

    /// <summary>
    /// Rockets start at startVelocity and accelerate along the aim up to maxVelocity through
    /// WeaponAcceleration.
    /// </summary>
    void shootRocket(MissileController missile, Vector3 playerDirection, GameObject shooterObject, IShooter iShooter, Transform target) {
        WeaponAcceleration acceleratedMover = missile.gameObject.AddComponent<WeaponAcceleration>();
        acceleratedMover.startSpeed = startVelocity;
        acceleratedMover.maxSpeed = maxVelocity;
        acceleratedMover.acceleration = acceleration;
        acceleratedMover.dir = getDirection(playerDirection, shooterObject, iShooter, target);
    }

    void shootGrenade(MissileController missile, Vector3 playerDirection, GameObject shooterObject, IShooter iShooter, Transform target) {
        WeaponImpulse impulser = missile.gameObject.AddComponent<WeaponImpulse>();
        impulser.dir = getDirection(playerDirection, shooterObject, iShooter, target);
        impulser.force = velocity;
        // Grenades rely on gravity for their arc, so a prefab with no gravity gets a scale of 1; a
        // scale already set is kept.
        Rigidbody2D missilerb = missile.GetComponent<Rigidbody2D>();
        if (missilerb.gravityScale == 0f) {
            missilerb.gravityScale = 1f;
        }

        // Either the grenade keeps facing its travel direction, or it gets a random spin impulse
        // of up to 5 either way.
        if (rotateTowardsDirection) {
            WeaponOrientation orientation = missile.gameObject.AddComponent<WeaponOrientation>();
            orientation.shouldRotate = true;
            orientation.offset = rotateTowardsDirectionOffset;
        } else {
            missilerb.AddTorque(Random.Range(-5f, 5f), ForceMode2D.Impulse);
        }
    }

    void dropBomb(MissileController missile) {
        Rigidbody2D missilerb = missile.GetComponent<Rigidbody2D>();
        // The bomb gets one downward impulse of size velocity; spawnMissile has already turned it
        // to face down.
        missilerb.AddForce(Vector2.down * velocity, ForceMode2D.Impulse);
    }

    void shootStinger(MissileController missile, Vector3 playerDirection, GameObject shooterObject, IShooter iShooter, Transform target) {
        WeaponImpulse impulser = missile.gameObject.AddComponent<WeaponImpulse>();
        // The stinger first launches at stingerImpulseAngle from vertical toward the facing side
        // under gravity; after stingerMoveDelay, WeaponAcceleration halves its speed, removes
        // gravity and drives it along the aim.
        impulser.dir = getVectorFromAngle(playerDirection.x > 0, stingerImpulseAngle);
        impulser.force = velocity;

        WeaponAcceleration acceleratedMover = missile.gameObject.AddComponent<WeaponAcceleration>();
        acceleratedMover.dir = getDirection(playerDirection, shooterObject,iShooter, target);
        acceleratedMover.maxSpeed = maxVelocity;
        acceleratedMover.startSpeed = startVelocity;
        acceleratedMover.acceleration = acceleration;
        acceleratedMover.useGravity = false;
        acceleratedMover.delayToStart = stingerMoveDelay;

        Rigidbody2D missilerb = missile.GetComponent<Rigidbody2D>();
        if (missilerb.gravityScale == 0f) {
            missilerb.gravityScale = 1f;
        }
    }

    void ShootHoming(MissileController missile, Vector3 playerDirection, GameObject shooterObject, IShooter iShooter, Transform target) {
        // WeaponHoming pushes along the missile's up axis, so the rotation set in spawnMissile is
        // its initial heading; with a null target it keeps flying straight.
        WeaponHoming homing = missile.gameObject.AddComponent<WeaponHoming>();
        homing.acceleration = acceleration;
        homing.maxSpeed = maxVelocity;
        homing.startSpeed = startVelocity;
        homing.dir = getDirection(playerDirection, shooterObject, iShooter, target);
        homing.target = target;
        homing.rotationSpeed = rotationSpeed;
    }

    MissileController spawnMissile(int angle, GameObject shooterObject, IShooter iShooter, Transform target) {
        MissileController missile = subSpawnMissile(shooterObject, iShooter);
        missile.transform.rotation = Quaternion.Euler(0, 0, angle);
        return missile;
    }

    MissileController spawnMissile(Vector3 playerDirection, GameObject shooterObject, IShooter iShooter, Transform target) {
        //Spawn from pool.
        MissileController missile = subSpawnMissile(shooterObject, iShooter);
        // Bombs always face down whatever the direction setting.
        Vector3 dir = (behaviour != FireBehaviour.Bomb) ? getDirection(playerDirection, shooterObject, iShooter, target) : Vector3.down;
        missile.transform.rotation = Quaternion.Euler(0, 0, vector3ToAngle(dir));
        return missile;
    }

    MissileController subSpawnMissile(GameObject shooterObject, IShooter iShooter) {
        MissileController missile = PoolingManager.Instance.Spawn<MissileController>(weaponPrefab, iShooter.GetMissileStartingPosition());
        // A pooled missile may still carry components from its last flight, so they are removed
        // before new ones are added.
        missile.cleanScripts();

        if (applyShooterVelocity) {
            // The missile starts with part of the shooter's velocity: a shooter moving 4 units per
            // second with multiplier 0.5 gives 2.
            missile.GetComponent<Rigidbody2D>().velocity = shooterObject.GetComponent<Rigidbody2D>().velocity * shooterVelocityMultiplier;
        }

        // A lifetime of -1 is set when only the out-of-sight rule applies; randomLifeTime draws a
        // float between minLifeTime and maxLifeTime.
        if (destroyOutOfSight || destroyAfterDelay) {
            WeaponLifeTime lifeTime = missile.gameObject.AddComponent<WeaponLifeTime>();
            lifeTime.destroyOutOfWindow = destroyOutOfSight;
            if (destroyAfterDelay) {
                if (randomLifeTime) {
                    lifeTime.lifeTime = Random.Range(minLifeTime, maxLifeTime);
                } else {
                    lifeTime.lifeTime = this.lifeTime;
                }
            } else {
                lifeTime.lifeTime = -1f;
            }
        }

        if (explosion == ExplosionType.Shrapnel) {
            // The missile fires this FireType itself when it despawns.
            missile.fireShrapnel = shrapnelFireType;
        }
        missile.damage = damage;

        return missile;
    }

    /// <summary>
    /// Resolves the unit travel direction from the direction setting. Facing comes from the sign of
    /// playerDirection.x, where 0 counts as left; Target aims from the missile start point to the
    /// target; Random adds up to angleOpening degrees either side of fixedAngle.
    /// </summary>
    Vector3 getDirection(Vector3 playerDirection, GameObject shooterObject, IShooter iShooter, Transform target) {
        if (direction == Direction.Horizontal) {
            return playerDirection.x > 0 ? Vector3.right : Vector3.left;
        } else if (direction == Direction.Copter) {
            return playerDirection.normalized;
        } else if (direction == Direction.CopterInverse) {
            return -playerDirection.normalized;
        } else if (direction == Direction.Drop) {
            return Vector3.down;
        } else if (direction == Direction.Arrow) {
            return iShooter.GetShooterMovementDirection();
        } else if (direction == Direction.ArrowInverse) {
            return -shooterObject.GetComponent<Rigidbody2D>().velocity.normalized;
        } else if (direction == Direction.Random) {
            Vector3 dir = getVectorFromAngle(playerDirection.x > 0, Random.Range(fixedAngle - angleOpening, fixedAngle + angleOpening));
            return dir.normalized;
        } else if (direction == Direction.Target) {
            return (target.position - iShooter.GetMissileStartingPosition()).normalized;
        } else {
            return getVectorFromAngle(playerDirection.x > 0, fixedAngle);
        }
    }

    /// <summary>
    /// Measures angle from straight up toward the facing side: 45 while going right gives about
    /// (0.71, 0.71), and going left mirrors it.
    /// </summary>
    Vector3 getVectorFromAngle(bool goingRight, float angle) {
        return Quaternion.AngleAxis(goingRight ? -angle : angle, Vector3.forward) * Vector3.up;
    }

    public static Vector3 angleToVector3(float angle) {
        // The +90 makes 0 degrees point up: 0 gives (0, 1) and 90 gives (-1, 0).
        float angleRad = (angle + 90) * Mathf.Deg2Rad;
        Vector2 v = new Vector2(Mathf.Cos(angleRad), Mathf.Sin(angleRad));
        return v.normalized;
    }

    public static float vector3ToAngle(Vector3 vect) {
        // Inverse of angleToVector3: up is 0, left is 90 and right is -90, in the same convention
        // as a z rotation.
        return Mathf.Atan2(-vect.x, vect.y) * Mathf.Rad2Deg;
    }
}
