// Stand-in for the engine (Unity): application, time, input, settings storage and the console.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		IPhonePlayer,
		Android,
	}

	public static class Application
	{
		internal static int s_loadedLevel;

		public static int loadedLevel { get { return s_loadedLevel; } }

		/// <summary>
		/// The game's target.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		/// <summary>
		/// The folder in PERSISTENT_DATA_PATH, else a folder for the game in the user's local application data.
		/// </summary>
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Bacteria", "files");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string dataPath { get { return AppContext.BaseDirectory; } }

		/// <summary>
		/// The scene loads at the end of the frame.
		/// </summary>
		public static void LoadLevel(int index)
		{
			EngineHost.s_pendingLoad = index;
		}

		public static void LoadLevel(string name)
		{
			EngineHost.s_pendingLoad = EngineHost.s_sceneNames.IndexOf(name);
		}

		public static void Quit()
		{
			EngineHost.s_quit = true;
		}
	}

	public static class Time
	{
		internal static double s_time;

		public static float time { get { return (float)s_time; } }
		public static float deltaTime { get; internal set; }
		public static float fixedDeltaTime { get { return 0.02f; } }
		public static float timeScale = 1;
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled,
	}

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
		public int fingerId;
	}

	public enum KeyCode
	{
		None,
		Escape,
	}

	/// <summary>
	/// The touch and key of this frame, set by EngineHost.
	/// </summary>
	public static class Input
	{
		internal static Touch? s_touch;
		internal static KeyCode s_keyDown;

		public static int touchCount { get { return s_touch == null ? 0 : 1; } }

		public static Touch GetTouch(int index)
		{
			return s_touch.Value;
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return key != KeyCode.None && s_keyDown == key;
		}
	}

	/// <summary>
	/// Integer settings kept in a file in persistentDataPath, so that they last between runs.
	/// </summary>
	public static class PlayerPrefs
	{
		private static Dictionary<string, int> s_values;
		private static string s_file;

		private static Dictionary<string, int> Values
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
				if (s_values == null || file != s_file)
				{
					s_file = file;
					s_values = new Dictionary<string, int>();
					if (File.Exists(file))
						foreach (string line in File.ReadAllLines(file))
						{
							int tab = line.LastIndexOf('\t');
							if (tab > 0)
								s_values[line.Substring(0, tab)] = int.Parse(line.Substring(tab + 1));
						}
				}
				return s_values;
			}
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			int value;
			return Values.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
		}

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, int> pair in Values)
				lines.Add(pair.Key + "\t" + pair.Value);
			File.WriteAllLines(s_file, lines);
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine("Warning: " + message);
		}

		public static void LogError(object message)
		{
			Console.WriteLine("Error: " + message);
		}
	}
}

namespace UnityEngine.Analytics
{
	/// <summary>
	/// Stand-in for the engine's analytics service, which is not rebuilt: each event is logged with its parameters.
	/// </summary>
	public static class Analytics
	{
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			List<string> parameters = new List<string>();
			foreach (KeyValuePair<string, object> pair in eventData)
				parameters.Add(pair.Key + "=" + pair.Value);
			Debug.Log("Analytics event " + customEventName + ": " + string.Join(", ", parameters));
		}
	}
}
