/// <summary>
/// Where a FireType aims; FixedAngle aims at FireType.fixedAngle toward the facing side.
/// </summary>
public enum Direction
{
    Horizontal,
    Copter,
    CopterInverse,
    Drop,
    Arrow,
    ArrowInverse,
    Random,
    Target,
    FixedAngle
}
