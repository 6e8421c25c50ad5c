/*
 * Gives one impulse of force along dir when it starts, then removes itself.
 */
using UnityEngine;

public class WeaponImpulse: MonoBehaviour  {
    public Vector3 dir;
    public float force;

    public void Start() {
        GetComponent<Rigidbody2D>().AddForce(dir.normalized * force, ForceMode2D.Impulse);
        Destroy(this);
    }
}
