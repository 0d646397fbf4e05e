using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

public class LevelUnlocker : MonoBehaviour{
	public bool m_alwaysUnlocked; //only for tutorial
	public Sprite m_lockedSprite;
	public Sprite m_unlockedSprite;
	public Timer m_timer; //if level is already unlocked we don't want to save the timer entry

	private Image m_levelImageComponent;
	private Button m_levelImageButton;

	private MenuTimerLabel m_menuTimerLablel;
	void OnEnable () {
		m_levelImageButton = GetComponent<Button>();
		m_levelImageComponent = GetComponent<Image>();
		m_menuTimerLablel = GetComponentInChildren<MenuTimerLabel>();
		GameControl.OnGameWon += GameWon;
		SocialIntegration.OnUserAuthenticated += CheckProgress;
		SaveSystem.OnSaveLoaded += OnSaveLoaded;
		
		// Applies any save already loaded, because a load that happened before this component was
		// enabled raises no event for it.
		CheckProgress (null, false);
	}

	/// <summary>
	/// Called after the saved game was loaded successfully or after the save game was saved successfully.
	/// </summary>
	public void OnSaveLoaded(SaveDataBundle bundle)
	{
		if (bundle == null)
		{
			Debug.LogWarning("SaveDataBundle is null! Source: " + gameObject.name);
			return;
		}
		// Any exception from the lookup is swallowed, so the button keeps its previous state.
		try {
			SaveDataBundle.LevelDataBundle data = bundle.GetSavedLevelInfo (GetLevelId ());
			if(data!=null){
				SetLevelUnlocked (data.levelUnlocked, data.levelAvailable, data.levelTime);
			}
		} catch (Exception) {
		}		
	}

	public void SetLevelUnlocked(bool unlocked, bool available, float time=0f){
		// Overrides the saved state, so this button stays interactive whatever the save says.
		if (m_alwaysUnlocked) {
			unlocked = true;
		}

		if (m_levelImageButton != null && m_levelImageComponent != null) {
			m_levelImageButton.interactable = unlocked;
			m_levelImageComponent.sprite = unlocked?m_unlockedSprite:m_lockedSprite;
		}

		if (m_menuTimerLablel != null) {
			m_menuTimerLablel.SetTime(time);
		}
	}

	//Looks at savedatabundle to get the saved data for the appropriate level and change this level accordingly
	public void MakeGivenLevelsAvailable(int levelCount){
		SaveDataBundle save = SaveSystem.GetCurrentSave();
		// Marks the levelCount scene indices after the loaded one, e.g. scene 3 with levelCount 2
		// marks 4 and 5; it needs a current save.
		for(int i=Application.loadedLevel+1;i<=Application.loadedLevel+levelCount;i++){
			save.GetSavedLevelInfo(i).levelAvailable = true;
		}
	}
	
	private void CheckProgress(ILocalUser user, bool wasAuthenticatedBefore){
		if (SaveSystem.GetCurrentSave () == null) {
			SetLevelUnlocked(false, false);
		} else {
			OnSaveLoaded (SaveSystem.GetCurrentSave());
		}
	}
	
	//Looks a bit strange, but the levels are named Level 01 - xx and in the end it must be transformed to an int  
	public int GetLevelId(){
		int levelId = -1;
		try{
			// Takes the last two characters of the trimmed name, e.g. "Level 07" gives 7; a
			// shorter or non-numeric name throws and leaves -1.
			levelId = int.Parse(gameObject.name.Trim().Substring(gameObject.name.Trim().Length-2, 2));
		}catch(Exception e){
			Debug.Log("Skipping parse for ["+gameObject.name+"] because ("+e.Message+") - this message is harmless");
		}
		return levelId;
	}
	
	/// <summary>
	/// Removes exactly the handlers added in OnEnable, so disabled objects stop reacting to the
	/// events.
	/// </summary>
	void OnDisable(){
		GameControl.OnGameWon -= GameWon;
		SocialIntegration.OnUserAuthenticated -= CheckProgress;
		SaveSystem.OnSaveLoaded -= OnSaveLoaded;
	}
	
	void GameWon(){
		Debug.Log ("Timer is " + (m_timer==null?0f:m_timer.GetTime ()));
		// Stores under the scene index with the timer value, or 0 when no timer is assigned.
		SaveSystem.SaveLevelFinishedByLevelID (Application.loadedLevel, m_timer==null?0:m_timer.GetTime()); //if Timer not used, we just save 0sek and 0% but don't care at this moment.
	}
}
