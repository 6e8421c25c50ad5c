/*
 * Drives the copter from the CnControls stick on every physics step. Each step pushes the
 * Rigidbody2D with a force, tilts and flips the sprite toward the stick, places a feedback marker
 * ahead of it and caps its speed. Trigger callbacks count overlapping wind zones to raise that
 * cap, reload scene 0 at the level end and play water entry and exit sounds.
 */
using UnityEngine;
using UnityEngine.UI;
using PeldeLix.Module.Invoke;
using CnControls;
using UnityEngine.SceneManagement;

public class CopterController : MonoBehaviour
{
    public float powerFly;
    public float maxSpeed;
    public float windZoneSpeed = 100;

    public float maxRotation = 15f;
    float initialX;
    float persoInitialX;

    public float rotationSpeed = 30;
    public float horizontalVelocity;
    public float targetInfluenceV;
    public float targetInfluenceH;
    public float dezoomTime;
    public float maxVelocityAreaEffector;
    public float minOffsetTarget = 3f;
    public float maxOffsetTarget = 5f;
    Vector2 targetCopter;
    public GameObject feedbackTarget;

    private float maxSpeedTemp;

    public SpriteRenderer sr;
    LineRenderer lr;
    Rigidbody2D rbCopter;
    Color colorInit;
    bool isFlying;
    private Quaternion rotationCopter;
    private Quaternion rotationCopterLeft;
    private Vector2 stickDirection;
    private int inWindZone;
    private AudioSourcePlayer waterInPlayer;
    private AudioSourcePlayer waterOutPlayer;
    // Use this for initialization

    void Start()
    {
        isFlying = false;
        rbCopter = GetComponent<Rigidbody2D>();
        lr = GetComponent<LineRenderer>();
        rotationCopter = Quaternion.Euler(0, 0, -7);
        rotationCopterLeft = Quaternion.Euler(0, 0, 7);
        colorInit = sr.color;
        initialX = transform.localScale.x;
        maxSpeedTemp = maxSpeed;
        // Start looks these up by name, so the scene needs objects with exactly these names, each
        // carrying an AudioSourcePlayer.
        waterInPlayer = GameObject.Find("WaterInAudioSource").GetComponent<AudioSourcePlayer>();
        waterOutPlayer = GameObject.Find("WaterOutAudioSource").GetComponent<AudioSourcePlayer>();
    }

    private void FixedUpdate()
    {
        stickDirection = new Vector2(CnInputManager.GetAxis("Horizontal"), CnInputManager.GetAxis("Vertical"));
        rbCopter.AddForce(stickDirection * powerFly);

        // The tilt is proportional to horizontal input: with maxRotation 15 and x of -0.5 the
        // rotation is -7.5, and the Euler angle below negates it, so pushing right leans the
        // copter clockwise.
        float rotation = Mathf.Abs(stickDirection.x) * maxRotation;

        if(stickDirection.x < 0)
        {
            rotation *= -1;
        }

        Quaternion targetRotation = Quaternion.Euler(0, 0, -rotation);

        // RotateTowards turns at most rotationSpeed degrees per physics step, so the tilt eases in
        // instead of snapping.
        transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, rotationSpeed);

        Vector2 targetDirection;
        if (stickDirection.magnitude > 0)
        {
            targetDirection = stickDirection.normalized; 
        }
        else
        {
            // With no input the marker direction falls back to the copter's facing, taken from the
            // sign of its x scale.
            targetDirection = transform.right* (transform.localScale.x >0 ? 1 : -1); 
            targetDirection = targetDirection.normalized;
        }

        // The marker sits minOffsetTarget along the direction plus maxOffsetTarget times the raw
        // input. Full right stick with 3 and 5 gives (8, 0), and no input gives 3 units ahead.
        targetCopter = targetDirection * minOffsetTarget + stickDirection * maxOffsetTarget;

        // The copter flips only when the input points against its current facing, so a centred
        // stick keeps the last facing.
        if(stickDirection.x != 0 && transform.localScale.x <0 != (stickDirection.x < 0))
        {
            transform.SetScaleX(stickDirection.x <0 ? -1 : 1);
        }

        feedbackTarget.transform.position = new Vector2(transform.position.x + targetCopter.x, transform.position.y + targetCopter.y);

        // While the copter is inside at least one wind zone, the cap is windZoneSpeed instead of
        // maxSpeed.
        rbCopter.velocity = Vector2.ClampMagnitude(rbCopter.velocity, inWindZone >0 ? windZoneSpeed : maxSpeed );
    }

    private void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.gameObject.tag == "EndLevel")
        {
            SceneManager.LoadScene(0);
        }

        if(coll.gameObject.tag == "WindZone")
        {
            // A counter rather than a flag, so overlapping zones stay active until the copter
            // leaves the last one.
            inWindZone++;
        }

        if (coll.gameObject.tag == "Water")
        {
            waterInPlayer.Play(transform.position);
        }
    }


    private void OnTriggerExit2D(Collider2D coll)
    {
        if (coll.gameObject.tag == "WindZone")
        {
            inWindZone--;

            // Once no wind zone remains, the boss ambient audio restarts, but only if a
            // BossAnimationController exists and its source is silent.
            if(inWindZone <= 0)
            {
                var _BossController = FindObjectOfType<BossAnimationController>();
                if (_BossController != null && !_BossController.ambientAudioPlayer.source.isPlaying)
                    _BossController.ambientAudioPlayer.Play();
            }
        }

        if (coll.gameObject.tag == "Water")
        {
            waterOutPlayer.Play(transform.position);
        }
    }
}
