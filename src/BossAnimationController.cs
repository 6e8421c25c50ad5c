using UnityEngine;

/// <summary>
/// A boss; its ambient sound resumes when the copter has left every wind zone.
/// </summary>
public class BossAnimationController : MonoBehaviour
{
    public AudioSourcePlayer ambientAudioPlayer;
}
