/*
 * Moves a pooled projectile toward m_target and damages the first other IBacteria it touches.
 * FixedUpdate steers the Rigidbody2D with SmoothDamp plus small random impulses. OnTriggerEnter2D
 * applies the parent's damage and returns the virus to the pool. SetParent tints the sprite, trail
 * and lens flare in the parent team's colour. OnPoolRelease clears the parent and target and hides
 * the trail, and OnEnable turns the trail back on after 0.2 seconds.
 */
using UnityEngine;


/* The virus class representing the spawned viruses in the bacteria.
 * purpose is to move towards its target ( basic attack or player issued attack, move to waypoint )
 * and then issue a DMG event on hit and destroy itself
 * @warning: REQUIRES COLLIDER AND RIGIDBODY2D COMPONENTS!
 * */
[RequireComponent(typeof(SpriteRenderer))]
[RequireComponent(typeof(Rigidbody2D))]
public class Virus : MonoBehaviour, IPoolObjectWrapper 
{
	public float m_damping = 0.5f;
	public float m_speed = 1.0f;
	public float m_maxSpeed = 5.0f;

	public Transform m_target;
	public Vector2 m_movementNoise = new Vector2(0.2f, 0.2f);



    /// <summary>
    /// The parent is the source of the damage. While it is null, every trigger contact is ignored.
    /// </summary>
    IBacteria m_parent;

	Vector3 m_targetHeading;
	Vector3 m_currentHeading;
	GW_ObjectPool m_pool;

	Transform m_currentTransform;

	SpriteRenderer m_renderer;

    Team m_team;

    #region TrailModifiers
    public TrailRenderer m_trailRenderer;
	public float m_trailTime = 1.0f;
    #endregion

    /**** Lensflare modifier ****/
    private LensFlare            m_lensFlare;

    public Team Team
    {
        get
        {
            return m_team;
        }
        set
        {
            m_team = value;
        }
    }

    public void SetTarget(Transform target)
    {
        m_target = target;
    }

	// Use this for initialization
	void OnEnable () 
	{

		// Until ResetTrail runs, the trail stays disabled from OnPoolRelease.
		Invoke("ResetTrail", 0.2f);

	}

	public virtual void Start()
	{
		m_currentTransform = this.transform;
	}

	void Awake() 
	{
		m_renderer = GetComponent<SpriteRenderer>();
        m_lensFlare = GetComponent<LensFlare>();
	}
	
	// Update is called once per frame
	public virtual void FixedUpdate () 
	{
		if( m_target != null ) 
		{
			var currentVelocity = (Vector3)GetComponent<Rigidbody2D>().velocity;
			// Only the velocity updated by ref is used; the smoothed position that SmoothDamp
			// returns is discarded. m_speed acts as the smoothing time, so a larger value means a
			// slower approach, capped at m_maxSpeed.
			Vector3.SmoothDamp( m_currentTransform.position, m_target.position, ref currentVelocity, m_speed, m_maxSpeed );

			GetComponent<Rigidbody2D>().velocity = new Vector2( currentVelocity.x, currentVelocity.y );
			// Each physics step adds an impulse whose components lie within plus or minus
			// m_movementNoise, 0.2 each by default.
			GetComponent<Rigidbody2D>().AddForce( new Vector2( UnityEngine.Random.Range( -m_movementNoise.x, m_movementNoise.x),
			                                      			   UnityEngine.Random.Range( -m_movementNoise.y, m_movementNoise.y)),
			                                      				ForceMode2D.Impulse );
		}
	}

	public virtual void OnTriggerEnter2D(Collider2D coll)
	{
        // The instance ID check keeps the virus from hitting its own parent.
        if (m_parent != null && m_parent.GetGameobject().GetInstanceID() != coll.gameObject.GetInstanceID())
        {
            // Interfaces can't be fetched with GetComponent<T>(), hence the casting
            var iBac = coll.gameObject.GetComponent (typeof(IBacteria)) as IBacteria;
          
            if( iBac != null )
            {
                iBac.TakeDamage(GetParent().GetDamage(), this);
                Kill();
            }

			// Touching a collider tagged Barrier returns the virus to the pool without dealing
			// damage.
			if (coll.CompareTag("Barrier"))
			{
                Kill();
			}
        }
	} 

	public void Kill()
	{
        m_pool.ReleaseInstance(m_currentTransform);
	}

	public void SetParent( IBacteria gameObject )
	{
		m_parent = gameObject;
		// The colour changes only when the parent has a team; otherwise the previous tint stays.
		if( m_parent != null && m_parent.GetTeam() != null )
		{
			SetColor(m_parent.GetTeam().m_baseTeamColor);
		}
	}

	void SetColor(Color newColor)
	{
		if( m_renderer )
		{
			m_renderer.color = newColor;
		}

		if( m_trailRenderer )
		{
			m_trailRenderer.material.color = newColor;
		}

        if( m_lensFlare )
        {
            m_lensFlare.color = newColor;
        }
	}

	public IBacteria GetParent()
	{
		return m_parent;
	}


	public void OnPoolCreate(GW_ObjectPool p_pool)
	{
		m_pool = p_pool;
	}
	
	public void OnPoolRelease()
	{
		if( m_trailRenderer )
		{
            // Hides the trail. ResetTrail later restores m_trailTime and enables it again.
            m_trailRenderer.time = -1;
            m_trailRenderer.enabled = false;
		}

		// Both are cleared, so a recycled virus neither moves nor deals damage until SetTarget and
		// SetParent are called again.
		m_parent = null;
		m_target = null;
	}
	
	void ResetTrail()
	{
		if( m_trailRenderer != null )
		{
			m_trailRenderer.time = m_trailTime;

			m_trailRenderer.enabled = true;
		}
	}
}
