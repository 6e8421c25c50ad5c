/*
 * Pushes a gravity-free Rigidbody2D along its up axis, turning it toward target when one is set
 * and clamping speed between startSpeed and maxSpeed.
 */
using UnityEngine;

public class WeaponHoming : MonoBehaviour {
    public Transform target;
    public float startSpeed = 0f;
    public float maxSpeed;
    public float acceleration;
    public float rotationSpeed;

    public Vector2 dir;

    Rigidbody2D rb;

    private void Start() {
        rb = GetComponent<Rigidbody2D>();
        rb.gravityScale = 0;
    }

    void FixedUpdate() {
        if(target != null) {
            float angle = WeaponOrientation.vector3ToAngle(target.position - transform.position);
            // Turning is capped per step: rotationSpeed 180 over a 0.02 second step allows 3.6
            // degrees.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.AngleAxis(angle, Vector3.forward), Time.deltaTime * rotationSpeed);
        }

        // Force follows the current facing, so velocity bends gradually after each turn.
        rb.AddForce(transform.up * acceleration, ForceMode2D.Force);
        float s = rb.velocity.magnitude;
        if (s < startSpeed) {
            rb.velocity = rb.velocity.normalized * startSpeed;
        } else if (s > maxSpeed) {
            rb.velocity = rb.velocity.normalized * maxSpeed;
        }
    }

    
}
