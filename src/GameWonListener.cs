/*
 * Turns a set of objects on or off a short while after the game is won. The handler is subscribed
 * to GameControl.OnGameWon only once per run and forwards to the listener that ran Start most
 * recently.
 */
using UnityEngine;
using System.Collections;

public class GameWonListener : MonoBehaviour 
{
	public GameObject[] m_targets;
	private static GameWonListener m_instance = null;
	private static bool m_subscribed = false;
	public bool m_enableGameObjects = true;
	public bool m_useDelay = true;
	public float m_delay = 2f;

	void Start()
	{
		if (!m_subscribed)
		{
			GameControl.OnGameWon += GameWonHandler;
			m_subscribed = true;
		}
		m_instance = this;
	}
	
	private static void GameWonHandler()
	{
		if (m_instance != null)
			m_instance.OnGameWon();
	}

	public void OnGameWon()
	{
		// If the delay is disabled, this still waits 0.01 seconds before changing the targets.
		StartCoroutine("SetGameObjects", (m_useDelay ? m_delay : 0.01f));
	}

	IEnumerator SetGameObjects(float delay)
	{
		yield return new WaitForSeconds (delay);
		
		foreach (GameObject target in m_targets)
		{
			if (target)
			{
				target.SetActive(m_enableGameObjects);
			}
		}		
	}
}
