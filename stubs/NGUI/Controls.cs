// Stand-in for the NGUI interface library: the controls (UISlider, UIButton, UIEventListener), EventDelegate and NGUITools.AddChild.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A call to a method. Instantiate rebinds a copy to the copied component when the method's object lay in the copied hierarchy.
/// </summary>
public class EventDelegate : ICopyRemap {
	public delegate void Callback();

	readonly Callback callback;

	public EventDelegate(Callback call) {
		callback = call;
	}

	/// <summary>
	/// Calls the method, unless its object has been destroyed.
	/// </summary>
	public void Execute() {
		UnityEngine.Object target = callback.Target as UnityEngine.Object;
		if ((object)target == null || target)
			callback();
	}

	public static void Execute(List<EventDelegate> list) {
		foreach (EventDelegate d in list.ToArray())
			d.Execute();
	}

	public object CopyRemapped(System.Func<UnityEngine.Object, UnityEngine.Object> map) {
		UnityEngine.Object target = callback.Target as UnityEngine.Object;
		UnityEngine.Object copy = (object)target == null ? null : map(target);
		return ReferenceEquals(copy, target) ? this : new EventDelegate((Callback)System.Delegate.CreateDelegate(typeof(Callback), copy, callback.Method));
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
	}
}
