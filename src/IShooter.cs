using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Anything a FireType fires from: the copter's gun or a missile firing its shrapnel.
/// </summary>
public interface IShooter
{
    Image GetCoolDownFeedbackImg();

    Vector3 GetShooterDirection();

    Vector3 GetMissileStartingPosition();

    Vector3 GetShooterMovementDirection();
}
