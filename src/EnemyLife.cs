using UnityEngine;

/// <summary>
/// An enemy's life: each player bullet that hits it takes the bullet's damage off. At zero the
/// enemy counts as killed, is tagged ExplodedEnemy (nearby UFOs see it and are afraid), stops
/// firing, explodes and falls away.
/// </summary>
public class EnemyLife : MonoBehaviour
{
    public float life = 20f;
    public GameObject explosionPrefab;

    void OnCollisionEnter2D(Collision2D other)
    {
        if (life <= 0 || !other.gameObject.CompareTag("PlayerBullet"))
            return;
        life -= other.gameObject.GetComponent<MissileController>().damage;
        if (life > 0)
            return;
        GameManager.Instance.levelManager.currentLevel.kill();
        GetComponent<EnemyGun>().enabled = false;
        // Later in the frame, so the missile that killed it still hit an enemy and throws its debris.
        Invoke("Explode", 0f);
    }

    void Explode()
    {
        gameObject.tag = "ExplodedEnemy";
        Instantiate(explosionPrefab, transform.position, Quaternion.identity);
        // A falling body, so the AfraidDetectors it overlaps see it; it goes a second later, or
        // sooner once out of view.
        gameObject.AddComponent<Rigidbody2D>();
        WeaponLifeTime lifeTime = gameObject.AddComponent<WeaponLifeTime>();
        lifeTime.lifeTime = 1f;
        lifeTime.destroyOutOfWindow = true;
    }
}
