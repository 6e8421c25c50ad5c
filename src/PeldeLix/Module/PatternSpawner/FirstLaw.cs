using System;
using System.Collections.Generic;
using UnityEngine;

namespace PeldeLix.Module.PatternSpawner
{
	[Serializable]
	public class FirstLaw
	{
		[SerializeField]
		internal List<ProbabilitiesDefinition> DifficultyLevels;

		/// <param name="value">Value.</param>
		/// <returns>The random difficulty.</returns>
		internal int GetRandomDifficulty(float value)
		{
			if (DifficultyLevels.Count == 1)
				return DifficultyLevels[0].GetRandomDifficulty();
			foreach (ProbabilitiesDefinition pd in DifficultyLevels)
			{
				if (value < pd.MaxValue)
					return pd.GetRandomDifficulty();
			}
			return 0;
		}
	}

	[Serializable]
	internal class ProbabilitiesDefinition
	{
		[SerializeField]
		internal float MaxValue;

		[SerializeField]
		internal List<ProbabiltyDefinition> Probabilities;

		internal int GetRandomDifficulty()
		{
			int max = 0;
			foreach (ProbabiltyDefinition pd in Probabilities)
				max += pd.Weight;
			// Picks 0..max - 1, so each entry gets as many chances as its weight and a zero weight
			// none. Example: weights 1 and 1 give each 1 in 2.
			int rand = UnityEngine.Random.Range(0, max);
			foreach (ProbabiltyDefinition pd in Probabilities)
			{
				rand -= pd.Weight;
				if (rand < 0)
					return pd.Difficulty;
			}
			// Reached only when Probabilities is empty or every weight is zero.
			return 0;
		}
	}

	[Serializable]
	internal class ProbabiltyDefinition
	{
		[SerializeField]
		internal int Difficulty;

		[SerializeField]
		internal int Weight;
	}
}
