/*
 * Runs a pooled projectile. AfterSpawn clears and re-enables its particle, line and trail effects,
 * activates it and plays a launch sound. BeforeDespawn disables all of that, fires any shrapnel
 * FireType, stops the sound and strips movement components. It also acts as the shooter for that
 * shrapnel, giving its own position, the direction of its z rotation and no cooldown image. A
 * collision despawns it unless the other object's layer is in doNotExplodeOnLayers.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using PeldeLix.Module.Pooling;

public class MissileController: PoolObject, IShooter {
    [HideInInspector]
    public Rigidbody2D rb;
    [HideInInspector]
    public SpriteRenderer renderer;
    [HideInInspector]
    public BoxCollider2D collider;
    [HideInInspector]
    public float damage = 10f;
    [HideInInspector]
    public FireType fireShrapnel;
    public LayerMask doNotExplodeOnLayers;

    [Header("Sounds")]
    public AudioClip[] sounds;
    public bool useCustomVolume = false;
    [Range(0.0f, 1.0f)]
    public float customVolume = 0.5f;
    private AudioSourcePlayer audioSourcePlayer;
    private AudioSource currentAudioSource;

    public void Start() {
        rb = GetComponent<Rigidbody2D>();
        renderer = GetComponent<SpriteRenderer>();
        collider = GetComponent<BoxCollider2D>();
    }

    public override void AfterSpawn() {
        EnableParticles(true);
        gameObject.SetActive(true);

        // The audio player is looked up by scene object name only on the first spawn with sounds,
        // and then cached.
        if(sounds.Length > 0) {
            if(audioSourcePlayer == null) {
                audioSourcePlayer = GameObject.Find("MissileFireAudioSource").GetComponent<AudioSourcePlayer>();
            }

            float volume = useCustomVolume ? customVolume : -1f;
            currentAudioSource = audioSourcePlayer.Play(transform.position, sounds.Random(), volume);
        }
    }

    public override void BeforeDespawn() {
        EnableParticles(false);
        gameObject.SetActive(false);

        //Fire Shrapnels
        if (fireShrapnel != null) {
            // The missile itself is the shooter, so the shrapnel cooldown is tracked under this
            // missile's instance ID; a pooled missile reused within that cooldown releases no
            // shrapnel.
            fireShrapnel.Fire(gameObject, this);
        }

        if(currentAudioSource != null && currentAudioSource.isPlaying) {
            currentAudioSource.Stop();
        }

        cleanScripts();
    }

    /// <summary>
    /// Destroys every component of the listed types, including duplicates; FireType calls it right
    /// after spawning and BeforeDespawn calls it again.
    /// </summary>
    public void cleanScripts() {
        List<System.Type> fireScripts = new List<System.Type>() {
            typeof(WeaponMover), 
            typeof (WeaponImpact), 
            typeof(WeaponImpulse), 
            typeof(WeaponLifeTime), 
            typeof(WeaponAcceleration),
            typeof(WeaponOrientation)
        };
        foreach(System.Type scriptType in fireScripts) {
            Component[] scripts = GetComponents(scriptType);
            if (scripts != null && scripts.Length > 0) {
                foreach(Component script in scripts) {
                    Destroy(script);
                }
            }
        }
    }

    public Vector3 GetMissileStartingPosition() {
        return transform.position;
    }

    public Vector3 GetShooterDirection() {
        // Shrapnel directions that use the shooter direction therefore follow the missile's facing
        // at the moment it despawns.
        return FireType.angleToVector3(transform.rotation.eulerAngles.z);
    }

    public Vector3 GetShooterMovementDirection() {
        return rb.velocity.normalized;
    }

    public Image GetCoolDownFeedbackImg() {
        return null;
    }

    private void OnCollisionEnter2D(Collision2D other) {
        // (int)Mathf.Pow(2, layer) is the layer's bit, so layer 8 tests 256 in the mask.
        if ((doNotExplodeOnLayers.value & (int)Mathf.Pow(2f, other.gameObject.layer)) != 0) {
            return;
        }
        Despawn();
    }




    /// <summary>
    /// Components on this object and its children are gathered for each effect type; enabling
    /// clears old particles and line points so a reused missile shows nothing from its last flight.
    /// </summary>
    void EnableParticles(bool b) {
        List<ParticleSystem> psList = GetComponentsInChildren<ParticleSystem>().ToList();
        List<ParticleSystem> otherList = GetComponents<ParticleSystem>().ToList();
        if (otherList.Count > 0) {
            foreach (ParticleSystem ps in otherList) {
                psList.Add(ps);
            }
        }
        foreach (ParticleSystem ps in psList) {
            if (b) {
                ps.Clear();
                ps.enableEmission = true;
            } else {
                ps.enableEmission = false;
            }
        }

        List<LineRenderer> linerList = GetComponentsInChildren<LineRenderer>().ToList();
        List<LineRenderer> newOtherList = GetComponents<LineRenderer>().ToList();
        if (newOtherList.Count > 0) {
            foreach (LineRenderer ps in newOtherList) {
                linerList.Add(ps);
            }
        }
        foreach (LineRenderer liner in linerList) {
            if (b) {
                liner.positionCount = 0;
                liner.enabled = true;
            } else {
                liner.enabled = false;
            }
        }

        List<TrailRenderer> trailList = GetComponentsInChildren<TrailRenderer>().ToList();
        List<TrailRenderer> otherTrailList = GetComponents<TrailRenderer>().ToList();
        if (otherTrailList.Count > 0) {
            foreach (TrailRenderer t in otherTrailList) {
                trailList.Add(t);
            }
        }
        foreach (TrailRenderer trail in trailList) {
            trail.enabled = b;
        }
    }
}
