// Stand-in for the NGUI interface library: the tweens (UITweener and TweenPosition, TweenAlpha, TweenScale, TweenColor, TweenRotation), moved by the engine's frames.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves its value from "from" (0) to "to" (1) over duration seconds, once its delay has passed since it was switched on.
/// Switching it on plays it in its direction; a Once tween stops at its end, switches itself off and runs onFinished.
/// </summary>
public abstract class UITweener : MonoBehaviour {
	public enum Style { Once, Loop, PingPong }

	/// <summary>
	/// The tween whose onFinished is running.
	/// </summary>
	public static UITweener current;

	/// <summary>
	/// Linear when it has no key.
	/// </summary>
	public AnimationCurve animationCurve = new AnimationCurve();
	public Style style = Style.Once;
	public float delay = 0f;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float position;
	int direction = 1;
	float movesAt = -1f;

	void OnEnable() {
		movesAt = -1f;
	}

	void Update() {
		if (movesAt < 0f)
			movesAt = Time.time + delay;
		if (Time.time < movesAt)
			return;
		position += direction * (duration > 0f ? Time.deltaTime / duration : 1f);
		if (position <= 1f && position >= 0f) {
			Apply();
			return;
		}
		if (style == Style.Loop)
			position -= direction;
		else if (style == Style.PingPong) {
			position = direction > 0 ? 2f - position : -position;
			direction = -direction;
		}
		else {
			position = Mathf.Clamp01(position);
			Apply();
			enabled = false;
			current = this;
			EventDelegate.Execute(onFinished);
			current = null;
			return;
		}
		Apply();
	}

	void Apply() {
		OnUpdate(animationCurve != null ? animationCurve.Evaluate(position) : position);
	}

	protected abstract void OnUpdate(float factor);

	public void PlayForward() {
		direction = 1;
		enabled = true;
	}

	public void PlayReverse() {
		direction = -1;
		enabled = true;
	}

	/// <summary>
	/// Puts the value back at the start of its direction and waits out the delay again.
	/// </summary>
	public void ResetToBeginning() {
		position = direction > 0 ? 0f : 1f;
		movesAt = -1f;
		Apply();
	}
}

public class TweenPosition : UITweener {
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor) {
		transform.localPosition = Vector3.Lerp(from, to, factor);
	}

	public void SetStartToCurrentValue() {
		from = transform.localPosition;
	}
}

/// <summary>
/// Fades the UIWidget of its object; without one the alpha is only kept in value (NGUIHost.Screen applies it to the children).
/// </summary>
public class TweenAlpha : UITweener {
	public float from = 1f;
	public float to = 1f;
	float mValue = 1f;

	public float value {
		get {
			UIWidget w = GetComponent<UIWidget>();
			return w != null ? w.alpha : mValue;
		}
		set {
			mValue = value;
			UIWidget w = GetComponent<UIWidget>();
			if (w != null)
				w.alpha = value;
		}
	}

	protected override void OnUpdate(float factor) {
		value = Mathf.Lerp(from, to, factor);
	}
}

public class TweenScale : UITweener {
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor) {
		transform.localScale = Vector3.Lerp(from, to, factor);
	}
}

/// <summary>
/// Colours the UIWidget of its object.
/// </summary>
public class TweenColor : UITweener {
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void OnUpdate(float factor) {
		GetComponent<UIWidget>().color = Color.Lerp(from, to, factor);
	}
}

/// <summary>
/// Turns its object's localRotation between two sets of Euler angles.
/// </summary>
public class TweenRotation : UITweener {
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor) {
		transform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, factor));
	}
}
