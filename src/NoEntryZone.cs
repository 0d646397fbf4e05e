/*
 * Marks an area with a required 2D collider and draws it in the editor. A box collider is drawn as
 * m_mesh using the transform's position, rotation and scale, and a circle collider is drawn as a
 * sphere of its radius.
 */
using UnityEngine;

/* Used to represent areas inaccesible to player
 */
[RequireComponent(typeof(Collider2D))]
public class NoEntryZone : MonoBehaviour 
{
	public Color m_gizmoColor;
	private Collider2D m_collider;
    public Mesh m_mesh;


    public NoEntryZone()
    {
    }

	// Use this for initialization
	void Start () 
	{
		m_collider = GetComponent<Collider2D>();
	}


	void OnDrawGizmos()
	{
		// Fetched again here because gizmos are drawn in the editor, where Start has not run.
		m_collider = GetComponent<Collider2D>();
		var box = m_collider as BoxCollider2D;
		var circle = m_collider as CircleCollider2D;
		Gizmos.color = m_gizmoColor;

		if( box != null )
		{
            Gizmos.DrawMesh(m_mesh, transform.position, transform.rotation, transform.localScale);
		}

		if( circle != null )
		{
			Gizmos.DrawSphere(transform.position, circle.radius);
		}
	}
}
