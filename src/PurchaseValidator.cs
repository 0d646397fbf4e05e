/*
 * At Start, shows the play button if the full version is unlocked and the purchase button
 * otherwise.
 */
using UnityEngine;

public class PurchaseValidator : MonoBehaviour {
	public GameObject m_playButton;
	public GameObject m_purchaseButton;

	void Start(){
		if (PaymentSystem.IsFullVersionUnlocked ()) {
			m_playButton.SetActive (true);
			m_purchaseButton.SetActive (false);
		} else {
			m_playButton.SetActive (false);
			m_purchaseButton.SetActive (true);
		}
	}
}
