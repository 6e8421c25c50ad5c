/*
 * Handles a missile's impact effects. On a collision with an ignored layer it plays a bounce
 * sound; otherwise it spawns the explosion object and, for buildings and for hits on opposing
 * targets, a burst of pooled debris pushed outward by impulses. Start copies the ignore-layer mask
 * from the sibling MissileController and finds the two audio players by scene object name, so both
 * players must exist before the first collision arrives.
 */
using System.Collections.Generic;
using UnityEngine;
using PeldeLix.Tools.Unity;
using PeldeLix.Module.Invoke;
using PeldeLix.Module.Pooling;

[RequireComponent(typeof(MissileController))]
public class ExplosionSpawner : MonoBehaviour {
    public GameObject explosion;
    public Transform explosionPosition;
    [Header("Projectiles")]
    public List<PoolObject> enemyProjectilesPrefabs;
    public List<PoolObject> buildingProjectilesPrefabs;
    public float explosionProjectilesForce = 1f;
    public float explosionRadius = 1f;

    public uint minNbOfProjectile = 3;
    public uint maxNbOfProjectile = 10;
    public float projectileLifeTime = 3;

    [Header("Sounds")]
    public AudioClip[] missileExplosionSounds;
    public AudioClip[] missileBounceSounds;
    private SpriteRenderer renderer;
    private LayerMask layerMask;
    private AudioSourcePlayer missileExplosionsPlayer;
    private AudioSourcePlayer buildingsExplosionsPlayer;

    void Start() {
        renderer = GetComponent<SpriteRenderer>();
        missileExplosionsPlayer = GameObject.Find("MissileExplosionsAudioSource").GetComponent<AudioSourcePlayer>();
        buildingsExplosionsPlayer = GameObject.Find("BuildingsExplosionsAudioSource").GetComponent<AudioSourcePlayer>();
        // LayerMask is a struct, so this is a one-time copy and later changes to the
        // MissileController mask are not seen here.
        layerMask = GetComponent<MissileController>().doNotExplodeOnLayers;
    }

    public void Explode() {
        missileExplosionsPlayer.Play(missileExplosionSounds.Random());
        Vector3 pos;
        if (explosionPosition == null) {
            pos = transform.position;
            if (renderer != null) {
                // With no explosion anchor, the blast moves to the sprite's leading edge along its
                // up axis; a sprite 2 units tall shifts it 1 unit forward.
                pos += transform.up * renderer.bounds.size.y / 2;
            }
        } else {
            pos = explosionPosition.position;
        }
        Instantiate(explosion, pos, Quaternion.identity);

    }

    public void SpawnProjectiles(bool killedEnemy) {
        List<PoolObject> projectiles = killedEnemy ? enemyProjectilesPrefabs : buildingProjectilesPrefabs;

        if (projectiles == null || projectiles.Count <= 0)
            return;

        // This local hides the explosionPosition field, so debris always starts at the object's
        // own position.
        Vector3 explosionPosition = transform.position;
        // The int overload excludes its upper bound, so 3 to 10 gives between 3 and 10 pieces.
        float nb = Random.Range((int)minNbOfProjectile, (int)maxNbOfProjectile + 1);
        for (int i = 0; i < nb; i++) {
            // y is never negative, so debris only scatters into the upper half around the impact.
            Vector3 dir = new Vector3(Random.Range(-1f, 1f), Random.Range(0f, 1f));
            dir = dir.normalized;
            Vector3 deltaPos = dir * Random.Range(0, explosionRadius);
            Vector3 position = explosionPosition + deltaPos;
            PoolObject projectile = PoolingManager.Instance.Spawn<PoolObject>(projectiles[Random.Range(0, projectiles.Count)], position, Quaternion.Euler(0, 0, Random.Range(0, 360)));
            WeaponLifeTime lifetime = projectile.gameObject.AddComponent<WeaponLifeTime>();
            lifetime.destroyOutOfWindow = true;
            lifetime.lifeTime = projectileLifeTime;
            Rigidbody2D rb = projectile.GetComponent<Rigidbody2D>();

            if (rb == null)
                continue;

            // Pieces spawned nearer the centre get a stronger push: radius 1, offset 0.25 and
            // force 1 give an impulse of 0.75.
            float length = (-deltaPos.magnitude + explosionRadius) * explosionProjectilesForce;
            Vector3 force = dir * length;
            rb.AddForce(force, ForceMode2D.Impulse);
            rb.AddTorque(Random.Range(-5f, 5f));
        }
    }
    private void OnCollisionEnter2D(Collision2D other) {
        //If the missile hits a layer it must not explode on, only a bounce sound is played.
        if ((layerMask.value & (int)Mathf.Pow(2f, other.gameObject.layer)) != 0) {
            missileExplosionsPlayer.Play(missileBounceSounds.Random(), 0.65f);
            return;
        }

        Explode();

        string tag = gameObject.tag;
        // Building hits always make building debris and the building sound; enemy debris appears
        // only when a player bullet hits an enemy or an enemy bullet hits the player, and other
        // hits just explode.
        if (other.gameObject.CompareTag("Building")) {
            SpawnProjectiles(false);
            buildingsExplosionsPlayer.Play(null);
        } else if ((tag == "PlayerBullet" && other.gameObject.CompareTag("Enemy")) ||
                   (tag == "EnemyBullet" && other.gameObject.CompareTag("Player"))) {
            SpawnProjectiles(true);
        }
    }
}
