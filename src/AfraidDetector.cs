/*
 * Marks the parent's UFOAnimationController afraid when an object tagged PlayerBullet or
 * ExplodedEnemy enters this trigger.
 */
using UnityEngine;

public class AfraidDetector : MonoBehaviour
{
    public UFOAnimationController animController;
    // Start is called before the first frame update
    void Start()
    {
        // Start overwrites any controller set in the Inspector.
        animController = this.transform.parent.gameObject.GetComponent<UFOAnimationController>();
    }

    public void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("PlayerBullet") || other.gameObject.CompareTag("ExplodedEnemy"))
        {
            animController.MarkAfraid();
        }
    }
}
