/*
 * Shows a transient text popup through a static AddMessage call that forwards to the instance
 * registered in Start. The message replaces the text immediately, while Animator triggers drive
 * the hide and show animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUpMessage : MonoBehaviour
{
    public static PopUpMessage m_instance;
    public static PopUpMessage Instance { get { return m_instance; } }

    private Text m_text;
    private Animator m_animator;

    // Use this for initialization
    void Start ()
    {
        m_text = GetComponent<Text>();
        m_animator = GetComponent<Animator>();

        m_instance = this;
	}

    protected void Show(string message)
    {
        if (m_animator != null)
        {
            m_animator.ResetTrigger("OnPopupShow");
            m_animator.SetTrigger("OnPopupShow");
        }
            
        m_text.text = message;
    }

    protected void AddToQueue(string text)
    {      
        // Sets the hide trigger and then the show trigger in the same call, leaving the animator
        // to play them in turn.
        m_animator.ResetTrigger("OnPopupHide");
        m_animator.SetTrigger("OnPopupHide");

        Show(text);
    }
    public static void AddMessage(string text)
    {
        if (Instance != null)
        {
            Instance.AddToQueue(text);
        }
    }
}
