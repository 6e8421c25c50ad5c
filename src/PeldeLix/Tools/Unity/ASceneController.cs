using System.Collections;
using RSG;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PeldeLix.Tools.Unity
{
	public static class ASceneController
	{
		/// <summary>
		/// Loads the scene beside the current ones; once loaded, its root objects are moved by
		/// position and the promise resolves true.
		/// </summary>
		public static IPromise<bool> LoadSceneAsync(string scene, Vector3 position)
		{
			Promise<bool> promise = new Promise<bool>();
			AsyncOperation operation = SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
			MainThreadExecutor.executeCoroutine(Place(operation, scene, position, promise));
			return promise;
		}

		static IEnumerator Place(AsyncOperation operation, string scene, Vector3 position, Promise<bool> promise)
		{
			yield return operation;
			foreach (GameObject root in SceneManager.GetSceneByName(scene).GetRootGameObjects())
				root.transform.position += position;
			promise.Resolve(true);
		}
	}
}
