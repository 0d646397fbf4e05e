/*
 * Returns a pooled particle effect to its pool once the effect has finished. OnPoolCreate stores
 * the pool, Update polls IsAlive every frame and releases the transform when it is false, and
 * OnPoolRelease stops the particle system.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class OneShotParticleSystem : MonoBehaviour , IPoolObjectWrapper
{
	private ParticleSystem m_particleSystem;
	private GW_ObjectPool m_pool;
	// Use this for initialization
	void Start () 
	{
		if( m_particleSystem == null )
		{
			m_particleSystem = GetComponent<ParticleSystem>();
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if( m_particleSystem != null )
		{
			if( !m_particleSystem.IsAlive() )
			{
				m_pool.ReleaseInstance( this.transform );
			}
		}
	}
	
	public void OnPoolCreate(GW_ObjectPool p_pool)
	{
		m_pool = p_pool;
	}
	
	public void OnPoolRelease()
	{
		if( m_particleSystem != null )
		{
			m_particleSystem.Stop();
		}
	}
}
