/*
 * Drives a Rigidbody2D toward a target point set by MoveToTarget and plays looping particle and
 * audio effects. MoveToTarget raises a flag and restarts a polling coroutine that clears the flag
 * once the body is within reach distance. FixedUpdate reads the same flag each physics step to
 * either steer the velocity toward the target or damp it toward zero.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class EffectBundle
{
    public AudioClip m_audio;
    public ParticleSystem m_particleSystem;
}

[RequireComponent(typeof(Rigidbody2D))]
public class Movement : MonoBehaviour
{
    /// <summary>
    /// When false, effects play all the time, whether or not the body is moving.
    /// </summary>
    public bool m_playEffectsOnlyOnMovement = true;
    public EffectBundle m_movementEffects;
    public float m_movementSpeed;
    /// <summary>
    /// Fraction of the remaining velocity removed each physics step once the target is reached.
    /// </summary>
    public float m_damping = 0.5f;
    public float m_reachDistance = 0.3f;

    private Vector2    m_currentHeading;
    private Vector2    m_targetHeading;
    private Vector3    m_target;
    private volatile bool m_gotoTarget = false;
    private Transform  m_currentTransform;
    private Rigidbody2D m_rigidbody2D;

    public bool ReachedDestination { get { return !m_gotoTarget; } }

    void Start ()
    {
        m_currentTransform = transform;
        m_rigidbody2D = GetComponent<Rigidbody2D>();
    }

    void FixedUpdate ()
    {
        m_targetHeading  = (m_target - m_currentTransform.position);
        m_currentHeading = Vector2.Lerp(m_currentHeading, m_targetHeading, m_damping * Time.deltaTime);
        PlayMovementEffects();

        if (m_gotoTarget)
        {
            Vector2 velocity = m_rigidbody2D.velocity;
            // Only the velocity adjusted by SmoothDamp is kept, and physics moves the body. Smooth
            // time is the reciprocal of speed (speed 4 gives 0.25 s), and speed is capped at 5.
            Vector2.SmoothDamp(m_currentTransform.position, m_target, ref velocity, 1f / m_movementSpeed, 5f);
            m_rigidbody2D.velocity = velocity;
        }
        else
        {
            // Each step keeps 1 - m_damping of the velocity: with 0.5, a velocity of 4 becomes 2,
            // then 1, then 0.5.
            m_rigidbody2D.velocity = Vector2.Lerp(m_rigidbody2D.velocity, Vector2.zero, m_damping);
        }
    }

    private void PlayMovementEffects()
    {      
        if (m_playEffectsOnlyOnMovement)
        {
            if (m_gotoTarget)
            {
                if (m_movementEffects.m_particleSystem)
                {
                    if (!m_movementEffects.m_particleSystem.isPlaying)
                    {
                             m_movementEffects.m_particleSystem.Play();
                    }
                }

                if (GetComponent<AudioSource>())
                {
                    // Audio starts only when nothing is playing and a clip is assigned, so a clip
                    // already playing is not restarted or replaced.
                    if (!GetComponent<AudioSource>().isPlaying && m_movementEffects.m_audio)
                    {
                        GetComponent<AudioSource>().loop = true;
                        GetComponent<AudioSource>().clip = m_movementEffects.m_audio;
                        GetComponent<AudioSource>().Play();
                    }
                }
            }
            else
            {        
                if (m_movementEffects.m_particleSystem)
                {
                    if (m_movementEffects.m_particleSystem.isPlaying)
                    {
                        m_movementEffects.m_particleSystem.Stop();
                    }
                }

                if (GetComponent<AudioSource>())
                {
                    if (GetComponent<AudioSource>().isPlaying)
                    {
                        GetComponent<AudioSource>().Stop();
                    } 
                }
            }
        }
        else
        {
            if (m_movementEffects.m_particleSystem)
            {
                if (!m_movementEffects.m_particleSystem.isPlaying)
                {
                    m_movementEffects.m_particleSystem.Play();
                }
            }

            if (GetComponent<AudioSource>())
            {
                if (!GetComponent<AudioSource>().isPlaying && m_movementEffects.m_audio)
                {
                    GetComponent<AudioSource>().loop = true;
                    GetComponent<AudioSource>().clip = m_movementEffects.m_audio;
                    GetComponent<AudioSource>().Play();
                }
            }
        }
    }

    protected virtual IEnumerator CheckTargetReached()
    {
        while (m_gotoTarget)
        {
            if (m_currentTransform != null)
            {
                Vector3 currPosition = m_currentTransform.position;
                // Only the body's z is zeroed, so a target with nonzero z adds that offset to the
                // distance. Arrival needs a distance strictly below m_reachDistance, checked every
                // 0.1 s.
                currPosition.z = 0;

                if (m_reachDistance > Vector3.Distance(currPosition, m_target))
                {
                    m_gotoTarget = false;
                }
            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    public void MoveToTarget(Vector3 targetPosition)
    {
        m_gotoTarget = true;
        m_target = targetPosition;

        // Stopping by name before starting leaves only one polling loop running when a new target
        // replaces the old one.
        StopCoroutine("CheckTargetReached");
        StartCoroutine("CheckTargetReached");
    }
}
