/*
 * Reports the configured achievement as complete each time GameControl raises OnGameWon while this
 * component is enabled, and opens the platform achievements screen once the local user is signed
 * in.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class AchievementUnlocker : MonoBehaviour {


	public string m_achievementID;

	private void OnEnable () {
	
		GameControl.OnGameWon += UnlockAchievement;
	}

	private void OnDisable () {

		GameControl.OnGameWon -= UnlockAchievement;
	}

	private void UnlockAchievement () {

		// Skips reporting when no user is signed in or the ID is null or empty.
		if (Social.localUser.authenticated && m_achievementID != null && m_achievementID.Length > 0) {
		
			Social.Active.ReportProgress (m_achievementID, 100.0f, (bool success) => {

				Debug.Log("Achievemt " + m_achievementID + " was " + (success ? "unlocked" : "not unlocked"));
			});
		}

	}

	public void ShowAchievementUI() {

		if (Social.localUser == null || !Social.localUser.authenticated) {

			MessageBox.ShowMessage (MessageBox.MessageBoxButtons.OK, "Please log in to \ngoogle play services first.");
			Debug.Log ("Showing message...");

			return;
		}

		Social.ShowAchievementsUI ();
	}
}
