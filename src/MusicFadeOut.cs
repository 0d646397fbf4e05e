/*
 * Fades this object's AudioSource to silence whenever GuiControler raises OnBeforeLevelLoaded,
 * lowering the volume in equal steps every 0.1 seconds.
 */
using UnityEngine;
using System.Collections;


[RequireComponent (typeof(AudioSource))]
public class MusicFadeOut : MonoBehaviour {

	public float m_fadeOutTime = 0.5f;

	private void OnEnable () {

		GuiControler.OnBeforeLevelLoaded += FadeOutMusic;
	}

	private void OnDisable() {

		GuiControler.OnBeforeLevelLoaded -= FadeOutMusic;
	}

	public void FadeOutMusic() {

		StartCoroutine ("FadeOut");
	}

	private IEnumerator FadeOut() {

		// With the default 0.5 s, 5 steps each remove a fifth of the starting volume.
		float iterations = m_fadeOutTime / 0.1f;
		float defaultVolume = GetComponent<AudioSource> ().volume;

		while (GetComponent<AudioSource> ().volume > 0) {

			GetComponent<AudioSource> ().volume -= defaultVolume / iterations;

			yield return new WaitForSeconds(0.1f);
		}


		yield return new WaitForSeconds (0.1f);
	}
}
