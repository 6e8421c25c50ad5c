/*
 * Turns the object each frame to face its rigidbody's velocity, plus an inspector offset, and
 * skips the rotation when the angle hasn't changed.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class WeaponOrientation : MonoBehaviour {

	[Range(0f, 359f)]
	public float offset;
	float lastRotation = 0f;

	Rigidbody2D rb;

	public bool shouldRotate = true;

	// Use this for initialization
	void Start () {
		rb = GetComponent<Rigidbody2D>();
		lastRotation = vector3ToAngle(rb.velocity);
	}
	
	// Update is called once per frame
	void Update () {
		if (shouldRotate) {
			Rotate();
		}
	}

	public void Rotate() {
		var rotation = vector3ToAngle(rb.velocity);
		if (rotation == lastRotation) {
			return;
		}
		lastRotation = rotation;
		transform.rotation = Quaternion.AngleAxis(rotation + offset, Vector3.forward);
	}

	public static Vector3 angleToVector3(float angle)
    {
        float radAngle = (angle + 90f) * Mathf.Deg2Rad;
        return new Vector3(Mathf.Cos(radAngle), Mathf.Sin(radAngle), 0).normalized;
    }

    public static float vector3ToAngle(Vector3 vect)
    {
        // Angles count counter-clockwise from +Y: (0,1) gives 0, (-1,0) gives 90, and a zero
        // vector gives 0; angleToVector3 reverses this mapping.
        var newAngle = Mathf.Atan2(-vect.x, vect.y);
        return newAngle * Mathf.Rad2Deg;
    }

}
