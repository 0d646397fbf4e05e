/*
 * Antivirus is a Virus that chases m_target and destroys itself the moment it touches a
 * "Virus"-tagged object, killing that virus as well. Start caches the death-effect pool and the
 * Rigidbody2D. FixedUpdate steers the body's velocity toward where the target will be shortly.
 * Update self-destructs once the target is missing or inactive. DieInstantly is the shared exit
 * path: it spawns the pooled effect, plays the sound unless sounds are disabled, then calls Kill.
 */
using UnityEngine;
public class Antivirus : Virus
{
    public string m_deathEffectPollName;
    public AudioClip m_dieSFX;

    private GW_ObjectPool m_deathEffectPool;
    private Rigidbody2D m_rigidbody2D;
    public override void Start()
    {
        base.Start();
        // If no pool is found for this name, DieInstantly simply skips the visual effect.
        m_deathEffectPool = GW_ObjectPool.GetPool(m_deathEffectPollName);
        m_rigidbody2D = GetComponent<Rigidbody2D>();
    }

    public override void OnTriggerEnter2D(Collider2D coll)
    {
        base.OnTriggerEnter2D(coll);

        if (coll.CompareTag("Virus"))
        {
            Virus targetVirus = coll.gameObject.GetComponent<Virus>();
            if (targetVirus != null)
            {
                targetVirus.Kill();
                // The antivirus is spent on a single hit, so it dies right after killing its
                // victim.
                DieInstantly();
            }
        }
    }
    void DieInstantly()
    {
        if (m_deathEffectPool != null)
        {
            m_deathEffectPool.GetInstance(transform.position);
        }

        if (!GameSettings.AreSoundsDisabled() && m_dieSFX != null)
        {
            AudioSource.PlayClipAtPoint(m_dieSFX, transform.position);
        }
        Kill();
    }

    void Update()
    {
        if(m_target == null || !m_target.gameObject.activeInHierarchy)
        {
            DieInstantly();
        }
    }

    public override void FixedUpdate()
    {
        if (m_target != null)
        {
            // Damping
            Vector3 targetFuturePos = GetTargetNextPosition(m_target, 0.1f);
            Vector3 velocity = m_rigidbody2D.velocity;
            // Only the velocity written back through ref is used; m_speed acts as SmoothDamp's
            // smoothing time and m_maxSpeed caps the speed.
            Vector3.SmoothDamp(transform.position, targetFuturePos, ref velocity, m_speed, m_maxSpeed);
            m_rigidbody2D.velocity = new Vector2(velocity.x, velocity.y);            
        }
    }

    Vector3 GetTargetNextPosition(Transform target, float secondsToFuture)
    {
        Vector2 retval = target.position;
        // The target must carry a Rigidbody2D.
        Vector2 targetVelocity = target.GetComponent<Rigidbody2D>().velocity;
        targetVelocity *= secondsToFuture;
        retval += targetVelocity;
        return retval;
    }
}
