/*
 * Pooled projectile that is shown on spawn and, on despawn, hidden and stripped of any
 * WeaponLifeTime component, so a reused instance starts without one.
 */
using UnityEngine;
using PeldeLix.Module.Pooling;

public class ProjectileUFOPoolObject : PoolObject {
    public override void AfterSpawn() {
        gameObject.SetActive(true);
    }

    public override void BeforeDespawn() {
        gameObject.SetActive(false);
        WeaponLifeTime weaponLifeTime = this.GetComponent<WeaponLifeTime>();
        if(weaponLifeTime != null)
            Destroy(weaponLifeTime);
    }
}
