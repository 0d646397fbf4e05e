/*
 * Configures Google Play Games with saved-game support and decides from stored settings whether to
 * sign in. The outcome is broadcast through the static OnUserAuthenticated and
 * OnUserAuthenticationFailed events, which the save and payment components listen to. On first
 * launch a dialog asks the player, and the answer is stored through GameSettings before a login or
 * the failure event. Failed sign-ins are retried before the failure event fires. The component
 * registers itself in Start, so LoginOnInstance can trigger a login from static code.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using System;

#pragma warning disable 612

public class SocialIntegration : MonoBehaviour {
	public static System.Action<ILocalUser, bool> OnUserAuthenticated;
	public static System.Action OnUserAuthenticationFailed;

	public Sprite m_GPGImage;
	public GameObject m_loadingPanel;

	private static SocialIntegration m_instance;
	/// <summary>
	/// Counts the login retries left. It is reset to 3 once they run out.
	/// </summary>
	private int m_loginRetry;

	void Start () {

		// The retry count and instance are set before any login can start, whether from the dialog
		// or directly below.
		m_loginRetry = 3;
		m_instance = this;
		var config = new PlayGamesClientConfiguration.Builder()
			.EnableSavedGames()
			.Build();
		PlayGamesPlatform.InitializeInstance (config);
		PlayGamesPlatform.Activate ();

		if (GameSettings.IsFirstTimeLogin ()) {
			MessageBox.ShowMessage(MessageBox.MessageBoxButtons.OkCancel,
				                   "Do you want to use\nGoogle play games?", m_GPGImage,
				                   Response_OnUserWantsUseGPG, Response_OnUserCancelledGPG);
		} else {
			
			if (GameSettings.UseGPG ()) {
				Login ();
			} else {
				if (OnUserAuthenticationFailed != null) {
					OnUserAuthenticationFailed ();
				}
			}
		}
	}

	public void Response_OnUserWantsUseGPG(){
		GameSettings.SetFirstTime ();
		GameSettings.SetUseGPG (true);
		Login ();
	}

	public void Response_OnUserCancelledGPG(){
		GameSettings.SetFirstTime ();
		GameSettings.SetUseGPG (false);
		if (OnUserAuthenticationFailed != null) {
			OnUserAuthenticationFailed ();
		}
	}

	void OnAuthenticationCompleted(bool success){
		Debug.LogWarning ("User authenticated = " + success+"\nName: "+Social.Active.localUser.userName);
		if (success && OnUserAuthenticated != null) {
			// Listeners always receive false for wasAuthenticatedBefore from this path.
			OnUserAuthenticated(Social.localUser, false);			
		}
		if (!success) {
			// Trace: starting at 3, each failure decrements and retries. On the fourth consecutive
			// failure the count is 0, so it resets to 3 and the failure event fires.
			if(m_loginRetry > 0){
				m_loginRetry--;
				Login();
			}else{
				m_loginRetry = 3;
				if(OnUserAuthenticationFailed != null){
					OnUserAuthenticationFailed();
				}
			}

		}

		if(m_loadingPanel != null){
			m_loadingPanel.SetActive(false);
		}
	}

	public void Login(){
		if (m_loadingPanel != null) {
			m_loadingPanel.SetActive(true);
		}

		// An existing session returns early without raising OnUserAuthenticated, so listeners are
		// not notified again.
		if (Social.localUser != null && Social.localUser.authenticated) {
			if (m_loadingPanel != null) {
				m_loadingPanel.SetActive(false);
			}
			Debug.LogWarning("User already authenticated. \nName: "+Social.Active.localUser.userName);
			PopUpMessage.AddMessage("Logged in as\n"+Social.localUser.userName);
			return;
		}

		PopUpMessage.AddMessage ("Logging in...");
		Social.localUser.Authenticate (OnAuthenticationCompleted);
	}

	public static void LoginOnInstance(){
		if (Instance != null) {
			Instance.Login();
		}
	}

	public static SocialIntegration Instance{
		get{ return m_instance; }
	}
	
}
