/*
 * Moves a 2D rigidbody along a normalized direction at a fixed speed once a starting delay,
 * counted in physics steps, has passed.
 */
using UnityEngine;

public class WeaponMover : MonoBehaviour {

	public Vector3 dir;
	public float speed;
	public float delayToStart;

	public bool useGravity = false;

	float currDelay;

	Rigidbody2D rb;

	// Use this for initialization
	public void Start () {
		rb = GetComponent<Rigidbody2D>();
		if (rb == null) {
			Destroy(this);
		}
		dir.z = 0;
		dir.Normalize();
	}
	
	public void FixedUpdate () {
		if (currDelay < delayToStart) {
			currDelay += Time.deltaTime;
			// When the delay ends, velocity is halved and gravity is turned off, unless useGravity
			// is set.
			if (currDelay >= delayToStart) {
				if (!useGravity) {
					rb.velocity *= 0.5f;
					rb.gravityScale = 0f;
				}
			}
		} else {
			rb.velocity = dir * speed;
		}
	}

}
