// Stand-in for the NGUI interface library: its touch handling (presses and releases handed out at a frame's start) and, in place of the renderer, a text print of the screen.
// For the host (the start and the tests), not for game code.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

public static class NGUIHost {
	static readonly List<System.Action> pending = new List<System.Action>();
	static GameObject pressed;

	static NGUIHost() {
		EngineHost.FrameStart += HandOut;
	}

	static void HandOut() {
		System.Action[] events = pending.ToArray();
		pending.Clear();
		foreach (System.Action e in events)
			e();
	}

	static bool Touchable(GameObject go) {
		if (go == null || !go.activeInHierarchy)
			return false;
		Collider c = go.GetComponent<Collider>();
		return c != null && c.enabled;
	}

	/// <summary>
	/// Puts a finger on the object: it is hit only when it is alive, active and has an enabled collider.
	/// The mouse button is held from the next frame, whose start sends OnPress(true) then OnHover(true) to the object.
	/// </summary>
	public static bool Press(GameObject go) {
		if (!Touchable(go)) {
			Debug.Log("nothing to press at " + ((object)go == null ? "null" : go.name));
			return false;
		}
		Input.SetMouseButton(true);
		pressed = go;
		pending.Add(() => {
			go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
		});
		return true;
	}

	/// <summary>
	/// Lifts the finger: the next frame's start sends OnPress(false) to the pressed object, then OnClick while it can still be hit.
	/// </summary>
	public static void Release() {
		Input.SetMouseButton(false);
		GameObject go = pressed;
		pressed = null;
		if ((object)go == null)
			return;
		pending.Add(() => {
			if (go != null)
				go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			if (Touchable(go))
				go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
		});
	}

	static string PathOf(Transform t) {
		return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
	}

	/// <summary>
	/// The first active scene object whose path ends with the given a/b/c path, one with an enabled collider first; null when none.
	/// </summary>
	public static GameObject Find(string path) {
		string[] wanted = path.Trim('/').Split('/');
		List<GameObject> found = EngineHost.SceneObjects().FindAll(go => go.activeInHierarchy && EngineHost.PathEndsWith(go, wanted));
		return found.Find(Touchable) ?? found.FirstOrDefault();
	}

	/// <summary>
	/// What is on show, one line each: every visible widget on the screen (path, label/sprite/texture, fill, alpha, colour, world position), every active slider, then every playing sound.
	/// </summary>
	public static string Screen() {
		StringBuilder sb = new StringBuilder();
		foreach (GameObject go in EngineHost.SceneObjects()) {
			if (!go.activeInHierarchy)
				continue;
			foreach (UIWidget w in go.GetComponents<UIWidget>())
				if (w.enabled)
					WidgetLine(sb, w);
			foreach (UISlider s in go.GetComponents<UISlider>())
				if (s.enabled)
					sb.Append(PathOf(go.transform)).Append(" slider ").Append(F(s.value)).Append('\n');
		}
		foreach (AudioSource a in Object.FindObjectsOfType<AudioSource>())
			if (a.isPlaying && a.clip != null)
				sb.Append("sound ").Append(a.clip.name).Append(" volume ").Append(F(a.volume)).Append(a.loop ? " loop" : "").Append(a.mute ? " mute" : "").Append('\n');
		return sb.ToString();
	}

	static void WidgetLine(StringBuilder sb, UIWidget w) {
		string what;
		if (w is UILabel)
			what = "label \"" + ((UILabel)w).text + "\"";
		else if (w is UISprite && !string.IsNullOrEmpty(((UISprite)w).spriteName)) {
			UISprite s = (UISprite)w;
			what = "sprite " + s.spriteName + (s.fillAmount < 1f ? " fill " + F(s.fillAmount) : "");
		}
		else if (w is UITexture && ((UITexture)w).mainTexture != null)
			what = "texture " + ((UITexture)w).mainTexture.name;
		else
			return;
		float alpha = EffectiveAlpha(w);
		Vector3 p = w.transform.position;
		if (alpha <= 0f || Mathf.Abs(p.x) > UnityEngine.Screen.width / 2 || Mathf.Abs(p.y) > UnityEngine.Screen.height / 2)
			return;
		sb.Append(PathOf(w.transform)).Append(' ').Append(what);
		if (alpha < 1f)
			sb.Append(" alpha ").Append(F(alpha));
		Color c = w.color;
		if (c.r != 1f || c.g != 1f || c.b != 1f)
			sb.Append(" color (").Append(F(c.r)).Append(',').Append(F(c.g)).Append(',').Append(F(c.b)).Append(')');
		sb.Append(" at (").Append(Mathf.RoundToInt(p.x)).Append(", ").Append(Mathf.RoundToInt(p.y)).Append(")\n");
	}

	/// <summary>
	/// The widget's alpha times that of each ancestor: its widget's, else its TweenAlpha's value.
	/// </summary>
	static float EffectiveAlpha(UIWidget w) {
		float alpha = w.alpha;
		for (Transform t = w.transform.parent; t != null; t = t.parent) {
			UIWidget pw = t.GetComponent<UIWidget>();
			TweenAlpha ta = t.GetComponent<TweenAlpha>();
			if (pw != null)
				alpha *= pw.alpha;
			else if (ta != null)
				alpha *= ta.value;
		}
		return alpha;
	}

	static string F(float v) {
		return v.ToString("0.00", CultureInfo.InvariantCulture);
	}
}
