// Stand-in for the engine (Unity): UI components and events. Nothing is drawn; they hold what the scripts set,
// buttons and toggles call their listeners.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent
	{
		private readonly List<UnityAction> m_listeners = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			m_listeners.Add(call);
		}

		public void RemoveListener(UnityAction call)
		{
			m_listeners.Remove(call);
		}

		public void RemoveAllListeners()
		{
			m_listeners.Clear();
		}

		public void Invoke()
		{
			foreach (UnityAction call in m_listeners.ToArray())
				call();
		}
	}

	public class UnityEvent<T0>
	{
		private readonly List<UnityAction<T0>> m_listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call)
		{
			m_listeners.Add(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			m_listeners.Remove(call);
		}

		public void RemoveAllListeners()
		{
			m_listeners.Clear();
		}

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in m_listeners.ToArray())
				call(arg0);
		}
	}
}

namespace UnityEngine.UI
{
	/// <summary>
	/// Unlike Unity's Text, which is a Graphic that draws the string, this one only holds the
	/// string.
	/// </summary>
	public class Text : MonoBehaviour
	{
		public string text = string.Empty;
	}

	public class Image : MonoBehaviour
	{
		public Sprite sprite;
	}

	/// <summary>
	/// Nothing here raises onClick or checks interactable; in Unity, a pointer click on an
	/// interactable button invokes onClick.
	/// </summary>
	public class Button : MonoBehaviour
	{
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		public bool interactable = true;
	}

	public class Toggle : MonoBehaviour
	{
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		private bool m_isOn;
		public ToggleEvent onValueChanged = new ToggleEvent();

		/// <summary>
		/// Setting a new value raises onValueChanged.
		/// </summary>
		public bool isOn
		{
			get { return m_isOn; }
			set
			{
				if (m_isOn == value)
					return;
				m_isOn = value;
				onValueChanged.Invoke(value);
			}
		}
	}
}
