// Stand-in for the Unity engine's 2D view: orthographic cameras, renderers with bounds and visibility,
// sprites and textures, particles, the animator (with clip events the host registers) and audio state.
// Nothing is drawn; what the game reads back (positions, visibility, state) is real.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Unity's Screen width, height and dpi are read-only and come from the device; here they are
	/// settable and start at fixed portrait values.
	/// </summary>
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

	public static class Screen
	{
		public static int width { get; set; } = 720;
		public static int height { get; set; } = 1280;
		public static float dpi { get; set; } = 320;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
	}

	public struct Bounds
	{
		public Vector3 center, size;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
		public Vector3 min { get { return center - size / 2; } }
		public Vector3 max { get { return center + size / 2; } }
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public Color backgroundColor = Color.black;

		/// <summary>The first enabled camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in allCameras) if (c.tag == "MainCamera") return c;
				return null;
			}
		}
		public static Camera[] allCameras
		{
			get { return Array.FindAll(FindObjectsOfType<Camera>(), c => c.enabled); }
		}
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		Vector3 Extent { get { return new Vector3(orthographicSize * aspect, orthographicSize, 0); } }

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 c = transform.position, e = Extent;
			return new Vector3((p.x - c.x) / (2 * e.x) + 0.5f, (p.y - c.y) / (2 * e.y) + 0.5f, p.z - c.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector3 c = transform.position, e = Extent;
			return new Vector3(c.x + (v.x - 0.5f) * 2 * e.x, c.y + (v.y - 0.5f) * 2 * e.y, c.z + v.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			return ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));
		}
		internal bool Sees(Bounds b)
		{
			Vector3 c = transform.position, e = Extent;
			return b.max.x >= c.x - e.x && b.min.x <= c.x + e.x && b.max.y >= c.y - e.y && b.min.y <= c.y + e.y;
		}
	}

	public class Material
	{
		public Vector2 mainTextureScale = Vector2.one;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public string sortingLayerName = "Default";
		public int sortingOrder;
		Material m_material;
		public Material material { get { return m_material ?? (m_material = new Material()); } set { m_material = value; } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		/// <summary>True while enabled on an active object and its bounds overlap an enabled camera's view.</summary>
		public bool isVisible
		{
			get
			{
				if (!enabled || m_destroyed || !gameObject.activeInHierarchy) return false;
				Bounds b = bounds;
				foreach (Camera c in Camera.allCameras) if (c.Sees(b)) return true;
				return false;
			}
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		/// <summary>
		/// Always centred on the transform position and sized by lossyScale only, ignoring the
		/// sprite pivot and rotation that Unity's sprite bounds account for.
		/// </summary>
		public override Bounds bounds
		{
			get
			{
				if (sprite == null) return base.bounds;
				Vector3 s = transform.lossyScale, size = sprite.bounds.size;
				return new Bounds(transform.position, new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0));
			}
		}
	}

	/// <summary>
	/// Keeps exactly two positions and ignores line width, unlike Unity, whose positionCount is
	/// adjustable and whose bounds include the width.
	/// </summary>
	public class LineRenderer : Renderer
	{
		Vector3[] m_positions = new Vector3[2];
		public void SetPosition(int index, Vector3 position) { m_positions[index] = position; }
		public override Bounds bounds
		{
			get
			{
				Vector3 a = m_positions[0], b = m_positions[1];
				return new Bounds((a + b) / 2, new Vector3(Math.Abs(a.x - b.x), Math.Abs(a.y - b.y), 0));
			}
		}
	}

	public class Texture2D : Object
	{
		public int width, height;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		/// <summary>Reads the size from PNG bytes; null when they are not a PNG.</summary>
		internal static Texture2D FromPng(byte[] bytes)
		{
			if (bytes == null || bytes.Length < 24 || bytes[1] != 'P' || bytes[2] != 'N' || bytes[3] != 'G') return null;
			return new Texture2D(BigEndian(bytes, 16), BigEndian(bytes, 20));
		}
		static int BigEndian(byte[] b, int i) { return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]; }
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
		public Vector2 pivot;
		public float pixelsPerUnit = 100;
		/// <summary>
		/// Always centred at zero, while Unity offsets a sprite's bounds by its pivot.
		/// </summary>
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0)); } }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
		}
	}

	/// <summary>Plays for duration seconds (or on, when looping); particles live startLifetime longer.</summary>
	public class ParticleSystem : Component
	{
		public float duration = 0.5f;
		public float startLifetime = 0.5f;
		public bool loop;
		bool m_playing;
		float m_started = float.NegativeInfinity, m_stopped = float.NegativeInfinity;

		public bool isPlaying { get { return m_playing && (loop || Time.time < m_started + duration); } }
		public void Play() { m_playing = true; m_started = Time.time; }
		public void Stop()
		{
			if (isPlaying) m_stopped = Time.time;
			else if (m_playing) m_stopped = m_started + duration;
			m_playing = false;
		}
		public void Clear() { m_stopped = float.NegativeInfinity; if (!isPlaying) m_playing = false; }
		public bool IsAlive()
		{
			if (isPlaying) return true;
			float end = m_playing ? m_started + duration : m_stopped;
			return Time.time < end + startLifetime;
		}
	}

	/// <summary>Keeps its parameters and the state played; the clip events that the host registers call a
	/// method by name a set time after a bool parameter turns true, as a clip's event does.</summary>
	public class Animator : Behaviour
	{
		internal static readonly List<KeyValuePair<Animator, ClipEvent>> s_pending = new List<KeyValuePair<Animator, ClipEvent>>();
		Dictionary<string, object> m_parameters = new Dictionary<string, object>();
		List<ClipEvent> m_events = new List<ClipEvent>();
		public string m_state;

		internal class ClipEvent { public string parameter, method; public float delay, at; }

		public void AddClipEvent(string bool_parameter, float delay, string method)
		{
			m_events.Add(new ClipEvent { parameter = bool_parameter, delay = delay, method = method });
		}
		public void Play(string state) { m_state = state; }
		public bool GetBool(string name) { object v; return m_parameters.TryGetValue(name, out v) && (bool)v; }
		public void SetInteger(string name, int value) { m_parameters[name] = value; }
		public void SetBool(string name, bool value)
		{
			bool was = GetBool(name);
			m_parameters[name] = value;
			if (value && !was)
			{
				foreach (ClipEvent e in m_events)
				{
					if (e.parameter == name) s_pending.Add(new KeyValuePair<Animator, ClipEvent>(this, new ClipEvent { method = e.method, parameter = name, at = Time.time + e.delay }));
				}
			}
			else if (!value) s_pending.RemoveAll(p => p.Key == this && p.Value.parameter == name);
		}

		internal static void Tick()
		{
			foreach (KeyValuePair<Animator, ClipEvent> p in new List<KeyValuePair<Animator, ClipEvent>>(s_pending))
			{
				Animator a = p.Key;
				if (a == null || !a.gameObject.activeInHierarchy) { s_pending.Remove(p); continue; }
				if (!a.enabled || Time.time < p.Value.at) continue;
				s_pending.Remove(p);
				EngineHost.SendMessage(a.gameObject, p.Value.method);
			}
		}
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		/// <summary>
		/// Stays true after Play until Stop is called, unlike Unity, where it turns false when a
		/// non-looping clip ends.
		/// </summary>
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		/// <summary>
		/// Empty body; Unity creates a temporary source at the position and plays the clip.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
	}

	public static class AudioListener
	{
		public static float volume = 1;
		public static bool pause;
	}

	public class RectTransform : Component
	{
		public Vector2 sizeDelta;
	}
}

namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
		public Sprite sprite;
		public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }
	}
}

namespace UnityEngine.EventSystems
{
	/// <summary>Only the namespace is used (a using directive in the promo); this marks it.</summary>
	public class EventSystem : Behaviour { }
}

namespace UnityEngine.iOS
{
	/// <summary>Only the namespace is used (a using directive in the iAd wrapper); this marks it.</summary>
	public static class Device { }
}
