/*
 * Keeps a PlayerPrefs flag, 1 or 0, saying whether purchases were restored on this device.
 */
using UnityEngine;

public class DeviceSettings : MonoBehaviour {

	public static readonly string KEY_PURCHASES_RESTORED = "PURCHASES_RESTORED";

	public static bool PurchasesRestoredOnDevice() {

		// An unset key reads as 0, so false.
		return PlayerPrefs.GetInt (KEY_PURCHASES_RESTORED) == 1;
	}

	public static void SetPurchasesRestored(bool restored) {

		PlayerPrefs.SetInt (KEY_PURCHASES_RESTORED, restored ? 1 : 0);
		PlayerPrefs.Save ();
	}
}
