/*
 * Moves one sprite in two eased legs: first from startingPos to a random point between minRadius
 * and maxRadius away, then to targetPos, after which it destroys itself. The renderer stays hidden
 * until the optional start delay ends.
 */
using PeldeLix.Module.Invoke;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class EasingTransition : MonoBehaviour
{
	public Vector3 startingPos;
	public Vector3 targetPos;
	public float delayToStart;

	[Header("Radius")]
	public Easings.EasingFunctions easingRadius;
	public float minRadius;
	public float maxRadius;
	public float radiusDuration;

	[Header("Move")]
	public Easings.EasingFunctions easingMove;
	public float moveDuration;

	private Vector3 radiusPos;
	private SpriteRenderer rend;

	public void Awake()
	{
		rend = GetComponent<SpriteRenderer>();
		rend.enabled = false;
	}
	/// <summary>
	/// Start runs after Instantiate returns, so the fields set by the spawner are already in place
	/// here.
	/// </summary>
	public void Start()
	{
		transform.position = startingPos;
		Vector3 randomDir;
		// If both random components are zero, normalized gives a zero vector and the first leg
		// covers no distance.
		randomDir = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0).normalized;
		float randomRange = Random.Range(minRadius, maxRadius);
		radiusPos = startingPos + (randomDir * randomRange);

		if (delayToStart > 0)
		{
			Sequence.Create().AddDelay(delayToStart)
				.AddMethod(() => Run())
				.Run();
		}
		else
		{
			Run();
		}
	}

	private void Run()
	{
		rend.enabled = true;
		// The second leg starts in the first leg's completion callback, so the two legs never
		// overlap.
		startingPos.CountTo(radiusPos, radiusDuration, (newPos) =>
			{
				transform.position = newPos;
			}, () =>
			{
				radiusPos.CountTo(targetPos, moveDuration, (newPos) =>
					{
						transform.position = newPos;
					}, () =>
					{
						Destroy(gameObject);
					}, easingMove);
			}, easingRadius);
	}
}
