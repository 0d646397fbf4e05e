/*
 * Counts time since the game last entered the Running state and shows it each frame in a text
 * field, also publishing the formatted string in a static field; Start registers the instance
 * behind TimerInstance.
 */
using UnityEngine;
using UnityEngine.UI;

public class Timer : MonoBehaviour {


	private static Timer timer;
	public static string m_timeFromLevelStart = "00:00";
	public static Timer TimerInstance {
		get {
			return timer;
		}
	}

	public Text m_timerText;

	private float m_gameTime;

	private void Start () {

		timer = this;

	}

	private void OnEnable () {

		GameControl.OnGameStateChanged += OnGameStateChanged;
	}


	private void Update () {
	

		m_gameTime += Time.deltaTime;
		m_timeFromLevelStart = ConvertFloatTimeToHumanTime (m_gameTime);
		m_timerText.text = m_timeFromLevelStart;
	}
	
	private void OnGameStateChanged(GameState newState) {

		// The clock goes back to zero each time the game enters Running.
		if (newState == GameState.Running)
			Restart ();
	}

	public static string ConvertFloatTimeToHumanTime(float time) {

		// 75.5 seconds gives 1 minute and 15.5 seconds, shown as 01:15.50.
		int minutes = (int)time / 60;
		float seconds = minutes == 0 ? time : time - minutes * 60;
		return minutes.ToString ("00") + ":" + seconds.ToString ("00.00");
	}

	public float GetTime() {

		return m_gameTime;
	}

	public void Restart() {

		m_gameTime = 0.0f;
		// Update overwrites this on the next frame.
		m_timeFromLevelStart = "00:00.00";

	}
}
