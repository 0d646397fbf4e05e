/*
 * Tells subscribers of OnVirusEnteredZone about "Virus"-tagged objects entering this trigger whose
 * Team differs from the m_team of the Bacteria found among this object's parents at Start.
 */
using UnityEngine;
public class DetectorZone : MonoBehaviour
{
    public System.Action<Virus> OnVirusEnteredZone;
    Bacteria m_parentBacteria;
	// Use this for initialization
	void Start ()
    {
        m_parentBacteria = GetComponentInParent<Bacteria>();
	}

    void OnTriggerEnter2D(Collider2D coll)
    {
        if(coll != null && coll.gameObject.tag == "Virus")
        {
            Virus virus = coll.gameObject.GetComponent<Virus>();
            if (virus.Team != m_parentBacteria.m_team &&
                OnVirusEnteredZone != null)
                OnVirusEnteredZone.Invoke(virus);
        }
    }
}
