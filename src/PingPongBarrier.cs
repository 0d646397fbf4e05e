/*
 * Moves the object around the points in m_positions in a loop, using the Movement component. Start
 * sends it to the first point, and each time Movement reports arrival, Update moves to the next
 * index.
 */
using UnityEngine;

[RequireComponent(typeof(Movement))]
public class PingPongBarrier : MonoBehaviour 
{
	private Movement m_movementComponent;
	public Vector3[] m_positions;

	private int m_waypointIndex = 0;

	void Awake()
	{
		m_movementComponent = GetComponent<Movement>();
	}
	// Use this for initialization
	void Start () 
	{
		if( m_positions != null && m_positions.Length > 0 )
		{
			GoToWaypoint( 0 );
		}
		else
		{
			Debug.LogWarning( "Ping pong barier does not have any waypoints set." );
		}
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		if( m_movementComponent.ReachedDestination && m_positions.Length > 0 )
		{
			// After the last point the index wraps to zero, so three points are visited in the
			// order 0, 1, 2, 0, 1 and so on.
			if( m_waypointIndex + 1 < m_positions.Length )
			{
				m_waypointIndex += 1;
				GoToWaypoint( m_waypointIndex );
			}
			else
			{
				m_waypointIndex = 0;
				GoToWaypoint( m_waypointIndex );
			}
		}
	}


	void GoToWaypoint( int waypoint )
	{
		m_movementComponent.MoveToTarget( m_positions[waypoint] );
	}
}
