/*
 * Removes a weapon object, either with an explosion after an optional lifetime, or without one
 * when it leaves the camera view if destroyOutOfWindow is set. Despawn returns the object to its
 * pool when it has a PoolObject, and otherwise destroys it.
 */
using UnityEngine;

using PeldeLix.Module.Invoke;
using PeldeLix.Module.Pooling;

public class WeaponLifeTime : MonoBehaviour {

	public bool destroyOutOfWindow = false;
	public float lifeTime = 0f;
	SpriteRenderer renderer = null;

	Sequence sequence = null;

	bool destroyed = false;

	// Use this for initialization
	void Start () {
		renderer = GetComponent<SpriteRenderer>();
		if (lifeTime > 0f) {
			sequence = Sequence.Create().AddDelay(lifeTime).AddMethod(() => Despawn());
			sequence.Run();
		}
	}

	void OnBecameInvisible() {
		if (destroyOutOfWindow) {
			Despawn(false);
		}
	}

	void OnDestroy() {
		destroyed = true;
	}

	void Despawn(bool explode=true) {
		// Stops a despawn from running after the object has been destroyed, for example through
		// the pending delayed call.
		if (destroyed) {
			return;
		}
		if (explode) {
			var explosion = GetComponent<ExplosionSpawner>();
			if (explosion != null) {
				explosion.Explode();
			}
		}
		if (sequence != null) {
			sequence.StopNow();
		}
		var pooled = GetComponent<PoolObject>();
		if (pooled != null) {
			pooled.Despawn();	
		} else {
			Destroy(gameObject);
		}
	}
}
