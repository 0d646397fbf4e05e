// Stand-in for the engine (Unity): objects, components, behaviours and the game object hierarchy.
// Lifecycle messages are found by name on the component's class and its base classes and sent by EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class Object
	{
		private static int s_nextId;
		private readonly int m_instanceId = ++s_nextId;
		private string m_name = string.Empty;
		internal bool m_destroyed;

		public virtual string name { get { return m_name; } set { m_name = value; } }

		public int GetInstanceID()
		{
			return m_instanceId;
		}

		private static bool IsNull(Object o)
		{
			return (object)o == null || o.m_destroyed;
		}

		// As in the engine, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b))
				return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public override bool Equals(object other)
		{
			return other is Object o ? this == o : other == null && IsNull(this);
		}

		public override int GetHashCode()
		{
			return m_instanceId;
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}

		/// <summary>
		/// Components of type T on active objects, in creation order.
		/// </summary>
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (Component c in EngineHost.s_components)
				if (c is T t && c && c.gameObject.activeInHierarchy)
					found.Add(t);
			return found.ToArray();
		}

		/// <summary>
		/// Copies a game object with its components and children; references that lay inside the original point at the copy's own objects.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object
		{
			GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component[]> pairs = new List<Component[]>();
			GameObject copy = CloneTree(source, null, map, pairs);
			copy.name = source.name + "(Clone)";
			copy.transform.position = source.transform.position;
			foreach (Component[] pair in pairs)
				for (Type t = pair[0].GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(pair[1], Remap(f.GetValue(pair[0]), map));
			copy.Activate(true);
			return (T)map[original];
		}

		private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<Component[]> pairs)
		{
			GameObject go = new GameObject(source.name);
			go.tag = source.tag;
			go.layer = source.layer;
			go.m_activeSelf = source.activeSelf;
			go.transform.parent = parent;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.rotation = source.transform.rotation;
			go.transform.localScale = source.transform.localScale;
			map[source] = go;
			map[source.transform] = go.transform;
			foreach (Component c in source.m_components)
			{
				if (c is Transform)
					continue;
				Component copy = go.Attach(c.GetType(), false);
				if (c is Behaviour b)
					((Behaviour)copy).m_enabled = b.m_enabled;
				map[c] = copy;
				pairs.Add(new Component[] { c, copy });
			}
			foreach (Transform child in source.transform.m_children.ToArray())
				CloneTree(child.gameObject, go.transform, map, pairs);
			return go;
		}

		private static object Remap(object value, Dictionary<Object, Object> map)
		{
			// Events are not serialized: the copy starts with none.
			if (value is Delegate)
				return null;
			if (value == null || value is string)
				return value;
			if (value is Object o)
				return map.TryGetValue(o, out Object mapped) ? mapped : o;
			if (value is Array array)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++)
					copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
					copy.Add(Remap(item, map));
				return copy;
			}
			Type type = value.GetType();
			// A value of a type Unity does not serialize, such as a Dictionary, is shared by
			// reference between original and copy, whereas in Unity the copy keeps whatever its
			// own field initializer gives.
			if (!Serialization.IsSerializable(type))
				return value;
			object clone = type.IsValueType ? value : Activator.CreateInstance(type);
			foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				f.SetValue(clone, Remap(f.GetValue(value), map));
			return clone;
		}
	}

	/// <summary>
	/// What the engine's serializer gives a new component: empty arrays, lists, strings and serializable objects instead of null.
	/// </summary>
	internal static class Serialization
	{
		/// <summary>
		/// The game's own [Serializable] classes and structs (they live in the global namespace).
		/// </summary>
		internal static bool IsSerializable(Type type)
		{
			return type.IsDefined(typeof(SerializableAttribute), false) && !type.IsPrimitive && !type.IsEnum
				&& !typeof(Delegate).IsAssignableFrom(type) && type.Namespace == null;
		}

		internal static void FillDefaults(object target, int depth)
		{
			foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
					continue;
				Type type = f.FieldType;
				object value = f.GetValue(target);
				if (value == null)
				{
					if (type.IsArray)
						value = Array.CreateInstance(type.GetElementType(), 0);
					else if (type == typeof(string))
						value = string.Empty;
					else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) || IsSerializable(type))
						value = Activator.CreateInstance(type);
				}
				if (value != null && IsSerializable(type) && depth < 4)
					FillDefaults(value, depth + 1);
				f.SetValue(target, value);
			}
		}
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
		public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }

		public T GetComponent<T>()
		{
			return m_gameObject.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return m_gameObject.GetComponent(type);
		}

		public T[] GetComponents<T>()
		{
			return m_gameObject.GetComponents<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return m_gameObject.GetComponentInChildren<T>();
		}

		public T GetComponentInParent<T>()
		{
			return m_gameObject.GetComponentInParent<T>();
		}

		public bool CompareTag(string tag)
		{
			return m_gameObject.tag == tag;
		}
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		internal bool m_awoken;
		internal bool m_started;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value)
					return;
				m_enabled = value;
				if (m_awoken && gameObject.activeInHierarchy)
					EngineHost.Send(this, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class Coroutine
	{
		internal MonoBehaviour m_owner;
		internal string m_name;
		internal IEnumerator m_routine;
		internal double m_resumeAt;
		internal int m_resumeFrame;
		internal bool m_done;
	}

	public class YieldInstruction
	{
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;

		public WaitForSeconds(float seconds)
		{
			m_seconds = seconds;
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return EngineHost.StartRoutine(this, null, routine);
		}

		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			MethodInfo method = EngineHost.FindMethod(GetType(), methodName);
			if (method == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no such method on " + GetType().Name);
				return null;
			}
			object[] args = method.GetParameters().Length == 1 ? new object[] { value } : null;
			return EngineHost.StartRoutine(this, methodName, (IEnumerator)method.Invoke(this, args));
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in EngineHost.s_routines)
				if (c.m_owner == this && c.m_name == methodName)
					c.m_done = true;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in EngineHost.s_routines)
				if (c.m_owner == this)
					c.m_done = true;
		}

		public void Invoke(string methodName, float time)
		{
			EngineHost.s_invokes.Add(new Coroutine { m_owner = this, m_name = methodName, m_resumeAt = Time.s_time + time });
		}
	}

	public sealed class GameObject : Object
	{
		internal bool m_activeSelf = true;
		internal readonly List<Component> m_components = new List<Component>();
		private readonly Transform m_transform;

		/// <summary>
		/// A plain field that accepts any string, unlike Unity, which throws when a tag not defined
		/// in the project is assigned.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			EngineHost.s_objects.Add(this);
			m_transform = (Transform)Attach(typeof(Transform), false);
		}

		public Transform transform { get { return m_transform; } }
		public bool activeSelf { get { return m_activeSelf; } }

		public bool activeInHierarchy
		{
			get { return m_activeSelf && !m_destroyed && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value)
				return;
			bool wasActive = activeInHierarchy;
			if (!value && wasActive)
				Activate(false);
			m_activeSelf = value;
			if (value && activeInHierarchy)
				Activate(true);
		}

		/// <summary>
		/// Sends Awake / OnEnable or OnDisable to this object and the active objects below it; deactivation ends their coroutines.
		/// </summary>
		internal void Activate(bool on)
		{
			if (!m_activeSelf || EngineHost.s_building)
				return;
			foreach (Component c in m_components.ToArray())
			{
				if (!(c is Behaviour b) || !b)
					continue;
				if (on)
				{
					if (!b.m_awoken)
					{
						b.m_awoken = true;
						EngineHost.Send(b, "Awake");
					}
					if (b.m_enabled && activeInHierarchy)
						EngineHost.Send(b, "OnEnable");
				}
				else
				{
					if (b.m_enabled && b.m_awoken)
						EngineHost.Send(b, "OnDisable");
					if (b is MonoBehaviour mb)
						mb.StopAllCoroutines();
				}
			}
			foreach (Transform child in m_transform.m_children.ToArray())
				child.gameObject.Activate(on);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (!require.m_type.IsAbstract && GetComponent(require.m_type) == null)
					AddComponent(require.m_type);
			Component c = Attach(type, true);
			if (c is Behaviour b && activeInHierarchy && !EngineHost.s_building)
			{
				b.m_awoken = true;
				EngineHost.Send(b, "Awake");
				if (b.m_enabled)
					EngineHost.Send(b, "OnEnable");
			}
			return c;
		}

		internal Component Attach(Type type, bool fillDefaults)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.m_gameObject = this;
			if (fillDefaults)
				Serialization.FillDefaults(c, 0);
			m_components.Add(c);
			EngineHost.s_components.Add(c);
			return c;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in m_components)
				if (c is T t)
					found.Add(t);
			return found.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy)
				return default(T);
			Component c = GetComponent(typeof(T));
			if (c != null)
				return (T)(object)c;
			foreach (Transform child in m_transform.m_children)
			{
				T found = child.gameObject.GetComponentInChildren<T>();
				if (found != null)
					return found;
			}
			return default(T);
		}

		public T GetComponentInParent<T>()
		{
			// Walks inactive parents too, unlike Unity, whose GetComponentInParent by default
			// returns only components on active objects.
			for (Transform t = m_transform; t != null; t = t.parent)
			{
				Component c = t.gameObject.GetComponent(typeof(T));
				if (c != null)
					return (T)(object)c;
			}
			return default(T);
		}

		public bool CompareTag(string tag)
		{
			return this.tag == tag;
		}
	}

	public class Transform : Component
	{
		private Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();

		public Vector3 localPosition;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Vector3 position
		{
			// Only adds the parent's position, ignoring the parent's rotation and scale, unlike
			// Unity, which transforms localPosition by them; rotation is likewise a plain field,
			// not combined with the parent's.
			get { return m_parent == null ? localPosition : m_parent.position + localPosition; }
			set { localPosition = m_parent == null ? value : value - m_parent.position; }
		}

		/// <summary>
		/// Setting the parent keeps the world position.
		/// </summary>
		public Transform parent
		{
			get { return m_parent; }
			set
			{
				Vector3 world = position;
				if (m_parent != null)
					m_parent.m_children.Remove(this);
				m_parent = value;
				if (m_parent != null)
					m_parent.m_children.Add(this);
				position = world;
			}
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		internal readonly Type m_type;

		public RequireComponent(Type type)
		{
			m_type = type;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : Attribute
	{
		/// <summary>
		/// Both arguments are dropped, whereas Unity's RangeAttribute keeps them in its min and max
		/// fields.
		/// </summary>
		public RangeAttribute(float min, float max)
		{
		}
	}
}
