/*
 * Shows a drag line from a start point to the current point, with target sprites at its far end.
 * SetInitialPosition shows the line with both ends at the start and moves the sprites there.
 * SetEndPosition then moves the far end and the sprites, and Reset hides the line and sprites and
 * zeroes both ends. The line takes the sorting layer of a sprite on the same object, if one
 * exists.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class TargetingVisualiser : MonoBehaviour 
{

	public float m_fadeoutTime = 1.0f;
	public bool m_fadeOutSprites = false;
	public SpriteRenderer[] m_targetingRenderers;

	private LineRenderer m_pathRenderer;

	void Awake()
	{
		m_pathRenderer = GetComponent<LineRenderer>();

		if(m_pathRenderer)
		{
			// The line starts hidden, so nothing shows until SetInitialPosition is called.
			m_pathRenderer.enabled = false;
		}
	}

	// Use this for initialization
	void Start () 
	{
		var sprite = GetComponent<SpriteRenderer>();

		if( sprite != null )
		{
			m_pathRenderer.sortingLayerID = sprite.sortingLayerID;
			m_pathRenderer.sortingLayerName = sprite.sortingLayerName;
		}
	}

	public void SetInitialPosition( Vector3 initial )
	{
		m_pathRenderer.enabled = true;

		m_pathRenderer.SetPosition(0, initial);
		m_pathRenderer.SetPosition(1, initial);

		for( int i = 0; i < m_targetingRenderers.Length; ++i )
		{
			m_targetingRenderers[i].enabled = true;
			m_targetingRenderers[i].transform.position = initial;
		}
	}

    internal void Reset()
    {
        ResetLineRenderer();
    }

	private void ResetLineRenderer()
	{
		if(m_pathRenderer)
		{
			m_pathRenderer.enabled = false;
			m_pathRenderer.SetPosition(0, Vector3.zero);
			m_pathRenderer.SetPosition(1, Vector3.zero);
		}

		if( m_targetingRenderers != null )
		{
			if(m_targetingRenderers.Length > 0)
			{
				for( int i = 0; i < m_targetingRenderers.Length; ++i )
				{
					m_targetingRenderers[i].enabled = false;

					var tmp = m_targetingRenderers[i].color;
					tmp.a = 1.0f;
					// Alpha goes back to 1, so the sprites are fully opaque the next time they are
					// shown.
					m_targetingRenderers[i].color = tmp;
				}
			}
		}
	}

	internal void SetEndPosition(Vector3 worldPosition)
	{
		// The far end and the sprites are always placed at z = 1, while the start point keeps the
		// z it was given.
		worldPosition.z = 1;
		m_pathRenderer.SetPosition(1, worldPosition);

		for( int i = 0; i < m_targetingRenderers.Length; ++i )
		{
			m_targetingRenderers[i].transform.position = worldPosition;
		}
	}
}
