/*
 * Pooled collectible that is made visible when the pool spawns it and hidden again before it is
 * returned.
 */
using UnityEngine;
using PeldeLix.Module.Pooling;

public class CollectiblePoolObject : PoolObject {
    public override void AfterSpawn() {
        gameObject.SetActive(true);
    }

    public override void BeforeDespawn() {
        gameObject.SetActive(false);
    }
}
