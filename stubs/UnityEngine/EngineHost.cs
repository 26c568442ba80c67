// Stand-in for the Unity engine's player loop. The host program (or a test) registers a builder per scene,
// loads the first scene and steps frames; this class runs the life cycle (Awake, OnEnable, Start, Update,
// OnDisable, OnDestroy), coroutines, Invoke, physics, triggers, taps and scene loading as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal Stack<IEnumerator> m_routine = new Stack<IEnumerator>();
		internal object m_waiting;
		internal float m_resume_at;
		internal int m_frame;
		internal bool m_done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public static class EngineHost
	{
		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<Invocation> s_invokes = new List<Invocation>();
		static readonly List<Action> s_posted = new List<Action>();
		static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		static readonly HashSet<long> s_touching = new HashSet<long>();
		static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
		static List<GameObject> s_building;
		internal static bool s_building_prefab;
		internal static AsyncOperation s_loading;
		static Vector2? s_tap;

		/// <summary>Exceptions thrown by the game's messages; the engine logs them and goes on, as Unity does.</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		class Invocation { public MonoBehaviour owner; public string method; public float at, repeat; }

		#region Host calls
		public static void RegisterScene(string name, Action build) { s_scenes[name] = build; }

		/// <summary>Builds a prefab: objects made inside are assets, never awake nor found, only copied.</summary>
		public static GameObject Prefab(Func<GameObject> build)
		{
			s_building_prefab = true;
			try { return build(); }
			finally { s_building_prefab = false; }
		}

		/// <summary>Unloads all but the objects kept on load, builds the scene, then wakes it up.</summary>
		public static void LoadScene(string name)
		{
			foreach (GameObject go in new List<GameObject>(s_objects))
			{
				if (go.transform.parent == null && !go.m_keep_on_load) Destroy(go);
			}
			s_building = new List<GameObject>();
			try { s_scenes[name](); }
			finally
			{
				List<GameObject> built = s_building;
				s_building = null;
				foreach (GameObject go in built)
				{
					if (go.transform.parent == null && go.activeInHierarchy) Activate(go);
				}
			}
		}

		/// <summary>A touch at screen pixels x, y on the next frame.</summary>
		public static void Tap(float x, float y) { s_tap = new Vector2(x, y); }

		/// <summary>Runs an action at the start of the next frame (how the SDKs' callbacks come back).</summary>
		public static void Post(Action action) { s_posted.Add(action); }

		public static void Run(float seconds, float frame_time = 1f / 60f)
		{
			for (float t = 0; t < seconds; t += frame_time) Step(frame_time);
		}

		public static void Step(float frame_time = 1f / 60f)
		{
			Time.Advance(frame_time);
			List<Action> posted = new List<Action>(s_posted);
			s_posted.Clear();
			foreach (Action a in posted) Guard(a);

			Input.s_touches = s_tap.HasValue ? new[] { new Touch { position = s_tap.Value, phase = TouchPhase.Began } } : new Touch[0];
			if (s_tap.HasValue) MouseTap(s_tap.Value);
			s_tap = null;

			// Physics steps once per frame with that frame's delta time, and neither FixedUpdate
			// nor LateUpdate is sent. Unity steps physics at a fixed timestep, sends FixedUpdate
			// before each step, and sends LateUpdate after every Update.
			Physics2D.Step(Time.deltaTime);
			Triggers();

			List<MonoBehaviour> behaviours = LiveBehaviours();
			foreach (MonoBehaviour b in behaviours)
			{
				if (IsLive(b) && !b.m_started) { b.m_started = true; Send(b, "Start"); }
			}
			foreach (MonoBehaviour b in behaviours)
			{
				if (IsLive(b) && b.m_started) Send(b, "Update");
			}
			Invokes();
			Coroutines();
			Animator.Tick();

			// A pending load completes at the end of the first frame that finds activation
			// allowed, in one go. Unity's asynchronous load runs over several frames before
			// activation.
			if (s_loading != null && s_loading.allowSceneActivation)
			{
				AsyncOperation op = s_loading;
				s_loading = null;
				LoadScene(op.m_scene);
			}
			Input.s_touches = new Touch[0];
		}
		#endregion

		#region Objects and life cycle
		internal static void Register(GameObject go)
		{
			if (go.m_is_asset) return;
			s_objects.Add(go);
			if (s_building != null) s_building.Add(go);
		}

		internal static IEnumerable<GameObject> SceneObjects() { return new List<GameObject>(s_objects); }

		static bool Waking(GameObject go) { return !go.m_is_asset && s_building == null && go.activeInHierarchy; }

		internal static void ActivationChanged(GameObject go, bool was_active)
		{
			if (go.m_is_asset || s_building != null) return;
			bool now = go.activeInHierarchy;
			if (!was_active && now) Activate(go);
			else if (was_active && !now) Deactivate(go);
		}

		static void Activate(GameObject go)
		{
			foreach (Component c in new List<Component>(go.m_components)) Wake(c);
			foreach (Transform child in go.transform)
			{
				if (child.gameObject.activeSelf && go.activeInHierarchy) Activate(child.gameObject);
			}
		}

		static void Wake(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b == null || c.m_destroyed || !c.gameObject.activeInHierarchy) return;
			if (!b.m_awoken) { b.m_awoken = true; Send(b, "Awake"); }
			if (b.enabled && !b.m_enable_sent && c.gameObject.activeInHierarchy) { b.m_enable_sent = true; Send(b, "OnEnable"); }
		}

		static void Deactivate(GameObject go)
		{
			foreach (Component c in new List<Component>(go.m_components))
			{
				Behaviour b = c as Behaviour;
				if (b != null && b.m_enable_sent) { b.m_enable_sent = false; Send(b, "OnDisable"); }
			}
			s_coroutines.RemoveAll(co => co.m_owner.gameObject == go);
			foreach (Transform child in go.transform) if (child.gameObject.activeSelf) Deactivate(child.gameObject);
		}

		internal static void ComponentAdded(Component c) { if (Waking(c.gameObject)) Wake(c); }

		internal static void EnabledChanged(Behaviour b)
		{
			if (!b.m_awoken || !b.gameObject.activeInHierarchy || b.gameObject.m_is_asset) return;
			if (b.enabled && !b.m_enable_sent) { b.m_enable_sent = true; Send(b, "OnEnable"); }
			else if (!b.enabled && b.m_enable_sent) { b.m_enable_sent = false; Send(b, "OnDisable"); }
		}

		/// <summary>
		/// Destruction happens at once, inside this call: OnDisable and OnDestroy run, and the
		/// component or object is gone before this returns. Unity's Object.Destroy defers the
		/// actual destruction until after the current Update loop.
		/// </summary>
		internal static void Destroy(Object obj)
		{
			if (obj == null) return;
			GameObject go = obj as GameObject;
			if (go == null)
			{
				Component c = (Component)obj;
				Behaviour b = c as Behaviour;
				if (b != null && b.m_enable_sent) { b.m_enable_sent = false; Send(b, "OnDisable"); }
				if (b != null && b.m_awoken) Send(b, "OnDestroy");
				c.m_destroyed = true;
				c.gameObject.m_components.Remove(c);
				return;
			}
			if (go.activeInHierarchy && !go.m_is_asset) Deactivate(go);
			DestroyTree(go);
			if (go.transform.m_parent != null) go.transform.m_parent.m_children.Remove(go.transform);
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Transform child in go.transform) DestroyTree(child.gameObject);
			foreach (Component c in go.m_components)
			{
				Behaviour b = c as Behaviour;
				if (b != null && b.m_awoken) Send(b, "OnDestroy");
				c.m_destroyed = true;
			}
			go.m_destroyed = true;
			s_objects.Remove(go);
			s_coroutines.RemoveAll(co => co.m_owner.gameObject == go);
			s_invokes.RemoveAll(i => i.owner.gameObject == go);
		}

		static bool IsLive(Behaviour b) { return !b.m_destroyed && b.enabled && b.gameObject.activeInHierarchy; }

		static List<MonoBehaviour> LiveBehaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in s_objects)
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.m_components) if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
			}
			return list;
		}
		#endregion

		#region Messages
		/// <summary>Calls the method of that name on the runtime type, public or not, declared there or inherited.</summary>
		internal static object Send(Component target, string method, params object[] args)
		{
			MethodInfo m = FindMethod(target.GetType(), method, args.Length);
			if (m == null) return null;
			object result = null;
			Guard(() => result = m.Invoke(target, args));
			if (result is IEnumerator && IsMessage(method))
			{
				StartCoroutine((MonoBehaviour)target, (IEnumerator)result);
			}
			return result;
		}

		static bool IsMessage(string method) { return method == "Start" || method.StartsWith("On"); }

		static MethodInfo FindMethod(Type type, string name, int arg_count)
		{
			string key = type.FullName + "." + name + "/" + arg_count;
			MethodInfo found;
			if (s_methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length == arg_count) { found = m; break; }
				}
			}
			s_methods[key] = found;
			return found;
		}

		/// <summary>Sends a message to every behaviour on the object.</summary>
		internal static void SendMessage(GameObject go, string method, params object[] args)
		{
			foreach (Component c in new List<Component>(go.m_components))
			{
				if (c is MonoBehaviour && !c.m_destroyed) Send(c, method, args);
			}
		}

		static void Guard(Action action)
		{
			try { action(); }
			catch (Exception e)
			{
				if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
				Exceptions.Add(e);
				Console.Error.WriteLine("Exception: " + e);
			}
		}
		#endregion

		#region Coroutines and Invoke
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { m_owner = owner, m_frame = Time.frameCount };
			co.m_routine.Push(routine);
			s_coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			while (true)
			{
				IEnumerator top = co.m_routine.Peek();
				bool more = false;
				Guard(() => more = top.MoveNext());
				if (!more)
				{
					co.m_routine.Pop();
					if (co.m_routine.Count == 0) { co.m_done = true; s_coroutines.Remove(co); return; }
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator) { co.m_routine.Push((IEnumerator)current); continue; }
				co.m_waiting = current;
				co.m_frame = Time.frameCount;
				if (current is WaitForSeconds) co.m_resume_at = Time.time + ((WaitForSeconds)current).m_seconds;
				return;
			}
		}

		static bool Ready(Coroutine co)
		{
			object w = co.m_waiting;
			if (co.m_frame >= Time.frameCount) return false;
			if (w is WaitForSeconds) return Time.time >= co.m_resume_at;
			if (w is Coroutine) return ((Coroutine)w).m_done;
			if (w is WWW) { ((WWW)w).Wait(); return true; }
			return true;
		}

		static void Coroutines()
		{
			foreach (Coroutine co in new List<Coroutine>(s_coroutines))
			{
				if (!s_coroutines.Contains(co) || co.m_owner.m_destroyed) continue;
				if (Ready(co)) Advance(co);
			}
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			s_invokes.Add(new Invocation { owner = owner, method = method, at = Time.time + time, repeat = repeat });
		}

		static void Invokes()
		{
			foreach (Invocation i in new List<Invocation>(s_invokes))
			{
				if (i.at > Time.time || !s_invokes.Contains(i)) continue;
				if (i.repeat > 0) i.at += i.repeat; else s_invokes.Remove(i);
				Send(i.owner, i.method);
			}
		}
		#endregion

		#region Input and triggers
		static void MouseTap(Vector2 screen)
		{
			Camera cam = Camera.main;
			if (cam == null) return;
			Vector3 world = cam.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0));
			Collider2D hit = null;
			foreach (Collider2D c in Physics2D.Colliders())
			{
				if (c.Contains(world) && (hit == null || c.transform.position.z <= hit.transform.position.z)) hit = c;
			}
			if (hit == null) return;
			GameObject go = hit.gameObject;
			// Down and Up reach the hit object in the same frame, and OnMouseUpAsButton is never
			// sent. In Unity, OnMouseUp waits for the press to be released, and OnMouseUpAsButton
			// follows it.
			SendMessage(go, "OnMouseDown");
			SendMessage(go, "OnMouseUp");
		}

		/// <summary>Enter and exit messages for trigger pairs, at least one with a body, as the 2D engine sends them.</summary>
		static void Triggers()
		{
			// Only enter and exit messages are sent. Unity also sends OnTriggerStay2D for each
			// pair that is still touching on every physics step.
			List<Collider2D> colliders = Physics2D.Colliders();
			HashSet<long> now = new HashSet<long>();
			List<Collider2D[]> entered = new List<Collider2D[]>();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider2D a = colliders[i], b = colliders[j];
					if (a.gameObject == b.gameObject || (a.attachedRigidbody == null && b.attachedRigidbody == null)) continue;
					if (!a.Overlaps(b)) continue;
					long key = PairKey(a, b);
					now.Add(key);
					if (!s_touching.Contains(key)) entered.Add(new[] { a, b });
				}
			}
			List<Collider2D[]> exited = new List<Collider2D[]>();
			foreach (Collider2D a in colliders)
			{
				foreach (Collider2D b in colliders)
				{
					long key = PairKey(a, b);
					if (a.m_id < b.m_id && s_touching.Contains(key) && !now.Contains(key)) exited.Add(new[] { a, b });
				}
			}
			s_touching.Clear();
			s_touching.UnionWith(now);
			foreach (Collider2D[] p in entered)
			{
				SendMessage(p[0].gameObject, "OnTriggerEnter2D", p[1]);
				SendMessage(p[1].gameObject, "OnTriggerEnter2D", p[0]);
			}
			foreach (Collider2D[] p in exited)
			{
				SendMessage(p[0].gameObject, "OnTriggerExit2D", p[1]);
				SendMessage(p[1].gameObject, "OnTriggerExit2D", p[0]);
			}
		}

		static long PairKey(Collider2D a, Collider2D b)
		{
			long x = a.m_id, y = b.m_id;
			return x < y ? (x << 32) ^ y : (y << 32) ^ x;
		}
		#endregion

		#region Instantiate
		internal static Object Clone(Object original, Tuple<Vector3, Quaternion> place)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			bool prefab = s_building_prefab;
			List<GameObject> building = s_building;
			s_building_prefab = false;
			s_building = new List<GameObject>();
			GameObject copy;
			try
			{
				copy = CopyTree(source, null, map);
				foreach (KeyValuePair<Object, Object> pair in map) CopyFields(pair.Key, pair.Value, map);
			}
			finally { s_building_prefab = prefab; s_building = building; }
			if (building != null) building.AddRange(map.Values.OfType<GameObject>());
			copy.name = source.name + "(Clone)";
			if (source.transform.parent != null)
			{
				copy.transform.position = source.transform.position;
				copy.transform.rotation = source.transform.rotation;
				copy.transform.localScale = source.transform.lossyScale;
			}
			if (place != null)
			{
				copy.transform.position = place.Item1;
				copy.transform.rotation = place.Item2;
			}
			if (building == null && copy.activeInHierarchy) Activate(copy);
			return original is GameObject ? (Object)copy : map[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.tag = source.tag;
			copy.m_active = source.m_active;
			map[source] = copy;
			map[source.transform] = copy.transform;
			if (parent != null) { copy.transform.m_parent = parent; parent.m_children.Add(copy.transform); }
			foreach (Component c in source.m_components)
			{
				if (c is Transform) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.m_game_object = copy;
				copy.m_components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in source.transform) CopyTree(child.gameObject, copy.transform, map);
			return copy;
		}

		/// <summary>The engine's own fields all copy; the game's copy when public or [SerializeField], as serialization does.</summary>
		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			if (from is GameObject) return;
			for (Type t = from.GetType(); t != typeof(Object) && t != null; t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			if ((object)o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			Array array = value as Array;
			if (array != null)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			if (value is IList && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in (IList)value) copy.Add(Remap(item, map));
				return copy;
			}
			// A generic dictionary field gives the clone a new dictionary holding the same
			// entries. Unity's serialization skips dictionaries, so a Unity clone keeps whatever
			// its field initializer made.
			if (value is IDictionary && value.GetType().IsGenericType) return Activator.CreateInstance(value.GetType(), value);
			// Any other reference is shared by the original and the clone here, including an
			// instance of a plain [Serializable] class. Unity's serialization gives the clone its
			// own copy of such an instance.
			return value;
		}
		#endregion
	}

	static class ObjectExtensions
	{
		public static IEnumerable<T> OfType<T>(this IEnumerable<Object> items) where T : Object
		{
			foreach (Object o in items) if (o is T) yield return (T)o;
		}
	}
}
