using UnityEngine;

public class TouchController : MonoBehaviour 
{
    public delegate void ObjectSelected(int objectInstanceID, IBacteria selectedObject);
	public delegate void TargetingStarted(GameObject instigator);
	public delegate void Targeting(Vector3 currentWorldSpacePosition);
	public delegate void TargetingEnded(GameObject instigator, GameObject target);

    public static event ObjectSelected OnObjectSelected;
	public static event TargetingStarted OnTargetingStarted;
	public static event Targeting OnTargeting;
	public static event Targeting OnEmptyFieldClicked;
	public static event TargetingEnded OnTargetingEnded;
	
	public LayerMask m_layerMask;

	GameObject m_selectedObject;
	/// <summary>
	/// -10000 marks that no finger is tracked; no real fingerId takes that value.
	/// </summary>
	int m_fingerID = -10000;
	

	// Update is called once per frame
	void Update ()
    {
		/// Only need single tap input at the moment 
        ProcesTouchInput();
	}

	void ProcesTouchInput()
	{
		if( Input.touchCount == 1 )
		{
			Vector2 touchPosition = Input.GetTouch(0).position;


			if( Input.GetTouch(0).phase == TouchPhase.Began )
			{
				m_selectedObject = null;
				m_fingerID = Input.GetTouch(0).fingerId;
				m_selectedObject = GetRaycastedObject( Input.GetTouch(0).position );
				if( m_selectedObject != null && OnTargetingStarted != null )
				{
					OnTargetingStarted( m_selectedObject );
				}
			}

			GameObject otherObject = null;

			if( Input.GetTouch(0).phase == TouchPhase.Moved)
			{
				// Check if moved finger is the same one captrued on began
				if( Input.GetTouch(0).fingerId == m_fingerID )
				{
				if( OnTargeting != null )
					{
							var worldpos = Camera.main.ScreenToWorldPoint(touchPosition);
							worldpos.z = 0;

							OnTargeting(worldpos);
					}
				}
				else
				{
					m_fingerID = -10000;
					if( OnTargetingEnded != null )
					{
						OnTargetingEnded( m_selectedObject, null );
					}
					m_selectedObject = null;
				}
			}

			if( m_fingerID == Input.GetTouch(0).fingerId)
			{
				// Make sure that the finger that moved is the same one that began the input

				if( Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
				{
					otherObject = GetRaycastedObject( touchPosition );

					if( OnTargetingEnded != null )
					{
						OnTargetingEnded( m_selectedObject, otherObject );
					}


					// Need to also register a selection, if instigator and target are the same
					if( otherObject != null && m_selectedObject != null && 
					    otherObject.GetInstanceID() == m_selectedObject.GetInstanceID() )
					{
						if( OnObjectSelected != null )
						{
							OnObjectSelected( m_selectedObject.GetInstanceID(), m_selectedObject.GetComponent(typeof(IBacteria)) as IBacteria  );
						}
					}
					else if( otherObject == null )
					{
						if ( OnEmptyFieldClicked != null )
						{
							var worldpos = Camera.main.ScreenToWorldPoint(touchPosition);
							worldpos.z = 0;

							OnEmptyFieldClicked(worldpos);
						}
					}
				}
			} //End fingerID == input

		} //End TouchCount == 1
	}

	/// <summary>
	/// Returns a raycasted Unity object for a given world position
	/// </summary>
	/// <returns>The raycasted object.</returns>/// <param name="raycastOrigin">Raycast origin.</param>
	public GameObject GetRaycastedObject(Vector3 raycastOrigin)
	{ 			
		var ray = Camera.main.ScreenPointToRay(raycastOrigin);
		// A zero direction turns the raycast into a point test at the ray origin, hitting only
		// colliders in m_layerMask.
		var hit = Physics2D.Raycast(ray.origin, Vector2.zero, 100, m_layerMask.value);
		
		if ( hit )
		{
			return hit.collider.gameObject;
		}
		
		return null;
	}
}
