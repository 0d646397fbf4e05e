/*
 * Moves this particle system's renderer onto the named sorting layer at Start.
 */
using UnityEngine;

public class ParticleSystemSortingLayer : MonoBehaviour {

	public string m_sortingLayerName;

	private void Start () {
	
		GetComponent<ParticleSystem> ().GetComponent<Renderer>().sortingLayerName = m_sortingLayerName;
	}
}
