using UnityEngine;

/// <summary>
/// A pickup: when the copter touches it, it counts as collected and goes.
/// </summary>
public class Pickup : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
            return;
        GameManager.Instance.levelManager.currentLevel.Collect();
        Destroy(gameObject);
    }
}
