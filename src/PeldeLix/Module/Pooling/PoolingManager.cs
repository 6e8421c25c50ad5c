/*
 * Reuses PoolObject instances instead of instantiating new ones, keeping despawned ones in queues
 * keyed by the object's runtime type name plus an optional string key. Spawn takes an idle object
 * from the matching queue, places it, reparents it and calls AfterSpawn, or instantiates a copy of
 * the given prefab when none is free. Despawn calls BeforeDespawn at once, but it marks the object
 * idle and queues it only a frame later through a Sequence. On Awake, the scene's manager preloads
 * the configured prefabs and despawns the listed scene objects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PeldeLix.Module.Invoke;

namespace PeldeLix.Module.Pooling
{
	public class PoolingManager : MonoBehaviour
	{

		[SerializeField]
		List<PoolObject> prefabs;

		[SerializeField]
		List<int> numberNeeded;

		[SerializeField]
		List<PoolObject> existingObjects;

		/// <summary>
		/// Created on first use by Spawn or Despawn.
		/// </summary>
		Dictionary<string, Queue<PoolObject>> _queues;

		private static PoolingManager _instance;

		public static PoolingManager Instance {
			get {
				// With no manager awake yet, this creates a bare one named "Pooling" with no
				// prefabs; its Awake then points _instance at itself.
				if (_instance == null) {
					_instance = new GameObject("Pooling").AddComponent<PoolingManager>();
				}
				return _instance;
			}
		}

		private void Awake()
		{
			// The manager placed in the scene, with its prefabs, is the one every caller uses.
			_instance = this;
			if(prefabs != null)
			{
				for (int i = 0; i < prefabs.Count; i++)
				{
					if (prefabs[i] == null)
						continue;
					// Example: prefabs [A, B] with numberNeeded [3, 0] preload three copies of A
					// and none of B.
					LoadMultiple(prefabs[i], numberNeeded[i]);
				}
			}
			if(existingObjects != null)
			{
				foreach (PoolObject objectInScene in existingObjects)
				{
					if (objectInScene == null)
						continue;
					objectInScene.Despawn();
				}
			}
		}

		public void LoadMultiple(PoolObject poolObject, int number)
		{
			StartCoroutine(_LoadMultiple(poolObject, number));
		}

		IEnumerator _LoadMultiple(PoolObject poolObject, int number)
		{
			for (int i = 0; i < number; i++)
			{
				// Preloads one object per frame and despawns it at once, so it waits in the queue.
				Despawn(Spawn<PoolObject>(poolObject, string.Empty, true));
				yield return new WaitForEndOfFrame();
			}
		}


		public T Spawn<T>() where T : PoolObject
		{
			return Spawn<T>(Vector3.zero, Quaternion.identity, this.transform);
		}

		public T Spawn<T>(Vector3 position) where T : PoolObject
		{
			return Spawn<T>(position, Quaternion.identity, this.transform);
		}

		public T Spawn<T>(Vector3 position, Quaternion rotation) where T : PoolObject
		{
			return Spawn<T>(position, rotation, this.transform);
		}

		public T Spawn<T>(Vector3 position, Quaternion rotation, Transform parent) where T : PoolObject
		{
			System.Type type = typeof(T);
			// Unlike Awake, this loop does not skip null entries, so a null prefab in the list
			// throws here.
			foreach (PoolObject po in prefabs)
			{
				// Picks the first prefab whose type is T or derives from it; the prefab list must not
				// contain null here.
				if (type.IsAssignableFrom(po.GetType()))
					return Spawn<T>(po as T, position, rotation, parent);
			}
			Debug.LogError("This type was not specified in the editor. You should use Spawn<T>(T Object) function.");
			return null;
		}

		public T Spawn<T>(T Object, string key = "", bool forceNew = false) where T : PoolObject
		{
			return Spawn<T>(Object, Vector3.zero, Quaternion.identity, this.transform, key, forceNew);
		}

		public T Spawn<T>(T Object, Vector3 position, string key = "", bool forceNew = false) where T : PoolObject
		{
			return Spawn<T>(Object, position, Quaternion.identity, this.transform, key, forceNew);
		}

		public T Spawn<T>(T Object, Vector3 position, Quaternion rotation, string key = "", bool forceNew = false) where T : PoolObject
		{
			return Spawn<T>(Object, position, rotation, this.transform, key, forceNew);
		}

		public T Spawn<T>(T Object, Vector3 position, Quaternion rotation, Transform parent, string key = "", bool forceNew = false) where T : PoolObject
		{

			if (_queues == null)
				_queues = new Dictionary<string, Queue<PoolObject>>();

			Queue<PoolObject> pool = null;
			// The queue key is the type's full name followed by key, so the same prefab spawned
			// with key "red" and with no key uses two separate queues.
			string poolKey = Object.GetType() + key;
			if (!forceNew && _queues.TryGetValue(poolKey, out pool) && pool.Count > 0)
			{
				T T1 = null;
				lock (pool)
				{
					// Entries still marked spawned, or that fail the cast to T, are dequeued and
					// dropped rather than put back.
					while (pool.Count > 0 && (T1 == null || T1.IsSpawned))
						T1 = pool.Dequeue() as T;
				}
				if (T1 != null && !T1.IsSpawned)
				{
					// Detaching first, then reparenting with Unity's default of keeping world
					// position, leaves the object exactly at the given position and rotation.
					T1.transform.SetParent(null);
					T1.transform.position = position;
					T1.transform.rotation = rotation;
					T1.transform.SetParent(parent);
					T1.IsSpawned = true;
					T1.AfterSpawn();
					return T1;
				}
			}

			// A new object gets AfterSpawn before TypeKey and IsSpawned are set, while a reused
			// one already has IsSpawned true when AfterSpawn runs.
			var newGo = Instantiate<T>(Object, position, rotation, parent);
			newGo.AfterSpawn();
			// Recording the key lets Despawn file the object back into the same queue it would be
			// taken from.
			newGo.TypeKey = key;
			newGo.IsSpawned = true;

			return newGo;
		}

		public void Despawn(PoolObject Object)
		{
			if (Object == null)
				return;
			if (_queues == null)
				_queues = new Dictionary<string, Queue<PoolObject>>();
			string poolKey = Object.GetType().ToString() + Object.TypeKey;

			Queue<PoolObject> pool = null;

			if (!_queues.TryGetValue(poolKey, out pool))
			{
				pool = new Queue<PoolObject>();
				_queues.Add(poolKey, pool);
			}
			// BeforeDespawn runs now, but the object stays marked spawned and out of the queue
			// until the next frame, so a spawn in this frame cannot reuse it.
			Object.BeforeDespawn();
			Sequence.Create()
						.AddFrameDelay()
						.AddMethod(() =>
						{
							Object.IsSpawned = false;
							pool.Enqueue(Object);
						})
						.Run();
		}

	}

	public abstract class PoolObject : MonoBehaviour
	{

		/// <summary>
		/// Is the GameObject Active ?
		/// </summary>
		public bool IsSpawned { get; internal set; }

		/// <summary>
		/// For internal use only.
		/// Pooling system will automatically will automactically set this key.
		/// </summary>
		internal string TypeKey;

		/// <summary>
		/// Despawn this GameObject.
		/// </summary>
		public void Despawn()
		{
			// Despawning goes through Instance, so with no manager in the scene this creates an
			// empty one.
			PoolingManager.Instance.Despawn(this);
		}

		/// <summary>
		/// Called after spawning this _gameObject.
		/// </summary>
		public abstract void AfterSpawn();

		/// <summary>
		/// Called before this despawn.
		/// </summary>
		public abstract void BeforeDespawn();
	}
}
