/// <summary>
/// How a FireType moves its missiles.
/// </summary>
public enum FireBehaviour
{
    Straight,
    Shotgun,
    Range,
    Rocket,
    Grenade,
    Bomb,
    Stinger,
    Homing
}
