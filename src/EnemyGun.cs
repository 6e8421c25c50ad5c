using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An enemy's gun: fires its FireType at the copter while the copter is within range. Its
/// missiles are the EnemyBullets that cost the copter a life.
/// </summary>
public class EnemyGun : MonoBehaviour, IShooter
{
    public FireType fire;
    public float range = 7f;

    private Vector3 toCopter = Vector3.left;

    void Update()
    {
        GameObject copter = GameManager.Instance.levelManager.currentLevel.currentCopter;
        if (copter == null)
            return;
        toCopter = copter.transform.position - transform.position;
        if (toCopter.magnitude <= range)
            fire.Fire(gameObject, this, copter.transform);
    }

    public Image GetCoolDownFeedbackImg()
    {
        return null;
    }

    /// <summary>
    /// The gun faces the copter.
    /// </summary>
    public Vector3 GetShooterDirection()
    {
        return toCopter.normalized;
    }

    public Vector3 GetMissileStartingPosition()
    {
        return transform.position;
    }

    public Vector3 GetShooterMovementDirection()
    {
        return toCopter.normalized;
    }
}
