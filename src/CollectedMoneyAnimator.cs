/*
 * Spawns count copies of an EasingTransition prefab at one point and gives each a staggered start
 * delay within totalDuration. It also passes on its own radius and move settings, so every copy
 * bursts outward and then flies to the target.
 */
using UnityEngine;

public class CollectedMoneyAnimator : MonoBehaviour
{
	public EasingTransition prefab;

	[Header("Spawn")]
	public int count;
	public float totalDuration;

	[Header("Radius")]
	public Easings.EasingFunctions easingRadius;
	public float minRadius;
	public float maxRadius;
	public float radiusDuration;

	[Header("Move")]
	public Easings.EasingFunctions easingMove;
	public float moveDuration;

	public void Animate(Transform startingPos, Transform targetPos)
	{
		var pos = startingPos.position;
		// Zeroed so the copies sit on the 2D plane, and each copy's startingPos gets this
		// flattened value too.
		pos.z = 0;
		for (int i = 0; i < count; i++)
		{
			var newGO = Instantiate(prefab.gameObject, pos, Quaternion.identity, transform);
			var newTransition = newGO.GetComponent<EasingTransition>();
			// The float cast avoids integer division: with count 4 and totalDuration 1 the delays
			// are 0, 0.25, 0.5 and 0.75.
			newTransition.delayToStart = (float) i / count * totalDuration;
			newTransition.minRadius = minRadius;
			newTransition.maxRadius = maxRadius;
			newTransition.radiusDuration = radiusDuration;
			newTransition.moveDuration = moveDuration;
			newTransition.easingMove = easingMove;
			newTransition.easingRadius = easingRadius;
			newTransition.targetPos = targetPos.position;
			newTransition.startingPos = pos;
		}
	}
}
