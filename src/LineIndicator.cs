/*
 * Draws a two-point line from an origin transform to a target transform and then fades it out.
 * Indicate enables the renderer, stores both transforms and, if no fade is running, restores the
 * full colours and starts FadeoutLineRenderer. That coroutine lowers both alphas step by step,
 * re-reads the two positions on each step, and hides the line once it has faded.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(LineRenderer))]
public class LineIndicator : MonoBehaviour 
{
	public Color m_startColor;
	public Color m_endColor;
	
	public float m_fadeoutSpeed = 0.5f;
	public int m_fadeoutIterations = 10;

	/// <summary>
	/// Both line points are placed at this depth, whatever the z of the transforms.
	/// </summary>
	public float m_zOffset = -100;

	bool m_indicating;
	LineRenderer m_lineRenderer;

	void Start()
	{
		m_lineRenderer = gameObject.GetComponent<LineRenderer>();

		var sprite = GetComponent<SpriteRenderer>();

		if( sprite != null )
		{
			m_lineRenderer.sortingLayerID = sprite.sortingLayerID;
			m_lineRenderer.sortingLayerName = sprite.sortingLayerName;
		}
	}

	Transform m_origin;
	Transform m_target;


	void SetPositions(Transform origin, Transform target)
	{
		Vector3 org = origin.position;
		Vector3 trg = target.position;

		org.z = m_zOffset;
		trg.z = m_zOffset;

		m_lineRenderer.SetPosition(0, org);
		m_lineRenderer.SetPosition(1, trg);
	}

	public void Indicate(Transform origin, Transform target)
	{
		m_lineRenderer.enabled = true;
		m_origin = origin;
		m_target = target;

		// The coroutine sets m_indicating, so a call made during a fade only changes the tracked
		// transforms and does not restart the fade.
		if (!m_indicating)
		{
			Reset();
			SetPositions(origin, target);
			StartCoroutine("FadeoutLineRenderer");
		}
	}

	public void Indicate( Transform origin, Transform target, Color startColor, Color endColor )
	{
		m_startColor = startColor;
		m_endColor = endColor;

		m_lineRenderer.SetColors(m_startColor, m_endColor);

		Indicate(origin, target);
	}

	void Reset()
	{
		m_lineRenderer.SetColors( m_startColor, m_endColor );
		StopCoroutine("FadeoutLineRenderer");
	}

	public IEnumerator FadeoutLineRenderer()
	{
		Color startColor = m_startColor;
		Color endColor = m_endColor;

		// Each step lowers alpha by delta and waits delta seconds. With the defaults of 0.5 and
		// 10, delta is 0.05, so a start alpha of 1 takes 20 steps, about one second.
		float delta = m_fadeoutSpeed / m_fadeoutIterations;

		bool faded = false;
		m_indicating = true;

		while( !faded )
		{
			// Only the start colour's alpha decides when the fade ends. The line is disabled on
			// the step after that alpha reaches zero.
			if( startColor.a <= 0.0f )
			{
				faded = true;
				m_indicating = false;
				m_lineRenderer.enabled = false;
				break;
			}

			startColor.a -= delta;
			endColor.a -= delta;

			m_lineRenderer.SetColors( startColor, endColor );
			SetPositions(m_origin, m_target);
			yield return new WaitForSeconds(delta);
		}
	}
}
