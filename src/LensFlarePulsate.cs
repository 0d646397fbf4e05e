using UnityEngine;

[RequireComponent(typeof(LensFlare))]
public class LensFlarePulsate : MonoBehaviour 
{
	private LensFlare m_lensFlare;

	public float m_amplitude = 1.0f;
	public float m_frequency = 1.0f;
	public float m_minimumBrightnes = 0.2f;
	// Use this for initialization
	void Start () {
		m_lensFlare = GetComponent<LensFlare>();
	
	}
	
	// Update is called once per frame
	void Update () {
		if(m_lensFlare != null)
		{
			// PingPong runs 0 to m_frequency and back, so m_frequency sets the peak and
			// half-period; the clamp then floors at m_minimumBrightnes and caps at m_amplitude.
			m_lensFlare.brightness = Mathf.Clamp(Mathf.PingPong(Time.time, m_frequency), m_minimumBrightnes, m_amplitude);
		}
	}
}
