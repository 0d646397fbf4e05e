using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Waypoint : MonoBehaviour
{
	// Waypoint Networks are undirected (m_connectedWaypoints) and you can traverse them from a random point
	// Waypoint ownership is determined by the owning team
    #region Fields
    private static List<Waypoint> m_allWaypoints;
	public Team m_waypointOwner;
    public List<Waypoint> m_connectedWaypoints;
  
	// to connect to another waypoint, the line between them must not cross this LayerMask. therefore, walls can be represented.
	public LayerMask m_buildLayerMask;
	/// <summary>
	/// Static, so the last waypoint to run Start sets the mask for every vision check.
	/// </summary>
	private static LayerMask m_LayerMask;
	private Vector3 m_position;
	public Vector3 Position { get {return m_position;} }
	/// <summary>
	/// How often to recalculate the waypoint network.
	/// </summary>
	public float m_networkRefreshDelay = 0.3f;
	#endregion

	/// <summary>
	/// Get the next waypoint. If a last waypoint is given, a random waypoint connected to it is returned.
	/// </summary>
	/// <returns>The next.</returns>
	/// <param name="owner">Owner.</param>
	/// <param name="last">Last waypoint.</param>
	/// <param name="position">Position.</param>
    public static Waypoint GetNext(Team owner, Waypoint last, Vector3 position)
    {
        if (last == null)
        {
            // With no last waypoint the search starts from the nearest one open to the team.
            return Waypoint.GetMyNearestWaypoint(owner, position);
        }

		return last.GetRandomConnectedWaypoint();
    }

	public Waypoint GetBestWaypoint()
	{
		return this;
	}

	/// <summary>
	/// Waypoints that the user can possesses a team's color
	/// </summary>
	/// <returns>The my nearest waypoint.</returns>
	/// <param name="team">Team.</param>
	/// <param name="position">Position.</param>
	public static Waypoint GetMyNearestWaypoint( Team team, Vector3 position  )
	{

		if (m_allWaypoints != null)
		{
            // find the nearest waypoint
            // either owned by the team or not owned by any team
            Waypoint nearWaypoint = null;
            float currentDistance = float.PositiveInfinity;
            
			foreach( Waypoint waypoint in m_allWaypoints )
			{
				if( waypoint.m_waypointOwner == team || waypoint.m_waypointOwner == null) 
				{
					float distance = Vector3.Distance(position, waypoint.Position);
					// Using <= means among equally distant waypoints the last one in the list
					// wins; with none eligible this returns null.
					if ( distance <= currentDistance )
					{
						currentDistance = distance;
						nearWaypoint = waypoint;
					}
				}
			}

            return nearWaypoint;
        }

        return null;
	}

	/// <summary>
	/// return randome available link.
	/// </summary>
	/// <returns>The random connection.</returns>
	Waypoint GetRandomConnectedWaypoint( )
	{
		// Throws if m_connectedWaypoints was never created, since it is only built when the first
		// connection is added.
		if ( m_connectedWaypoints.Count == 0)
		{
			// An isolated waypoint returns itself, so a traveller waits in place instead of
			// getting null.
			return this;
		}
		// Random.Range with int bounds excludes the upper bound, so every index is valid.
		return m_connectedWaypoints[ UnityEngine.Random.Range(0, m_connectedWaypoints.Count) ];
	}

    /// <summary>
    /// Setsup the static refernce to all waypoints in the level as well as starts the coroutine for computing the waypoint network
    /// </summary>
    void Start()
    {
		m_LayerMask = m_buildLayerMask;
		m_position = this.transform.position;
		
		if (m_allWaypoints == null)
		{
		    m_allWaypoints = new List<Waypoint>();
		}
		m_allWaypoints.Add(this);
		// Each waypoint rebuilds its own links every m_networkRefreshDelay seconds, so links
		// follow moving barriers and owner changes.
		StartCoroutine("CheckNetwork");
    }

	/// <summary>
	/// Adds a waypoint to the connected waypoints.
	/// </summary>
	public void AddConnectedWaypoint( Waypoint waypoint )
	{
        if (m_connectedWaypoints == null)
        {
            m_connectedWaypoints = new List<Waypoint>();
        }
        m_connectedWaypoints.Add(waypoint);
    }



	/// <summary>
    /// Rebuilds the waypoint network for ALL waypoints in the current level. Try to keep using instance-wide Build instead, since
    /// this code needs to loop through every way point and recalc its connections.
    /// </summary>
    public static void RebuildAll()
    {
        if (m_allWaypoints == null)
        {
            return;
        }
        foreach (Waypoint waypoint in m_allWaypoints)
        {
            Waypoint.BuildNetwork(waypoint);
        }
    }

	/// <summary>
	/// CoRoutine for refreshing a network based on the time delay.
	/// </summary>
	/// <returns>The network.</returns>
	IEnumerator CheckNetwork()
	{
		while (true)
		{
			BuildNetwork(this);
			yield return new WaitForSeconds(m_networkRefreshDelay);
		};
	
	}

	/// <summary>
	/// Builds the network for the Waypoint that requested the build ( hence instigator ).
	/// </summary>
	/// <param name="instigator">Waypoint requesting the build.</param>
	public static void BuildNetwork(Waypoint instigator)
	{
        // Links are cleared before relinking, so stale links from a changed owner or a new wall
        // disappear.
        instigator.ClearNetwork();
        if (m_allWaypoints == null)
        {
            m_allWaypoints = new List<Waypoint>();
        }
        foreach (Waypoint waypoint in m_allWaypoints)
        {
            if (waypoint != null)
            {
                // Links go only to neutral waypoints or those of the same owner; the other
                // waypoint's own list is not touched, so links may be one-way until it rebuilds.
                if (waypoint.m_waypointOwner == null  ||
                    waypoint.m_waypointOwner == instigator.m_waypointOwner)
                {
                    // Check that it is in our sight and that it is not identical
                    if (Waypoint.IsInVision(waypoint.transform.position, instigator.transform.position) &&
                        waypoint.GetInstanceID() != instigator.GetInstanceID())
                    {
                        instigator.AddConnectedWaypoint(waypoint);
                    }
                }
            }
        }
    }

	/// <summary>
	/// Determines whether nothing in the build layer mask lies between fromHere and toThere.
	/// </summary>
	/// <returns><c>true</c> if the line between the points is clear; otherwise, <c>false</c>.</returns>
	/// <param name="fromHere">From here.</param>
	/// <param name="toThere">To there.</param>
	private static bool IsInVision(Vector3 fromHere, Vector3 toThere)
	{
		// Any collider in the mask along the segment blocks the link, including one under either
		// endpoint.
		RaycastHit2D[] hitObjects = Physics2D.LinecastAll(toThere, fromHere, m_LayerMask);

		if (hitObjects.Length == 0)
		{
            return true;
		}
        return false;
	}

	public void ClearNetwork()
    {
        if (m_connectedWaypoints != null)
        {
            
            m_connectedWaypoints.Clear();
        }
    }

	void OnLevelWasLoaded(int level)
	{
        // Waypoints of the next level recreate the list in their Start.
        m_allWaypoints = null;
	}

    /// <summary>
    /// Draws the waypoint icon and a line to each connected waypoint in the editor.
    /// </summary>
    void OnDrawGizmos()
	{
        Gizmos.DrawIcon(this.transform.position, "apple.png", true);
        //For all connected waypoints
		//Draw a line in the color of the other waypoint 
		if (m_connectedWaypoints != null && m_connectedWaypoints.Count > 0)
        {
			foreach (Waypoint wp in m_connectedWaypoints)
			{
				if( wp == null )
				{
					continue;
				}

				// Neutral targets are drawn white, owned ones in their team's top colour.
				Gizmos.color = ( wp.m_waypointOwner == null ? Color.white : wp.m_waypointOwner.m_topTeamColor );
				Gizmos.DrawLine(transform.position, wp.transform.position);
			}
        }
	} //End OnDrawGizmos
   
}//End Class
