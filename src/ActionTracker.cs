/*
 * Sends an analytics action whenever the Button on the same object is clicked. OnEnable subscribes
 * OnButtonPressed to the click and OnDisable unsubscribes it. On each click the handler collects
 * the name/content pairs set in the inspector, can add the loaded level index and the time since
 * level start, and passes everything with the action name to Analytics.TrackAction.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

public class ActionTracker : MonoBehaviour 
{
	[System.Serializable]
	public class ActionEventParams
	{
		[SerializeField]
		string m_paramName;
		public string ParamName { get { return m_paramName; } }
		[SerializeField]
		string m_paramContent;
		public string ParamContent { get { return m_paramContent; } }
	}

	public string 	m_actionName;
	public bool 	m_autoAttachLevelID = true;
	public bool 	m_autoAttachLevelTime = true;
	public ActionEventParams[] 			m_params;

	
	Button m_button;

	// Use this for initialization
	void OnEnable () 
	{
		if( m_button == null )
		{
            m_button = GetComponent<Button>();
		}
		
		if( m_button != null )
		{
			m_button.onClick.AddListener( OnButtonPressed );
		}
	}
	
	void OnDisable()
	{
		if( m_button != null )
		{
			m_button.onClick.RemoveListener( OnButtonPressed );
		}
		
	}
	
	void OnButtonPressed()
	{
        // If the action name is null or empty, the click reports nothing.
        if (m_actionName != null && m_actionName.Length > 0)
        {
            Dictionary<string, System.Object> eventParams = new Dictionary<string, System.Object>();

            // Entries that are null or have an empty name are skipped. A name repeated among the
            // params, or equal to one of the auto-attached keys, makes Dictionary.Add throw, and
            // then no event is sent.
            foreach (ActionEventParams param in m_params)
            {
                if (param != null && param.ParamName != null && param.ParamName.Length > 0)
                {
                    eventParams.Add(param.ParamName, param.ParamContent);
                }
            }

            if (m_autoAttachLevelID)
            {
                // Application.loadedLevel is the build index of the scene that is currently
                // loaded.
                eventParams.Add (Analytics.EvParam_LevelID, Application.loadedLevel);
            }

            if (m_autoAttachLevelTime)
            {
                eventParams.Add (Analytics.EvParam_Time, Timer.m_timeFromLevelStart);
            }
            Analytics.TrackAction(m_actionName, eventParams );
        }
	}

}
