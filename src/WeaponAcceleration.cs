/*
 * Drives a Rigidbody2D along dir each physics step after delayToStart, keeping its speed between
 * startSpeed and maxSpeed.
 */
using UnityEngine;

public class WeaponAcceleration : MonoBehaviour {
    public Vector3 dir;
    public float startSpeed = 0f;
    public float maxSpeed;
    public float acceleration;
    public float delayToStart = 0;
    public bool useGravity;
    private float currDelay = 0;
    private Rigidbody2D rb;
    public void Start() {
        rb = GetComponent<Rigidbody2D>();
        if(rb == null) {
            Destroy(this);
        }
        dir.Normalize();
    }

    public void FixedUpdate() {
        if (currDelay < delayToStart) {
            currDelay += Time.deltaTime;
            // When the delay ends and useGravity is off, speed is halved and gravity removed
            // before steady acceleration begins.
            if (currDelay >= delayToStart && !useGravity) {
                rb.velocity *= 0.5f;
                rb.gravityScale = 0;
            }
        } else {
            rb.AddForce(dir * acceleration, ForceMode2D.Force);
            float s = rb.velocity.magnitude;
            // The clamp keeps the direction: speed 7 with maxSpeed 5 is scaled to 5.
            if (s < startSpeed) {
                rb.velocity = rb.velocity.normalized * startSpeed;
            } else if (s > maxSpeed) {
                rb.velocity = rb.velocity.normalized * maxSpeed;
            }
        }
    }
}
