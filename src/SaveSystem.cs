/*
 * Chooses where save data lives and loads it once sign-in settles. A successful Play Games login
 * selects AndroidSaveSystem; a failed or declined one selects LocalSaveSystem. The chosen
 * ISaveConnector is kept in a static field, so the static Save, GetCurrentSave and
 * SaveLevelFinishedByLevelID calls work from any scene after GetSavedGame has picked it. Results
 * come back through OnSaveSystemFinishedLoading, which raises OnSaveLoaded with the bundle, or
 * through OnSaveSystemFailedLoading.
 */
using UnityEngine;

public class SaveSystem : MonoBehaviour {
	public static System.Action<SaveDataBundle> OnSaveLoaded = null;
	private static ISaveConnector m_saveSystem;
	/// <summary>
	/// Set to the next level's id by SaveLevelFinishedByLevelID. OnLevelSaved subtracts one to log
	/// the level that was saved.
	/// </summary>
	private static int levelid;

	public GameObject m_loadingScreen;

	void OnEnable(){
		SocialIntegration.OnUserAuthenticated += OnUserAuthenticated_Handler;
		SocialIntegration.OnUserAuthenticationFailed += OnUserAuthenticationFailed_Handler;
	}

	void OnDisable(){
		SocialIntegration.OnUserAuthenticated -= OnUserAuthenticated_Handler;
		SocialIntegration.OnUserAuthenticationFailed -= OnUserAuthenticationFailed_Handler;
	}

	private void OnUserAuthenticationFailed_Handler(){
		PopUpMessage.AddMessage ("Using local save data...");
		m_saveSystem = new LocalSaveSystem ();
		GetSavedGame (null);
	}

	private void OnUserAuthenticated_Handler(UnityEngine.SocialPlatforms.ILocalUser _user, bool wasAuthenticatedBefore){
		m_saveSystem = new AndroidSaveSystem ();
		GetSavedGame (_user);
	}

	/// <summary>
	/// When nobody is signed in, only a login is requested. Loading then continues through the
	/// authentication handlers, provided this component is enabled.
	/// </summary>
	public void ReloadSavedGame(){
		if (Social.localUser == null || !Social.localUser.authenticated) {
			SocialIntegration.LoginOnInstance ();
			return;
		}
		GetSavedGame (Social.localUser);
	}

	/// <summary>
	/// An existing connector is reused; one is chosen only when none exists yet. Exceptions thrown
	/// directly by LoadSavedGame hide the loading screen and show the error, while reported
	/// failures go to OnSaveSystemFailedLoading.
	/// </summary>
	public void GetSavedGame(UnityEngine.SocialPlatforms.ILocalUser user){
		this.ShowLoadingScreen (true);
		if (m_saveSystem == null) {
			if (user != null && user.authenticated) {
				m_saveSystem = new AndroidSaveSystem ();
			}else{
				m_saveSystem = new LocalSaveSystem();
			}
		}
		PopUpMessage.AddMessage ("Loading save data...");
		this.ShowLoadingScreen (true);

		try {
			m_saveSystem.LoadSavedGame (user, OnSaveSystemFinishedLoading, OnSaveSystemFailedLoading);
		} catch (System.Exception ex) {
			this.ShowLoadingScreen (false);
			MessageBox.ShowMessage (MessageBox.MessageBoxButtons.OK, "Error while loading: " + ex.Message);
		}
	}

	private void OnSaveSystemFinishedLoading(SaveDataBundle saveBundle){
		// A null bundle is not forwarded, but the loading screen is still hidden and the loaded
		// message still shown.
		if (OnSaveLoaded != null && saveBundle != null) {
			OnSaveLoaded (saveBundle);
		}
		this.ShowLoadingScreen (false);
		PopUpMessage.AddMessage ("Save loaded...");
	}

	/// <summary>
	/// Falls back to the local storage only when the current one holds no save.
	/// </summary>
	private void OnSaveSystemFailedLoading(){
		Debug.Log("Bacteris save system: Fallback to local storage.");
		if (m_saveSystem == null || m_saveSystem.CurrentSave == null) {
			m_saveSystem = new LocalSaveSystem ();
			m_saveSystem.LoadSavedGame (null, OnSaveSystemFinishedLoading, OnSaveSystemFailedLoading);
		}
		this.ShowLoadingScreen (false);
		PopUpMessage.AddMessage ("Local save loaded...");
	}

	private void ShowLoadingScreen(bool show){
		if(m_loadingScreen != null){
			m_loadingScreen.SetActive(show);
		}else{
			Debug.LogError("Loading screen is null!");
		}
	}

	public static SaveDataBundle GetCurrentSave(){
		return m_saveSystem == null ? null : m_saveSystem.CurrentSave;
	}

	public static void Save(){
		if (m_saveSystem != null && m_saveSystem.CurrentSave != null) {
			m_saveSystem.SaveGame(m_saveSystem.CurrentSave, OnLevelSaved);
		}
	}

	/// <summary>
	/// Requires a connector chosen by an earlier load. Example: finishing level 4 in 37.2 seconds
	/// records the time on level 4, unlocks level 5, sets levelid to 5 and saves.
	/// </summary>
	public static void SaveLevelFinishedByLevelID(int loadedLevel, float time){

		SaveDataBundle currentSave = m_saveSystem.CurrentSave;
		if (currentSave == null) {
			Debug.LogWarning ("Current save is null");
			return;
		}
		levelid = loadedLevel + 1;
		
		currentSave.LevelCompleted (loadedLevel, time);
		currentSave.UnlockLevel (loadedLevel + 1);

		m_saveSystem.SaveGame (currentSave, OnLevelSaved);
	}

	static void OnLevelSaved(bool success){
		Debug.Log ("Bacteris save system: Level " + (levelid - 1) + " saved = " + success);
	}

}
