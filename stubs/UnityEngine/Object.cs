// Stand-in for the Unity engine: objects, game objects, components, behaviours and transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	/// <summary>
	/// A value that Instantiate copies through this hook, so that what points into the copied hierarchy points into the copy.
	/// </summary>
	public interface ICopyRemap {
		/// <summary>
		/// Imitates Unity's object model: Object with its null-like destroyed state, GameObject
		/// with components and an active flag, Behaviour, MonoBehaviour and Transform. Each
		/// forwards life cycle changes, destroys, copies, Invokes and coroutines to EngineHost.
		/// </summary>
		object CopyRemapped(Func<Object, Object> map);
	}

	public class Object {
		string m_name = string.Empty;
		internal bool destroyed;

		public virtual string name {
			get { return m_name; }
			set { m_name = value; }
		}

		static bool IsNull(Object o) {
			return (object)o == null || o.destroyed;
		}

		public static implicit operator bool(Object o) {
			return !IsNull(o);
		}

		public static bool operator ==(Object a, Object b) {
			if (IsNull(a) || IsNull(b))
				return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		public override bool Equals(object o) {
			return o is Object ? this == (Object)o : base.Equals(o);
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		public override string ToString() {
			return name + " (" + GetType().Name + ")";
		}

		public static void Destroy(Object obj, float t = 0) {
			EngineHost.DestroyLater(obj, t);
		}

		public static void DestroyImmediate(Object obj) {
			EngineHost.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject ?? ((Component)target).gameObject;
			// Unity accepts only a root object or a component on one, and otherwise warns and
			// keeps nothing; this stub instead marks the root of any object it is given.
			go.transform.root.gameObject.keep = true;
		}

		public static Object Instantiate(Object original) {
			return EngineHost.Copy(original);
		}

		public static T FindObjectOfType<T>() where T : Object {
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type) {
			return EngineHost.FindAll(type).FirstOrDefault();
		}

		public static T[] FindObjectsOfType<T>() where T : Object {
			return EngineHost.FindAll(typeof(T)).Cast<T>().ToArray();
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool prefab;
		internal bool keep;
		bool m_active = true;
		readonly Transform m_transform;

		public GameObject() : this("New Game Object") {
		}

		public GameObject(string name) {
			this.name = name;
			prefab = EngineHost.BuildingPrefabs;
			m_transform = new Transform();
			m_transform.gameObject = this;
			components.Add(m_transform);
			EngineHost.Created(this);
		}

		public Transform transform {
			get { return m_transform; }
		}

		public GameObject gameObject {
			get { return this; }
		}

		/// <summary>
		/// In a scene, not destroyed and not a prefab asset.
		/// </summary>
		internal bool live {
			get { return !destroyed && !prefab; }
		}

		public bool activeSelf {
			get { return m_active; }
		}

		public bool activeInHierarchy {
			get { return m_active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value) {
			if (m_active == value)
				return;
			bool was = activeInHierarchy;
			m_active = value;
			EngineHost.ActivationChanged(this, was);
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type) {
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null)
					AddComponent(r.m_Type0);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			EngineHost.ComponentAdded(c);
			return c;
		}

		public Component GetComponent(Type type) {
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T GetComponent<T>() where T : Component {
			return (T)GetComponent(typeof(T));
		}

		public T[] GetComponents<T>() where T : Component {
			return components.Where(c => !c.destroyed).OfType<T>().ToArray();
		}

		/// <summary>
		/// The first T of this object or its active descendants.
		/// </summary>
		public T GetComponentInChildren<T>() where T : Component {
			List<T> found = new List<T>();
			EngineHost.Walk(this, go => {
				if (go.activeInHierarchy)
					found.AddRange(go.GetComponents<T>());
			});
			return found.FirstOrDefault();
		}

		public Renderer renderer {
			get { return GetComponent<Renderer>(); }
		}

		public Collider collider {
			get { return GetComponent<Collider>(); }
		}

		/// <summary>
		/// Finds an active object of the scene by name, or by a path of names a/b/c.
		/// </summary>
		public static GameObject Find(string name) {
			string[] path = name.Trim('/').Split('/');
			return EngineHost.SceneObjects().FirstOrDefault(go => go.activeInHierarchy && EngineHost.PathEndsWith(go, path));
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			int received = 0;
			if (activeInHierarchy && !destroyed)
				foreach (Component c in components.ToArray())
					if (c is MonoBehaviour && !c.destroyed && EngineHost.Call(c, methodName, value, value != null))
						received++;
			if (received == 0 && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}

	public class Component : Object {
		GameObject m_gameObject;

		public GameObject gameObject {
			get { return m_gameObject; }
			internal set { m_gameObject = value; }
		}

		public Transform transform {
			get { return m_gameObject == null ? null : m_gameObject.transform; }
		}

		public override string name {
			get { return m_gameObject == null ? base.name : m_gameObject.name; }
			set {
				if (m_gameObject == null)
					base.name = value;
				else
					m_gameObject.name = value;
			}
		}

		public T GetComponent<T>() where T : Component {
			return gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>() where T : Component {
			return gameObject.GetComponentInChildren<T>();
		}

		public Renderer renderer {
			get { return gameObject.renderer; }
		}

		public Collider collider {
			get { return gameObject.collider; }
		}	}

	public class Behaviour : Component {
		bool m_enabled = true;

		public bool enabled {
			get { return m_enabled; }
			set {
				if (m_enabled == value)
					return;
				m_enabled = value;
				EngineHost.EnabledChanged(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken;
		internal bool started;

		public void Invoke(string methodName, float time) {
			EngineHost.AddInvoke(this, methodName, time);
		}

		public void CancelInvoke() {
			EngineHost.CancelInvoke(this, null);
		}

		public void CancelInvoke(string methodName) {
			EngineHost.CancelInvoke(this, methodName);
		}

		public bool IsInvoking(string methodName) {
			return EngineHost.IsInvoking(this, methodName);
		}

		public Coroutine StartCoroutine(IEnumerator routine) {
			return EngineHost.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName) {
			// A name with no such method makes this throw NullReferenceException, where Unity logs
			// that the coroutine couldn't be started.
			IEnumerator routine = (IEnumerator)EngineHost.Method(GetType(), methodName, false).Invoke(this, null);
			return EngineHost.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(string methodName) {
			EngineHost.StopCoroutines(this, methodName);
		}

	}

	public class Transform : Component, IEnumerable {
		Transform m_parent;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;

		public Transform parent {
			get { return m_parent; }
			set { SetParent(value); }
		}

		public void SetParent(Transform newParent, bool worldPositionStays = true) {
			Vector3 world = position;
			bool was = gameObject.activeInHierarchy;
			if (m_parent != null)
				m_parent.children.Remove(this);
			else
				EngineHost.RemoveRoot(gameObject);
			m_parent = newParent;
			if (newParent != null)
				newParent.children.Add(this);
			else
				EngineHost.AddRoot(gameObject);
			if (worldPositionStays)
				position = world;
			EngineHost.ActivationChanged(gameObject, was);
		}

		public Transform root {
			get { return m_parent == null ? this : m_parent.root; }
		}

		public int childCount {
			get { return children.Count; }
		}

		public Transform GetChild(int index) {
			return children[index];
		}

		/// <summary>
		/// A child by name, or a descendant by a path of names a/b/c.
		/// </summary>
		public Transform Find(string name) {
			Transform t = this;
			foreach (string part in name.Split('/')) {
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null)
					return null;
			}
			return t;
		}

		public Transform FindChild(string name) {
			return Find(name);
		}

		public IEnumerator GetEnumerator() {
			return children.ToArray().GetEnumerator();
		}

		/// <summary>
		/// World position: the parents' positions added up (the stand-in draws nothing, so scale and rotation are left out).
		/// </summary>
		public Vector3 position {
			get { return m_parent == null ? localPosition : m_parent.position + localPosition; }
			set { localPosition = m_parent == null ? value : value - m_parent.position; }
		}

		public Quaternion rotation {
			// Returns the local rotation with the parents' rotations left out, unlike Unity's
			// world rotation.
			get { return localRotation; }
			set { localRotation = value; }
		}
	}

	public enum SendMessageOptions {
		RequireReceiver,
		DontRequireReceiver
	}
}
