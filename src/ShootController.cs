/*
 * Fires the player's weapon when the FireCopter input is pressed. Through the IShooter methods it
 * supplies the spawn position, facing and movement direction to whatever uses it, since it passes
 * itself to FireType.Fire.
 */
using UnityEngine;
using UnityEngine.UI;
using PeldeLix.Module.ShopLocal;
using PeldeLix.Module.Cache;
using CnControls;

public class ShootController : MonoBehaviour, IShooter {
    public Image cooldownFeedBackImg;
    public Transform weaponSpawnPosition;
    public FireType fire;
    public Transform target;

    InGameUIManager uiManager;

    private void Start() {
        // Cached from the current level in Start, so Update depends on a level being loaded by
        // then.
        uiManager = GameManager.Instance.levelManager.currentLevel.inGameUiManager;
    }

    public Vector3 GetMissileStartingPosition() {
        return weaponSpawnPosition.position;
    }

    public Vector3 GetShooterDirection() {
        // A negative x scale means the object is mirrored, so forward is the opposite of its right
        // axis.
        return (this.transform.localScale.x < 0) ? -this.transform.right : this.transform.right;
    }

    public Vector3 GetShooterMovementDirection() {
        CopterController pc = this.GetComponent<CopterController>();
        // Without a CopterController or feedback target, it falls back to the object's up axis.
        if (pc == null || pc.feedbackTarget == null)
            return this.transform.up;
        return (pc.feedbackTarget.transform.position - this.transform.position).normalized;
    }

    public Image GetCoolDownFeedbackImg() {
        return cooldownFeedBackImg;
    }

    void Update() {
        if (CnInputManager.GetButtonDown("FireCopter")) {
            // Firing also dismisses the tutorial arrows if they are showing.
            if (uiManager.tutoArrows != null && uiManager.tutoArrows.activeSelf) {
                uiManager.HideTutoArrow();
            }
            fire.Fire(gameObject, this, target);
        }
    }
}
