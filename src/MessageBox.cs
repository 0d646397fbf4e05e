/*
 * Shows a single modal message panel with optional text, sprite and OK/Cancel buttons through
 * static calls that forward to the one instance registered in Start. Every Show first rewires both
 * buttons so that a click hides the panel. It then attaches the caller's callbacks only to buttons
 * that are visible, so callbacks from an earlier message never fire again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MessageBox : MonoBehaviour
{
    /// <summary>
    /// Chooses which buttons Show activates; with NoButtons the panel stays up until Hide is
    /// called.
    /// </summary>
    public enum MessageBoxButtons
    {
        OK,
        OkCancel,
        NoButtons,
    }

    /// <summary>
    /// Set in Start; if several instances exist, the last one to start is used.
    /// </summary>
    private static MessageBox m_messageBoxInstance;
    public static MessageBox Instance { get { return m_messageBoxInstance; } }
    public Text m_messageBoxText = null;
    public Button m_buttonOK;
    public Button m_buttonCancel;
    public Image m_image;

    protected System.Action OnOKButtonPressed;
    protected System.Action OnCancelButtonPressed;

    // Use this for initialization
    void Start ()
    {
        // Registers and then hides the panel. Until this has run, Instance is null and ShowMessage
        // does nothing.
        m_messageBoxInstance = this;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Show the message box with the given parameters.
    /// </summary>
    /// <param name="buttons">Which buttons should be enabled/disabled</param>
    /// <param name="message">The text of the message to show</param>
    /// <param name="image">Image to show. To hide the image, pass in null</param>
    public static void ShowMessage(MessageBoxButtons buttons, string message, Sprite image = null,
                                   System.Action okButton_callback = null,
                                   System.Action cancelButton_callback = null)
    {
        if (Instance != null)
        {
            Instance.gameObject.SetActive(true);
            Instance.Show(buttons, message, image, okButton_callback, cancelButton_callback);
        }
    }

    protected void Show(MessageBoxButtons buttons, string message, Sprite image = null,                      
                        System.Action okButton_callback = null,
                        System.Action cancelButton_callback = null)
    {
        // Clears every listener, including callbacks from the previous message, and re-adds the
        // hiding handler before any new callback is attached.
        ResetListeners();

        if (m_image != null)
        {
            // A null sprite hides the image component instead of clearing its sprite; an
            // unassigned m_image skips this step entirely.
            if (image == null)
            {
                m_image.enabled = false;
            }
                
            else
            {
                m_image.enabled = true;
                m_image.sprite  = image;
            }
        }
        // A null or empty message leaves the text from the previous call on screen.
        if (message != null)
        {
            if (message.Length > 0)
            { 
                m_messageBoxText.text = message;
            }      
        }   
        switch (buttons)
        {
            case MessageBoxButtons.OK:
            {
                m_buttonOK.gameObject.   SetActive(true);
                m_buttonCancel.gameObject.SetActive(false);

            } break;


            case MessageBoxButtons.OkCancel:
            {
                m_buttonOK.gameObject.   SetActive(true);
                m_buttonCancel.gameObject.SetActive(true);

            } break;

            
            case MessageBoxButtons.NoButtons:
            {
                m_buttonOK.gameObject.       SetActive(false);
                m_buttonCancel.gameObject.   SetActive(false);         

            } break; 
        }

        
        // The OK callback is wired for OK and OkCancel, the Cancel callback only for OkCancel, so
        // a callback for a hidden button is dropped.
        if (okButton_callback != null && buttons != MessageBoxButtons.NoButtons)
        {
           m_buttonOK.onClick.AddListener(() => okButton_callback());
        }

        if (cancelButton_callback != null && buttons == MessageBoxButtons.OkCancel)
        {
            m_buttonCancel.onClick.AddListener(() => cancelButton_callback());
        }
    }

    void ResetListeners()
    {
        m_buttonOK.onClick.RemoveAllListeners();
        m_buttonCancel.onClick.RemoveAllListeners();

        m_buttonOK.onClick.AddListener(() => OnButtonPressed());
        m_buttonCancel.onClick.AddListener(() => OnButtonPressed());
    }


    /// <summary>
    /// Hiding the static Instance.
    /// </summary>
    public static void Hide()
    {
        if(Instance != null)
        {
            Instance.gameObject.SetActive(false);
        }        
    }


    /// <summary>
    /// Being directly called by m_buttonOK in OnClick().
    /// </summary>
    public void OnButtonPressed()
    {
        gameObject.SetActive(false);
    }
}
