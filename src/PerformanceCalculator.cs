/*
 * On a win, fills two labels: one with the current timer value and one with the best time saved
 * for the current level.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class PerformanceCalculator : MonoBehaviour 
{
	public Text m_actualTimeText;
    public Text m_bestTimeText;

	void Start()
	{
		// This handler is removed in OnDisable.
		GameControl.OnGameWon += GameWon;
	}

	void OnDisable()
	{
		GameControl.OnGameWon -= GameWon;
	}

	void GameWon()
	{
		// Any failure while reading the timer or the save is logged instead of thrown.
		try 
		{
			m_actualTimeText.text = Timer.ConvertFloatTimeToHumanTime( Timer.TimerInstance.GetTime());
            m_bestTimeText.text = Timer.ConvertFloatTimeToHumanTime( SaveSystem.GetCurrentSave().GetSavedLevelInfo(Application.loadedLevel).levelTime);
		}
		catch(Exception e)
		{
			Debug.LogError("Internal error occured... cannot set actual time: " + e.Message);
		}
	}
}
