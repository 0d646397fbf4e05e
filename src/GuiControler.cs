/*
 * Handles the menu and pause actions. Start publishes this instance and its pause panel through
 * static getters. Restart, NextLevel and Home load a level by its build index. LoadLevelsMenu and
 * ExitGame wait m_loadLevelDelay before loading or quitting.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System;

public class GuiControler : MonoBehaviour
{
	private static GuiControler m_guiController;
	private static GameObject m_pauseScreen;
	public GameObject m_pauseUIPanel;
	public float m_loadLevelDelay = 1f;

	public static Action OnBeforeLevelLoaded; 

	void Start()
	{
		m_guiController = this;
		m_pauseScreen = m_pauseUIPanel;
	}

	public static GuiControler GetInstance() {return m_guiController;}
	public static GameObject GetPausePanel() {return m_pauseScreen;}

	public void Restart()
	{
		Application.LoadLevel(Application.loadedLevel);
	}

	public void NextLevel()
	{
		// This loads the level whose build index follows the current one.
		Application.LoadLevel(Application.loadedLevel + 1);
	}

	public void ExitGame()
	{
		// A message with no buttons stays up during the delay before the game quits.
		MessageBox.ShowMessage (MessageBox.MessageBoxButtons.NoButtons, "Killing remaining bacteria ...");

		StartCoroutine("QuitGameAsync");
	}

	public void Home()
	{
		Application.LoadLevel (0);
	}

	public void LoadLevelsMenu(string levelname)
	{
		// Subscribers run before the delayed load begins.
		if (OnBeforeLevelLoaded != null)
			OnBeforeLevelLoaded ();
		
		StartCoroutine("LoadLevelAsynchronous", levelname);
	}

	IEnumerator LoadLevelAsynchronous(string levelName)
	{
		yield return new WaitForSeconds (m_loadLevelDelay);
		Application.LoadLevel(levelName);
	}

	IEnumerator QuitGameAsync()
	{
		yield return new WaitForSeconds (m_loadLevelDelay);
		Application.Quit();
	}

	/// <summary>
	/// Set by both Pause() and Pause(bool), so the toggle follows either.
	/// </summary>
	bool b_paused = false;
	public void Pause()
	{
		if (b_paused)
		{
			// Pausing freezes scaled time by setting timeScale to 0. Resuming sets it back to 1.
			Time.timeScale = 1;
			b_paused = false;
		}
		else
		{
			Time.timeScale = 0;
			b_paused = true;
		}
	}

	public void Pause(bool pauseStatus)
	{
		Time.timeScale = pauseStatus ? 0 : 1;
		b_paused = pauseStatus;
	}
}
