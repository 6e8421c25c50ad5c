/*
 * Draws a difficulty from firstLaw for a given value, then a random scene from the first pattern
 * level with that difficulty. That scene is loaded at the position of the object tagged "End", and
 * that object is destroyed first. The promise is rejected when no level matches or the matching
 * level has no scenes.
 */
using System;
using RSG;
using UnityEngine;
using PeldeLix.Tools.Unity;

namespace PeldeLix.Module.PatternSpawner
{
	public class PatternSpawerManager : MonoBehaviour
	{
		[SerializeField]
		internal PatternLister patterns;

		[SerializeField]
		internal LAW_TYPE selectedLaw;

		[SerializeField]
		internal FirstLaw firstLaw;

		public SceneField GetFristLawPattern(float value)
		{
			int diff = firstLaw.GetRandomDifficulty(value);
			foreach (PatternLevelList pll in patterns.Levels)
			{
				if (pll.Difficulty == diff)
					return pll.GetRandomPattern();
			}
			// Also reached when firstLaw falls back to difficulty 0 and no level uses 0.
			return null;
		}
		public IPromise<bool> SpawnFirstLawPattern(float value)
		{
			SceneField pattern = GetFristLawPattern(value);

			if (pattern == null)
				return Promise<bool>.Rejected(new Exception("No Pattern founded."));

			//detruit l'ancien gameobject end
			GameObject endGo = GameObject.FindWithTag("End");
			Vector3 spawnPosition = Vector3.zero;
			// With no End object, the scene is loaded at the origin.
			if (endGo != null)
			{
				spawnPosition = endGo.transform.position;
				Destroy(endGo);
			}
			else
				Debug.LogWarning("No GameObject With End was founded.");
			return ASceneController.LoadSceneAsync(pattern, spawnPosition);
		}
	}
}
