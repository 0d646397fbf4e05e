using UnityEngine;
using UnityEngine.UI;

public class PauseMenuManger : MonoBehaviour 
{
	//.............. automatically sets the label of the pause panels...

	public Text[] m_levelNameTexts;

	void Start()
	{
		foreach (Text text in m_levelNameTexts)
			if (text != null)
				text.text = "Level " + Application.loadedLevel.ToString ("00");
	}
}
