/*
 * At Start, connects the play and unlock buttons to this component's click handlers, hiding play
 * and showing unlock.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockButton : MonoBehaviour {

	public Button m_playButton;
	public Button m_unlocNextLevelsButton;

	public int m_numOfLevelsToUnlock = 2;

	/// <summary>
	/// A button reference left unassigned is skipped.
	/// </summary>
	void Start () {
		if (m_playButton != null) {
			m_playButton.onClick.AddListener(this.OnPlayButtonClicked);
			m_playButton.gameObject.SetActive(false);
		}
		if (m_unlocNextLevelsButton != null) {
			m_unlocNextLevelsButton.onClick.AddListener(this.OnUnlockButtonClicked);
			m_unlocNextLevelsButton.gameObject.SetActive(true);
		}
	}

	public void OnPlayButtonClicked(){

	}

	public void OnUnlockButtonClicked(){
	}

}
