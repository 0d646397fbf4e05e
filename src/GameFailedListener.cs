/*
 * Turns a set of objects on or off a short while after the game is lost. A static flag subscribes
 * the handler to GameControl.OnGameLost only once per run. The handler forwards the event to
 * whichever listener ran Start most recently.
 */
using UnityEngine;
using System.Collections;

public class GameFailedListener : MonoBehaviour 
{
	public GameObject[] m_targets;
	private static GameFailedListener m_instance = null;
	private static bool m_subscribed = false;
	public bool m_enableGameObjects = true;
	public bool m_useDelay = true;
	public float m_delay = 2f;

	void Start()
	{
		if (!m_subscribed)
		{
			GameControl.OnGameLost += GameLostHandler;
			m_subscribed = true;
		}
		m_instance = this;
	}
	
	private static void GameLostHandler()
	{
		if (m_instance != null)
			m_instance.OnGameLost();
	}

	public void OnGameLost()
	{
		// With m_useDelay off, a 0.01 second wait is used instead of none.
		StartCoroutine("SetGameObjects", (m_useDelay ? m_delay : 0.01f));
	}

	IEnumerator SetGameObjects(float delay)
	{
		yield return new WaitForSeconds (delay);
		
		foreach (GameObject target in m_targets)
		{
			// Null or destroyed entries are skipped.
			if (target)
			{
				target.SetActive(m_enableGameObjects);
			}
		}		
	}
}
