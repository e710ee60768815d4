// Stand-in for the Unity engine: the frame loop, the life cycle messages, Invoke, coroutines, destroys, copies and level loads.
// The host (example/ or a test) drives it: SceneBuilder builds each level's objects, RunFrame runs one frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	/// <summary>
	/// Runs the engine's per-frame work over static lists of scene roots, behaviours, pending
	/// Invokes, coroutines and delayed destroys. RunFrame advances the clock by a fixed 0.02 s and
	/// sends Start once to each new behaviour. It then sends FixedUpdate, Update and LateUpdate,
	/// runs due Invokes, ready coroutines and due destroys, and finally any requested level load.
	/// Instantiate copies a tree through a map from originals to copies. Unlike Unity, FixedUpdate
	/// runs exactly once per frame rather than on its own timestep.
	/// </summary>
	public sealed class Coroutine {
		internal MonoBehaviour owner;
		internal string methodName;
		internal readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();
		internal object waitFor;
		internal int frameYielded;
		internal double resumeAt;
		internal bool done;
	}

	public static class EngineHost {
		/// <summary>
		/// Builds the objects that the scene of a level id holds; set by the host.
		/// </summary>
		public static Action<int> SceneBuilder;

		/// <summary>
		/// Raised at the start of each frame, after the pending Starts: touches are handed out here.
		/// </summary>
		public static event Action FrameStart;

		/// <summary>
		/// While true, new GameObjects are prefab assets: outside the scene, with no life cycle.
		/// </summary>
		public static bool BuildingPrefabs;

		public const float FrameTime = 0.02f;

		static readonly List<GameObject> roots = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, double>> toDestroy = new List<KeyValuePair<Object, double>>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static int levelToLoad = -1;
		static bool loading;
		internal static double now;
		internal static int frameCount;

		class Invocation {
			public MonoBehaviour target;
			public string method;
			public double due;
		}

		public static IEnumerable<GameObject> Roots {
			get { return roots.Where(r => !r.destroyed).ToArray(); }
		}

		/// <summary>
		/// Forgets every object, call and timer, and puts the time back to 0 (tests start each game afresh).
		/// </summary>
		public static void Reset() {
			foreach (GameObject r in roots.ToArray())
				Walk(r, go => { go.destroyed = true; go.components.ForEach(c => c.destroyed = true); });
			roots.Clear();
			behaviours.Clear();
			invokes.Clear();
			coroutines.Clear();
			toDestroy.Clear();
			levelToLoad = -1;
			now = 0;
			frameCount = 0;
			Time.timeScale = 1;
			Input.Reset();
		}

		public static void RunSeconds(float seconds) {
			for (int i = 0; i < Math.Round(seconds / FrameTime); i++)
				RunFrame();
		}

		public static void RunFrame() {
			now += FrameTime;
			frameCount++;
			Input.NewFrame();
			foreach (MonoBehaviour b in Running(false))
				if (!b.started) {
					b.started = true;
					Call(b, "Start");
				}
			if (FrameStart != null)
				FrameStart();
			foreach (string message in new[] { "FixedUpdate", "Update", "LateUpdate" })
				foreach (MonoBehaviour b in Running(true))
					Call(b, message);
			foreach (Invocation i in invokes.ToArray())
				if (i.due <= now + 1e-6 && invokes.Contains(i)) {
					invokes.Remove(i);
					if (!i.target.destroyed)
						Call(i.target, i.method);
				}
			foreach (Coroutine c in coroutines.ToArray())
				if (Ready(c))
					Step(c);
			coroutines.RemoveAll(c => c.done);
			foreach (KeyValuePair<Object, double> d in toDestroy.ToArray())
				if (d.Value <= now + 1e-6) {
					toDestroy.Remove(d);
					DestroyNow(d.Key);
				}
			if (levelToLoad >= 0)
				Load();
		}

		static IEnumerable<MonoBehaviour> Running(bool started) {
			return behaviours.ToArray().Where(b => b.started == started && !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy);
		}

		internal static void LoadLevel(int level) {
			levelToLoad = level;
		}

		static void Load() {
			int level = levelToLoad;
			levelToLoad = -1;
			foreach (GameObject r in roots.ToArray())
				if (!r.keep)
					DestroyNow(r);
			Application.loadedLevel = level;
			int first = roots.Count;
			loading = true;
			SceneBuilder(level);
			loading = false;
			foreach (GameObject r in roots.Skip(first).ToArray())
				Walk(r, go => { if (go.activeInHierarchy) Wake(go); });
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (!b.destroyed && b.awoken && b.gameObject.activeInHierarchy)
					Call(b, "OnLevelWasLoaded", level, true);
		}

		// ---- objects ----

		internal static void Created(GameObject go) {
			if (!go.prefab)
				roots.Add(go);
		}

		internal static void AddRoot(GameObject go) {
			if (go.live && !roots.Contains(go))
				roots.Add(go);
		}

		internal static void RemoveRoot(GameObject go) {
			roots.Remove(go);
		}

		internal static void Walk(GameObject go, Action<GameObject> action) {
			action(go);
			foreach (Transform child in go.transform.children.ToArray())
				Walk(child.gameObject, action);
		}

		internal static bool PathEndsWith(GameObject go, string[] path) {
			Transform t = go.transform;
			for (int i = path.Length - 1; i >= 0; i--, t = t.parent)
				if (t == null || t.name != path[i])
					return false;
			return true;
		}

		/// <summary>
		/// The live objects of the scene, each root followed by its descendants in order.
		/// </summary>
		internal static List<GameObject> SceneObjects() {
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject r in Roots)
				Walk(r, found.Add);
			return found;
		}

		internal static IEnumerable<Object> FindAll(Type type) {
			return SceneObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.components.Where(c => !c.destroyed && type.IsInstanceOfType(c))).ToArray();
		}

		internal static void ComponentAdded(Component c) {
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || !c.gameObject.live)
				return;
			behaviours.Add(b);
			if (!loading && c.gameObject.live && c.gameObject.activeInHierarchy)
				Wake(b);
		}

		static void Wake(GameObject go) {
			foreach (Component c in go.components.ToArray()) {
				if (go.destroyed || !go.activeInHierarchy)
					return;
				if (c is MonoBehaviour && !c.destroyed)
					Wake((MonoBehaviour)c);
			}
		}

		static void Wake(MonoBehaviour b) {
			if (!b.awoken) {
				b.awoken = true;
				Call(b, "Awake");
				if (!b.destroyed && b.enabled && b.gameObject.activeInHierarchy)
					Call(b, "OnEnable");
			}
			else if (b.enabled)
				Call(b, "OnEnable");
		}

		internal static void ActivationChanged(GameObject go, bool was) {
			if (!go.live || loading || was == go.activeInHierarchy)
				return;
			bool now = go.activeInHierarchy;
			Walk(go, o => {
				if (o.activeSelf && !o.destroyed && o.activeInHierarchy == now)
					foreach (MonoBehaviour b in o.components.OfType<MonoBehaviour>().ToArray())
						if (now)
							Wake(b);
						else if (b.awoken && b.enabled)
							Call(b, "OnDisable");
			});
		}

		internal static void EnabledChanged(Behaviour b) {
			MonoBehaviour m = b as MonoBehaviour;
			if (m == null || !m.awoken || m.destroyed || !m.gameObject.activeInHierarchy)
				return;
			Call(m, m.enabled ? "OnEnable" : "OnDisable");
		}

		internal static void DestroyLater(Object obj, float delay) {
			if ((object)obj != null)
				toDestroy.Add(new KeyValuePair<Object, double>(obj, now + delay));
		}

		internal static void DestroyNow(Object obj) {
			if ((object)obj == null || obj.destroyed)
				return;
			GameObject go = obj as GameObject;
			if (go == null) {
				Component c = (Component)obj;
				// Unlike Unity, which refuses to destroy a Transform and logs an error, this stub
				// destroys the whole GameObject.
				if (c is Transform) {
					DestroyNow(c.gameObject);
					return;
				}
				Dispose(c);
				if (c.gameObject != null)
					c.gameObject.components.Remove(c);
				return;
			}
			if (go.transform.parent != null)
				go.transform.parent.children.Remove(go.transform);
			roots.Remove(go);
			Walk(go, o => {
				foreach (Component c in o.components.ToArray())
					Dispose(c);
				o.destroyed = true;
			});
		}

		static void Dispose(Component c) {
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && b.awoken && !b.destroyed) {
				if (b.enabled && b.gameObject.activeInHierarchy)
					Call(b, "OnDisable");
				Call(b, "OnDestroy");
			}
			c.destroyed = true;
			if (b != null) {
				behaviours.Remove(b);
				invokes.RemoveAll(i => i.target == (object)b);
				coroutines.ForEach(co => co.done |= co.owner == (object)b);
			}
		}

		/// <summary>
		/// Instantiate: copies a GameObject with its children and components; references into the original point into the copy.
		/// </summary>
		internal static Object Copy(Object original) {
			Component comp = original as Component;
			// An original that is neither a GameObject nor a Component fails this cast with
			// InvalidCastException here, while Unity can instantiate any Object, such as a
			// material.
			GameObject source = comp != null ? comp.gameObject : (GameObject)original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			bool building = BuildingPrefabs;
			BuildingPrefabs = true;
			GameObject copy = CopyTree(source, map);
			BuildingPrefabs = building;
			copy.name = source.name + "(Clone)";
			Func<Object, Object> remap = o => o != null && map.ContainsKey(o) ? map[o] : o;
			foreach (KeyValuePair<Object, Object> pair in map.ToArray())
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields(pair.Key, pair.Value, remap);
			copy.prefab = building;
			if (!building) {
				Walk(copy, go => go.prefab = false);
				roots.Add(copy);
				Walk(copy, go => { if (go.activeInHierarchy && !loading) Wake(go); });
			}
			return comp != null ? map[comp] : copy;
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map) {
			GameObject copy = new GameObject(source.name);
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.SetActive(source.activeSelf);
			foreach (Component c in source.components)
				if (!(c is Transform) && !c.destroyed) {
					Component n = (Component)Activator.CreateInstance(c.GetType(), true);
					n.gameObject = copy;
					copy.components.Add(n);
					if (n is MonoBehaviour)
						behaviours.Add((MonoBehaviour)n);
					map[c] = n;
				}
			foreach (Transform child in source.transform.children)
				CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localScale = source.transform.localScale;
			copy.transform.localRotation = source.transform.localRotation;
			return copy;
		}

		static void CopyFields(Object from, Object to, Func<Object, Object> map) {
			// Every instance field is copied, private and non-serialized ones included, while
			// Unity's Instantiate copies only serialized fields and leaves the rest at their
			// defaults.
			for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
				if (t != typeof(MonoBehaviour))
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		static object CopyValue(object value, Func<Object, Object> map) {
			if (value is Object)
				return map((Object)value);
			if (value is ICopyRemap)
				return ((ICopyRemap)value).CopyRemapped(map);
			if (value is Array) {
				Array a = (Array)((Array)value).Clone();
				for (int i = 0; i < a.Length; i++)
					a.SetValue(CopyValue(a.GetValue(i), map), i);
				return a;
			}
			if (value is IList && value.GetType().IsGenericType) {
				IList list = (IList)Activator.CreateInstance(value.GetType());
				foreach (object o in (IList)value)
					list.Add(CopyValue(o, map));
				return list;
			}
			// Other references, such as plain class instances or dictionaries, are shared with the
			// original here, whereas Unity gives the copy its own instances of serializable
			// classes.
			return value;
		}

		// ---- messages ----

		internal static MethodInfo Method(Type type, string name, bool withValue) {
			string key = type.FullName + "." + name + withValue;
			MethodInfo found;
			if (methods.TryGetValue(key, out found))
				return found;
			for (Type t = type; t != null && found == null; t = t.BaseType) {
				MethodInfo[] candidates = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == name && m.GetParameters().Length <= 1).ToArray();
				found = candidates.FirstOrDefault(m => m.GetParameters().Length == (withValue ? 1 : 0)) ?? candidates.FirstOrDefault(m => m.GetParameters().Length == 0);
			}
			methods[key] = found;
			return found;
		}

		/// <summary>
		/// Calls a message on a behaviour, private or inherited; a method without parameter also takes a message that carries one.
		/// Returns whether a method was found. An exception is logged, as Unity does, and the frame goes on.
		/// </summary>
		internal static bool Call(Component target, string name, object value = null, bool withValue = false) {
			MethodInfo m = Method(target.GetType(), name, withValue);
			if (m == null)
				return false;
			try {
				m.Invoke(target, m.GetParameters().Length == 1 ? new[] { value } : null);
			}
			catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour target, string method, float time) {
			invokes.Add(new Invocation { target = target, method = method, due = now + time });
		}

		internal static void CancelInvoke(MonoBehaviour target, string method) {
			invokes.RemoveAll(i => i.target == (object)target && (method == null || i.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour target, string method) {
			return invokes.Any(i => i.target == (object)target && i.method == method);
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
			Coroutine c = new Coroutine { owner = owner, methodName = methodName };
			c.routines.Push(routine);
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName) {
			foreach (Coroutine c in coroutines)
				if (c.owner == (object)owner && (methodName == null || c.methodName == methodName))
					c.done = true;
		}

		static bool Ready(Coroutine c) {
			if (c.done)
				return false;
			if (c.owner.destroyed || (c.owner.gameObject != null && !c.owner.gameObject.activeInHierarchy)) {
				c.done = true;
				return false;
			}
			if (c.frameYielded >= frameCount)
				return false;
			if (c.waitFor is WWW)
				return ((WWW)c.waitFor).isDone;
			if (c.waitFor is Coroutine)
				return ((Coroutine)c.waitFor).done;
			return c.resumeAt <= now + 1e-6;
		}

		static void Step(Coroutine c) {
			while (c.routines.Count > 0) {
				IEnumerator routine = c.routines.Peek();
				bool more;
				try {
					more = routine.MoveNext();
				}
				catch (Exception e) {
					Debug.LogException(e);
					more = false;
					c.routines.Clear();
				}
				if (!more) {
					if (c.routines.Count > 0)
						c.routines.Pop();
					continue;
				}
				object current = routine.Current;
				if (current is IEnumerator) {
					c.routines.Push((IEnumerator)current);
					continue;
				}
				// Any value other than a nested IEnumerator, a WWW, a Coroutine or WaitForSeconds
				// resumes on the next frame's coroutine pass. WaitForSeconds counts unscaled time
				// here, while Unity scales it by Time.timeScale.
				c.waitFor = current;
				c.frameYielded = frameCount;
				c.resumeAt = current is WaitForSeconds ? now + ((WaitForSeconds)current).seconds : 0;
				return;
			}
			c.done = true;
		}
	}
}
