/*
 * Pooled shot effect that is made visible on spawn and hidden before it is returned to the pool.
 */
using UnityEngine;
using PeldeLix.Module.Pooling;

public class ShootFXPoolObject : PoolObject {
    public override void AfterSpawn() {
        gameObject.SetActive(true);
    }

    public override void BeforeDespawn() {
        gameObject.SetActive(false);
    }
}
