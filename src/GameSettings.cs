/*
 * Saves and reads three player preferences in PlayerPrefs, each written and then saved at once;
 * the readers pass -1 as the default, so an unset key reads as sounds on, GPG off and first login.
 */
using UnityEngine;

public class GameSettings : MonoBehaviour {

	private static readonly string DISABLE_SOUNDS = "DISABLE_SOUNDS";
	private static readonly string USE_GPG = "USE_GPG_SERVICES";
	private static readonly string FIRST_TIME = "PLAYER_LOGGED_FIRST_TIME";


	public static void SetUseSounds(bool useSounds) {

		// Stores -1 for true and 1 for false under the disable key that AreSoundsDisabled reads.
		PlayerPrefs.SetInt (GameSettings.DISABLE_SOUNDS, useSounds ? -1 : 1);
		PlayerPrefs.Save ();
	}

	public static bool AreSoundsDisabled() {

		return PlayerPrefs.GetInt (GameSettings.DISABLE_SOUNDS, -1) == 1;
	}

	public static void SetUseGPG(bool useGPG) {
	
		PlayerPrefs.SetInt (GameSettings.USE_GPG, useGPG ? 1 : -1);
		PlayerPrefs.Save ();
	}

	public static bool UseGPG() {

		// Only a stored 1 counts as enabled.
		return PlayerPrefs.GetInt (GameSettings.USE_GPG, -1) == 1;
	}

	public static void SetFirstTime() {

		PlayerPrefs.SetInt (GameSettings.FIRST_TIME, 1);
		PlayerPrefs.Save ();
	}

	public static bool IsFirstTimeLogin() {

		// Stays true until SetFirstTime stores 1.
		return PlayerPrefs.GetInt (GameSettings.FIRST_TIME, -1) == -1;
	}

}
