/*
 * Pooled object whose spawn and despawn only switch its GameObject on and off.
 */
using UnityEngine;
using PeldeLix.Module.Pooling;

/// <summary>
/// Acts with gameobject active/inactive.
/// </summary>
public class StandardPoolObject: PoolObject {
    public override void AfterSpawn() {
        gameObject.SetActive(true);
    }

    public override void BeforeDespawn() {
        gameObject.SetActive(false);
    }
}
