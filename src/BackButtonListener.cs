/*
 * Routes the Escape key to one registered UI button at a time. The registered button and the
 * DisableOnInvoke flag live on the one listener instance that Start stores in a static field.
 * SetCurrentBackButton moves a shared click handler from the old button to the new one. When
 * DisableOnInvoke is set, any click on that button, real or from Escape, clears the registration,
 * so it fires only once.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackButtonListener : MonoBehaviour 
{
	private static BackButtonListener m_listener;
	public static BackButtonListener Listener { get { return m_listener; } }

	private Button m_currentBackButton;
	public  Button CurrentBackButton { get { return m_currentBackButton; } set { m_currentBackButton = value; } }

	private bool m_disableOnInvoke = true;
	public bool DisableOnInvoke { get { return m_disableOnInvoke; } set { m_disableOnInvoke = value; } }
	
	protected void Start () 
	{
		// Until this runs, Listener is null and SetCurrentBackButton silently ignores every
		// registration.
		m_listener = this;
	}

	protected void Update () 
	{
		if (Input.GetKeyDown(KeyCode.Escape) && m_currentBackButton != null)
		{
			m_currentBackButton.onClick.Invoke();
		}
	}

	public static void SetCurrentBackButton(Button current, bool disableOnInvoke = true)
	{
		if (Listener != null)
		{
			// Detaching from the old button first keeps a later click on it from clearing the
			// newer registration.
			if (Listener.CurrentBackButton != null)
				Listener.CurrentBackButton.onClick.RemoveListener(OnClickListener);

			Listener.CurrentBackButton = current;
			Listener.DisableOnInvoke = disableOnInvoke;

			if (Listener.CurrentBackButton != null)
				Listener.CurrentBackButton.onClick.AddListener(OnClickListener);
		}
	}

	static void OnClickListener()
	{
		if (Listener != null && Listener.DisableOnInvoke)
			SetCurrentBackButton(null);
	}
}
