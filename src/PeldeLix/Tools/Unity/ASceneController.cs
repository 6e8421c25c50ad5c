using System;
using RSG;
using UnityEngine;

namespace PeldeLix.Tools.Unity
{
	public static class ASceneController
	{
		public static IPromise<bool> LoadSceneAsync(string scene, Vector3 position)
		{
			throw new NotImplementedException();
		}
	}
}
