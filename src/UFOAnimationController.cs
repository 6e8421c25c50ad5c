using UnityEngine;

/// <summary>
/// A UFO's animations; marked afraid, it plays its afraid animation once.
/// </summary>
public class UFOAnimationController : MonoBehaviour
{
    public Animator animator;
    public bool isAfraid { get; private set; }

    public void MarkAfraid()
    {
        if (isAfraid)
            return;
        isAfraid = true;
        if (animator != null)
            animator.SetTrigger("Afraid");
    }
}
