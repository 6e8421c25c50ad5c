/*
 * An inspector-editable asset, creatable from the asset menu, that holds an arena round's length
 * and when its closing countdown starts to show.
 */
using UnityEngine;

namespace Game.Data
{
	/// <summary>
	/// Settings of an arena round.
	/// </summary>
	[CreateAssetMenu(menuName = "ArenaVars", order = 3)]
	public class ArenaVars : ScriptableObject
	{
		[Tooltip("Length of a round, in seconds.")]
		public float roundDuration = 60f;
		[Tooltip("Seconds left when the end-of-round countdown starts showing.")]
		public int redTimerStart = 5;
	}
}
