/*
 * Each frame, an assigned sprite or texture is passed once to the attached D2dDestructible's
 * ReplaceTextureWith. The field is then cleared. Setting either field, from code or an animation,
 * therefore triggers one replacement. When both are set, the sprite is applied first.
 */
using UnityEngine;

namespace Destructible2D
{
	[DisallowMultipleComponent]
	[RequireComponent(typeof(D2dDestructible))]
	[AddComponentMenu("Destructible 2D/D2D Animator")]
	public class D2dAnimator : MonoBehaviour
	{
		[Tooltip("If you set this, then the attached D2dDestructible will have ReplaceTextureWith caled with this Sprite")]
		public Sprite ReplaceTextureWithSprite;
		
		[Tooltip("If you set this, then the attached D2dDestructible will have ReplaceTextureWith caled with this Texture2D")]
		public Texture2D ReplaceTextureWithTexture;
		
		[System.NonSerialized]
		private D2dDestructible destructible;

		protected virtual void Update()
		{
			if (ReplaceTextureWithSprite != null)
			{
				if (destructible == null) destructible = GetComponent<D2dDestructible>();
				destructible.ReplaceTextureWith(ReplaceTextureWithSprite);
				ReplaceTextureWithSprite = null;
			}

			if (ReplaceTextureWithTexture != null)
			{
				if (destructible == null) destructible = GetComponent<D2dDestructible>();
				destructible.ReplaceTextureWith(ReplaceTextureWithTexture);
				ReplaceTextureWithTexture = null;
			}
		}
	}
}
