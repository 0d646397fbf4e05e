/*
 * Shows a time in the child Text and hides the Text's parent object when there is no time to show.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuTimerLabel : MonoBehaviour 
{
	Text m_timerText;
	
	void Start()
	{
		m_timerText = GetComponentInChildren<Text> ();
	}

	public void SetTime(float time)
	{
		// Before Start has found the Text, this does nothing.
		if (m_timerText != null)
		{
			// A time of zero or less hides the parent instead of showing "0".
			if (time > 0)
			{
				SetParentEnabled(true);
				m_timerText.text = Timer.ConvertFloatTimeToHumanTime(time);
			}
			else
			{
				SetParentEnabled(false);
			}
		}
	}

	void SetParentEnabled(bool enabled)
	{
		m_timerText.transform.parent.gameObject.SetActive(enabled);
	}
}
