using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lets this Button become the target of the Escape key handled by BackButtonListener.
/// </summary>
[RequireComponent(typeof(Button))]
public class BackButtonInvoker : MonoBehaviour
{
	public bool m_registerOnStart;
	private Button m_button;

	void Start()
	{
		// The button may already be cached by an earlier RegisterAsBackButton call.
		if (m_button == null)
			m_button = GetComponent<Button> ();
		
		if (m_registerOnStart && m_button != null)
			RegisterAsBackButton (true);
	}

    public void RegisterAsBackButton(bool disableOnInovke)
    {
		if (m_button == null)
			m_button = GetComponent<Button> ();
		
		if (m_button != null)
    		BackButtonListener.SetCurrentBackButton (m_button, disableOnInovke);
		else
			Debug.LogWarning ("GUI system: Unable to set back button.");
    }
	
	// sometimes we need to reset manually... could be useful if we are a pop up message box and we just got deleted
	public void ResetBackButton()
	{
		// Clears whichever back button is registered, not only this one.
		BackButtonListener.SetCurrentBackButton (null, true);
	}
}
