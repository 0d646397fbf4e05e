// Stand-in for the engine (Unity): rendering, sound and effects are not rebuilt. These types hold what the scripts set and no more.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Sprite : Object
	{
	}

	public class Mesh : Object
	{
	}

	public class AudioClip : Object
	{
	}

	public class Material : Object
	{
		public Color color = Color.white;
	}

	public class Renderer : Component
	{
		private Material m_material;

		public bool enabled = true;
		public int sortingLayerID;
		public string sortingLayerName = "Default";

		public Material material
		{
			get { return m_material ?? (m_material = new Material()); }
			set { m_material = value; }
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
		public Sprite sprite;
	}

	public class LineRenderer : Renderer
	{
		private readonly Vector3[] m_positions = new Vector3[2];
		private Color m_startColor = Color.white;
		private Color m_endColor = Color.white;

		public void SetPosition(int index, Vector3 position)
		{
			m_positions[index] = position;
		}

		public void SetColors(Color start, Color end)
		{
			m_startColor = start;
			m_endColor = end;
		}
	}

	public class TrailRenderer : Renderer
	{
		public float time = 5;
	}

	public class TextMesh : Component
	{
		public string text = string.Empty;
		public Color color = Color.white;
	}

	public class LensFlare : Behaviour
	{
		public Color color = Color.white;
		public float brightness = 1;
	}

	/// <summary>
	/// Keeps the triggers that are set; GetBool tells whether one is set.
	/// </summary>
	public class Animator : Behaviour
	{
		private readonly HashSet<string> m_triggers = new HashSet<string>();

		public void SetTrigger(string name)
		{
			m_triggers.Add(name);
		}

		public void ResetTrigger(string name)
		{
			m_triggers.Remove(name);
		}

		public bool GetBool(string name)
		{
			return m_triggers.Contains(name);
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		private bool m_playing;

		public bool isPlaying { get { return m_playing; } }

		public void Play()
		{
			m_playing = true;
		}

		public void Stop()
		{
			m_playing = false;
		}

		public void PlayOneShot(AudioClip clip)
		{
		}

		/// <summary>
		/// As the engine does, a "One shot audio" object plays the clip at the point.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
		{
			GameObject go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.Play();
		}
	}

	/// <summary>
	/// Plays when its object becomes active; playing lasts its duration after Play, and it is alive while playing.
	/// </summary>
	public class ParticleSystem : Behaviour
	{
		public float duration = 1;
		private double m_end = -1;

		public bool isPlaying { get { return Time.s_time < m_end; } }

		void OnEnable()
		{
			Play();
		}

		public void Play()
		{
			m_end = Time.s_time + duration;
		}

		public void Stop()
		{
			m_end = -1;
		}

		public bool IsAlive()
		{
			return isPlaying;
		}
	}

	/// <summary>
	/// Gizmos are drawn in the editor only: nothing here draws.
	/// </summary>
	public static class Gizmos
	{
		public static Color color;

		public static void DrawIcon(Vector3 center, string name, bool allowScaling)
		{
		}

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Vector3 scale)
		{
		}

		public static void DrawSphere(Vector3 center, float radius)
		{
		}
	}

	/// <summary>
	/// The camera maps a screen point to the world point with the same x and y.
	/// </summary>
	public class Camera : Behaviour
	{
		public static Camera main { get; } = new Camera();

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return position;
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(position, Vector3.forward);
		}
	}
}
