// Copter prefabs: what the shop's copters spawn in a level.
using UnityEngine;
using UnityEngine.StandIn;

public static partial class Assets
{
    /// <summary>A copter prefab: CopterController, ShootController, CopterLifeController, a Rigidbody2D and its "HelicoSprite".</summary>
    public static GameObject Copter(string name)
    {
        var copter = Engine.NewPrefab(name, null, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(CopterController), typeof(ShootController), typeof(CopterLifeController));
        copter.tag = "Player";
        var sprite = Engine.NewPrefab("HelicoSprite", copter.transform, typeof(SpriteRenderer));
        sprite.GetComponent<SpriteRenderer>().sprite = Sprite(name);
        copter.GetComponent<CopterController>().sr = sprite.GetComponent<SpriteRenderer>();
        return copter;
    }
}
