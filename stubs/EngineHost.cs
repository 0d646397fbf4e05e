// Stand-in for the engine (Unity), host side: what the engine itself does around the scripts. The example and the tests
// drive it: the scene list by build index and name, loading a scene, advancing the game frame by frame, and the touch and
// key of the next frame. A frame is one fixed step of 0.02 s: Start for new behaviours, FixedUpdate, physics, Update,
// coroutines and invokes, then a pending scene load.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.SceneManagement
{
	public static class EngineHost
	{
		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		internal static readonly List<Component> s_components = new List<Component>();
		internal static readonly List<Coroutine> s_routines = new List<Coroutine>();
		internal static readonly List<Coroutine> s_invokes = new List<Coroutine>();
		internal static readonly List<string> s_sceneNames = new List<string>();
		private static readonly List<Action> s_sceneBuilders = new List<Action>();
		private static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
		internal static bool s_building;
		internal static int s_pendingLoad = -1;
		internal static bool s_quit;
		private static int s_frame;
		private static double s_fixedTime;

		public static bool HasQuit { get { return s_quit; } }
		public static string SceneName { get { return s_sceneNames[Application.loadedLevel]; } }

		/// <summary>
		/// The objects of the loaded scene, in creation order.
		/// </summary>
		public static IEnumerable<GameObject> Objects { get { return s_objects.ToArray(); } }

		/// <summary>
		/// Adds a scene to the build list; build creates its objects.
		/// </summary>
		public static void AddScene(string name, Action build)
		{
			s_sceneNames.Add(name);
			s_sceneBuilders.Add(build);
		}

		/// <summary>
		/// Unloads everything and starts over: no scenes, time at zero, nothing pressed.
		/// </summary>
		public static void Reset()
		{
			Unload();
			s_sceneNames.Clear();
			s_sceneBuilders.Clear();
			Time.s_time = 0;
			Time.timeScale = 1;
			s_frame = 0;
			s_fixedTime = 0;
			s_quit = false;
			s_pendingLoad = -1;
			Input.s_touch = null;
			Input.s_keyDown = KeyCode.None;
			Random.s_random = new System.Random(1);
		}

		public static void LoadScene(string name)
		{
			LoadScene(s_sceneNames.IndexOf(name));
		}

		/// <summary>
		/// Unloads the scene (OnDisable on everything), builds the new one, then Awake and OnEnable on its active objects and
		/// OnLevelWasLoaded; Start follows in the next frame.
		/// </summary>
		public static void LoadScene(int index)
		{
			s_pendingLoad = -1;
			Unload();
			Application.s_loadedLevel = index;
			s_building = true;
			try
			{
				s_sceneBuilders[index]();
			}
			finally
			{
				s_building = false;
			}
			foreach (GameObject go in s_objects.ToArray())
				if (go.transform.parent == null)
					go.Activate(true);
			foreach (Component c in s_components.ToArray())
				if (c is Behaviour b && b && b.gameObject.activeInHierarchy)
					Send(b, "OnLevelWasLoaded", index);
		}

		private static void Unload()
		{
			foreach (GameObject go in s_objects.ToArray())
				if (go.transform.parent == null && go.activeInHierarchy)
					go.Activate(false);
			foreach (GameObject go in s_objects)
			{
				go.m_destroyed = true;
				foreach (Component c in go.m_components)
					c.m_destroyed = true;
			}
			s_objects.Clear();
			s_components.Clear();
			s_routines.Clear();
			s_invokes.Clear();
			Physics2D.Reset();
		}

		public static void SetTouch(Vector2 position, TouchPhase phase)
		{
			Input.s_touch = new Touch { position = position, phase = phase };
		}

		public static void PressKey(KeyCode key)
		{
			Input.s_keyDown = key;
		}

		/// <summary>
		/// Runs frames for this much real time (at any time scale), or until the game quits.
		/// </summary>
		public static void Advance(float seconds)
		{
			for (int i = (int)Math.Round(seconds / Time.fixedDeltaTime); i > 0 && !s_quit; i--)
				Frame();
		}

		public static void Frame()
		{
			s_frame++;
			float dt = Time.fixedDeltaTime * Time.timeScale;
			Time.s_time += dt;
			RunStarts();
			s_fixedTime += dt;
			while (s_fixedTime >= Time.fixedDeltaTime - 1e-6)
			{
				s_fixedTime -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Broadcast("FixedUpdate");
				Physics2D.Step(Time.fixedDeltaTime);
			}
			Time.deltaTime = dt;
			Broadcast("Update");
			foreach (Coroutine c in s_routines.ToArray())
				if (!c.m_done && (!c.m_owner || !c.m_owner.gameObject.activeInHierarchy))
					c.m_done = true;
				else if (!c.m_done && s_frame >= c.m_resumeFrame && Time.s_time >= c.m_resumeAt - 1e-6)
					Resume(c);
			s_routines.RemoveAll(c => c.m_done);
			foreach (Coroutine c in s_invokes.ToArray())
				if (Time.s_time >= c.m_resumeAt - 1e-6)
				{
					s_invokes.Remove(c);
					if (c.m_owner)
						Send(c.m_owner, c.m_name);
				}
			Input.s_touch = null;
			Input.s_keyDown = KeyCode.None;
			if (s_pendingLoad >= 0)
				LoadScene(s_pendingLoad);
		}

		/// <summary>
		/// Start once, in creation order, for every active behaviour that has not started; also for those created by a Start.
		/// </summary>
		private static void RunStarts()
		{
			for (bool again = true; again; )
			{
				again = false;
				foreach (Component c in s_components.ToArray())
					if (c is Behaviour b && !b.m_started && b.m_awoken && b.m_enabled && b && b.gameObject.activeInHierarchy)
					{
						b.m_started = true;
						again = true;
						Send(b, "Start");
					}
			}
		}

		private static void Broadcast(string message)
		{
			foreach (Component c in s_components.ToArray())
				if (c is Behaviour b && b.m_started && b.m_enabled && FindMethod(b.GetType(), message) != null && b && b.gameObject.activeInHierarchy)
					Send(b, message);
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, string name, System.Collections.IEnumerator routine)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { m_owner = owner, m_name = name, m_routine = routine };
			s_routines.Add(c);
			Resume(c);
			return c;
		}

		private static void Resume(Coroutine c)
		{
			try
			{
				if (!c.m_routine.MoveNext())
				{
					c.m_done = true;
					return;
				}
			}
			catch (Exception e)
			{
				Report(e);
				c.m_done = true;
				return;
			}
			WaitForSeconds wait = c.m_routine.Current as WaitForSeconds;
			c.m_resumeFrame = s_frame + 1;
			c.m_resumeAt = wait != null ? Time.s_time + wait.m_seconds : 0;
		}

		/// <summary>
		/// A method of the class or its base classes, private ones included, with at most one parameter.
		/// </summary>
		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo found;
			if (s_methods.TryGetValue(key, out found))
				return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1)
					{
						found = m;
						break;
					}
			s_methods[key] = found;
			return found;
		}

		internal static void Send(Behaviour b, string message, object arg = null)
		{
			MethodInfo m = FindMethod(b.GetType(), message);
			if (m == null)
				return;
			try
			{
				m.Invoke(b, m.GetParameters().Length == 1 ? new object[] { arg } : null);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException);
			}
		}

		internal static void SendToObject(GameObject go, string message, object arg)
		{
			foreach (Component c in go.m_components.ToArray())
				if (c is Behaviour b && b && go.activeInHierarchy)
					Send(b, message, arg);
		}

		/// <summary>
		/// As in the engine, an exception in a script is logged and the game goes on.
		/// </summary>
		private static void Report(Exception e)
		{
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}
	}
}
