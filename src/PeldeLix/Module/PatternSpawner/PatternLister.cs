/*
 * A ScriptableObject asset that lists scene patterns grouped by difficulty; each group returns one
 * of its scenes at random, or null if it has none.
 */
using UnityEngine;
using PeldeLix.Tools.Unity;
using System.Collections.Generic;

namespace PeldeLix.Module.PatternSpawner
{
	public class PatternLister : ScriptableObject
	{
		[SerializeField]
		internal List<PatternLevelList> Levels;
	}

	[System.Serializable]
	internal class PatternLevelList
	{
		[SerializeField]
		internal int Difficulty;

		[SerializeField]
		internal List<SceneField> Patterns;

		internal SceneField GetRandomPattern()
		{
			if (Patterns.Count == 0)
				return null;
			// Unity's integer Random.Range excludes the upper bound, so each index from 0 to Count
			// - 1 is equally likely.
			return Patterns[Random.Range(0, Patterns.Count)];
		}
	}

}
