/*
 * Component whose overridable Update does nothing on its own.
 */
using UnityEngine;

namespace Destructible2D
{
	public class D2dCache : MonoBehaviour
	{
		protected virtual void Update()
		{
		}
	}
}
