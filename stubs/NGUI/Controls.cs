// Stand-in for the NGUI interface library: the controls (UISlider, UIButton, UIEventListener), EventDelegate and NGUITools.AddChild.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A call to a method, kept with its target. A copy made by Instantiate calls the copy's component when the target lay in the copied hierarchy.
/// </summary>
public class EventDelegate : ICopyRemap {
	public delegate void Callback();

	readonly object mTarget;
	readonly MethodInfo mMethod;
	readonly Callback mCallback;

	public EventDelegate(Callback call) {
		mCallback = call;
		mTarget = call.Target;
		mMethod = call.Method;
	}

	public EventDelegate(MonoBehaviour target, string methodName) : this(target, Find(target, methodName)) {
	}

	EventDelegate(object target, MethodInfo method) {
		mTarget = target;
		mMethod = method;
		if (method == null)
			Debug.LogError("EventDelegate: no method to call on " + target);
		else
			mCallback = (Callback)System.Delegate.CreateDelegate(typeof(Callback), target, method);
	}

	static MethodInfo Find(MonoBehaviour target, string methodName) {
		for (System.Type t = target.GetType(); t != null; t = t.BaseType) {
			MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
			if (m != null)
				return m;
		}
		return null;
	}

	public object target {
		get { return mTarget; }
	}

	public string methodName {
		get { return mMethod != null ? mMethod.Name : null; }
	}

	/// <summary>
	/// Calls the method, unless its target has been destroyed.
	/// </summary>
	public void Execute() {
		UnityEngine.Object o = mTarget as UnityEngine.Object;
		if (mCallback == null || ((object)o != null && o == null))
			return;
		mCallback();
	}

	public static void Execute(List<EventDelegate> list) {
		if (list == null)
			return;
		for (int i = 0; i < list.Count; i++)
			if (list[i] != null)
				list[i].Execute();
	}

	public object CopyRemapped(System.Func<UnityEngine.Object, UnityEngine.Object> map) {
		UnityEngine.Object o = mTarget as UnityEngine.Object;
		if ((object)o == null || mMethod == null)
			return this;
		UnityEngine.Object n = map(o);
		if ((object)n == null || ReferenceEquals(n, o))
			return this;
		return new EventDelegate(n, mMethod);
	}

	public override bool Equals(object obj) {
		EventDelegate d = obj as EventDelegate;
		return d != null && ReferenceEquals(d.mTarget, mTarget) && d.mMethod == mMethod;
	}

	public override int GetHashCode() {
		return mMethod != null ? mMethod.GetHashCode() : 0;
	}
}

public class UISlider : MonoBehaviour {
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] float mValue = 1f;

	/// <summary>
	/// 0 to 1; a new value runs onChange.
	/// </summary>
	public float value {
		get { return mValue; }
		set {
			float v = Mathf.Clamp01(value);
			if (v == mValue)
				return;
			mValue = v;
			EventDelegate.Execute(onChange);
		}
	}
}

public class UIButton : MonoBehaviour {
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public string hoverSprite;
	[SerializeField] string mNormalSprite;
	[SerializeField] string mPressedSprite;
	bool mPressed;

	/// <summary>
	/// The sprite that the UISprite of this object shows while it is not held.
	/// </summary>
	public string normalSprite {
		get { return mNormalSprite; }
		set {
			mNormalSprite = value;
			ShowState();
		}
	}

	/// <summary>
	/// The sprite shown while the button is held.
	/// </summary>
	public string pressedSprite {
		get { return mPressedSprite; }
		set {
			mPressedSprite = value;
			ShowState();
		}
	}

	/// <summary>
	/// Whether the button takes touches: set false, its collider goes off.
	/// </summary>
	public bool isEnabled {
		get {
			Collider c = collider;
			return enabled && c != null && c.enabled;
		}
		set {
			Collider c = collider;
			if (c != null)
				c.enabled = value;
			else
				enabled = value;
			if (!value)
				mPressed = false;
			ShowState();
		}
	}

	void ShowState() {
		UISprite sprite = GetComponent<UISprite>();
		string name = mPressed ? mPressedSprite : mNormalSprite;
		if (sprite != null && !string.IsNullOrEmpty(name))
			sprite.spriteName = name;
	}

	void OnPress(bool pressed) {
		if (!isEnabled)
			return;
		mPressed = pressed;
		ShowState();
	}

	void OnClick() {
		if (isEnabled)
			EventDelegate.Execute(onClick);
	}
}

public class UIEventListener : MonoBehaviour {
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);

	public VoidDelegate onClick;
	public BoolDelegate onPress;

	public static UIEventListener Get(GameObject go) {
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null)
			listener = go.AddComponent<UIEventListener>();
		return listener;
	}

	void OnClick() {
		if (onClick != null)
			onClick(gameObject);
	}

	void OnPress(bool isPressed) {
		if (onPress != null)
			onPress(gameObject, isPressed);
	}
}

public static class NGUITools {
	/// <summary>
	/// A copy of the prefab under the parent, at its origin, keeping the prefab's name.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab) {
		GameObject go = (GameObject)Object.Instantiate(prefab);
		go.name = prefab.name;
		Place(parent, go);
		return go;
	}

	public static GameObject AddChild(GameObject parent) {
		GameObject go = new GameObject();
		Place(parent, go);
		return go;
	}

	/// <summary>
	/// A new child named after the type (less NGUI's "UI"), the component added once it is parented.
	/// </summary>
	public static T AddChild<T>(GameObject parent) where T : Component {
		GameObject go = AddChild(parent);
		string name = typeof(T).Name;
		go.name = name.StartsWith("UI") ? name.Substring(2) : name;
		return go.AddComponent<T>();
	}

	static void Place(GameObject parent, GameObject go) {
		if (parent == null)
			return;
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}
}
