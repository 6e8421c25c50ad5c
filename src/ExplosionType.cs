/// <summary>
/// What a missile does when it goes: nothing more, or fire its shrapnel FireType.
/// </summary>
public enum ExplosionType
{
    NoExplosion,
    Shrapnel
}
