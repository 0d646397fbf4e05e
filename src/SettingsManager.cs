/*
 * Links a sound toggle to the saved sound setting and applies it to every AudioSource found at
 * Start. The toggle is on when sounds are disabled; switching it saves the new value, shows a
 * popup and fades all sources up or down by 0.2 every 0.1 seconds, while the saved setting at
 * Start is applied at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class SettingsManager : MonoBehaviour {

	public Toggle m_soundToogleButton;
	private AudioSource[] m_audioSources;

	private void Start () {

		LateInitialize ();
	}

	private void LateInitialize() {

		// Only sources present at Start are captured; ones created later are not affected.
		m_audioSources = FindObjectsOfType<AudioSource> ();
		if (m_soundToogleButton != null) {

			m_soundToogleButton.isOn = GameSettings.AreSoundsDisabled ();
			m_soundToogleButton.onValueChanged.AddListener (OnSoundValueChanged);
		}

		SetAudioSourcesEnabled (!GameSettings.AreSoundsDisabled (), true);
	}

	public void OnSoundValueChanged(bool isOn) {

		// A toggle that is on means sounds off, so the value is inverted before saving.
		GameSettings.SetUseSounds (!isOn);
		PopUpMessage.AddMessage ("Sounds " + (!isOn ? "enabled" : "disabled"));
		SetAudioSourcesEnabled (!GameSettings.AreSoundsDisabled ());
	}

	private void SetAudioSourcesEnabled(bool enabled, bool instant = false) {

		if (m_audioSources == null || m_audioSources.Length == 0)
			return;
		
		if (!instant) {

			// A fade still running would work against the new one.
			StopAllCoroutines ();
			if (enabled) {
			
				StartCoroutine ("SetAudioVolumeEnabled");
			} else {
			
				StartCoroutine ("SetAudioVolumeDisabled");
			}

		} else {

			foreach (AudioSource source in m_audioSources) {

				if (source == null)
					continue;

				source.volume = enabled ? 1 : 0;

			}
		}
	}

	private IEnumerator SetAudioVolumeEnabled() {

		bool finished = false;
		while (!finished) {
		
			foreach (AudioSource source in m_audioSources) {

				if (source == null)
					continue;

				if (source.volume < 1) {

					source.volume += 0.2f;

					// The loop ends after the pass in which any one source first reaches 1.
					if (source.volume >= 1) {

						finished = true;
					}
				}
			}

			yield return new WaitForSeconds (0.1f);
		}
	}

	private IEnumerator SetAudioVolumeDisabled() {

		bool finished = false;
		while (!finished ) {

			foreach (AudioSource source in m_audioSources) {

				if (source == null)
					continue;

				if (source.volume > 0) {

					source.volume -= 0.2f;

					if (source.volume <= 0) {

						finished = true;
					}

				}
			}

			yield return new WaitForSeconds (0.1f);
		}
	}



}
