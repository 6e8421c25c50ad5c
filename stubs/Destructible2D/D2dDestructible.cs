// Stand-in for Destructible 2D's D2dDestructible, which no registry serves: replacing the texture
// swaps what the object's sprite renderer shows.
using UnityEngine;

namespace Destructible2D
{
    public class D2dDestructible : MonoBehaviour
    {
        public void ReplaceTextureWith(Sprite sprite)
        {
            var r = GetComponent<SpriteRenderer>();
            if (r != null) r.sprite = sprite;
        }

        public void ReplaceTextureWith(Texture2D texture)
        {
            ReplaceTextureWith(Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)));
        }
    }
}
