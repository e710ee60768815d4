// Stand-in for the NGUI interface library: the tweens (UITweener and TweenPosition, TweenAlpha, TweenScale, TweenColor, TweenRotation), moved by the engine's frames.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves a factor from 0 to 1 (or back) over duration seconds after delay, and applies the value at that factor.
/// As in NGUI, enabling a tween plays it in its current direction; a Once tween switches itself off at the end and runs onFinished.
/// </summary>
public abstract class UITweener : MonoBehaviour {
	public enum Style { Once, Loop, PingPong }

	/// <summary>
	/// The tween whose onFinished is running.
	/// </summary>
	public static UITweener current;

	public AnimationCurve animationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
	public Style style = Style.Once;
	public float delay = 0f;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	bool mStarted = false;
	float mStartTime = 0f;
	float mDuration = 0f;
	float mAmountPerDelta = 1000f;
	float mFactor = 0f;

	/// <summary>
	/// The factor's change a second, signed by the direction.
	/// </summary>
	float amountPerDelta {
		get {
			if (mDuration != duration) {
				mDuration = duration;
				mAmountPerDelta = Mathf.Abs(duration > 0f ? 1f / duration : 1000f) * (mAmountPerDelta < 0f ? -1f : 1f);
			}
			return mAmountPerDelta;
		}
	}

	public float tweenFactor {
		get { return mFactor; }
		set { mFactor = Mathf.Clamp01(value); }
	}

	void Update() {
		if (!mStarted) {
			mStarted = true;
			mStartTime = Time.time + delay;
		}
		if (Time.time < mStartTime)
			return;
		mFactor += amountPerDelta * Time.deltaTime;
		if (style == Style.Loop) {
			if (mFactor > 1f)
				mFactor -= Mathf.FloorToInt(mFactor);
		}
		else if (style == Style.PingPong) {
			if (mFactor > 1f) {
				mFactor = 1f - (mFactor - Mathf.FloorToInt(mFactor));
				mAmountPerDelta = -mAmountPerDelta;
			}
			else if (mFactor < 0f) {
				mFactor = -mFactor;
				mFactor -= Mathf.FloorToInt(mFactor);
				mAmountPerDelta = -mAmountPerDelta;
			}
		}
		if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f)) {
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			Finish();
		}
		else
			Sample(mFactor, false);
	}

	/// <summary>
	/// Runs onFinished with current set; the delegates stay for the next end, each once, as NGUI keeps them.
	/// </summary>
	void Finish() {
		UITweener before = current;
		current = this;
		List<EventDelegate> list = onFinished;
		onFinished = new List<EventDelegate>();
		EventDelegate.Execute(list);
		foreach (EventDelegate d in list)
			if (d != null && !onFinished.Contains(d))
				onFinished.Add(d);
		current = before;
	}

	void OnDisable() {
		mStarted = false;
	}

	public void Sample(float factor, bool isFinished) {
		float val = Mathf.Clamp01(factor);
		OnUpdate(animationCurve != null ? animationCurve.Evaluate(val) : val, isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public void PlayForward() {
		Play(true);
	}

	public void PlayReverse() {
		Play(false);
	}

	/// <summary>
	/// Sets the direction and switches the tween on; it moves from where its factor is.
	/// </summary>
	public void Play(bool forward) {
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		if (!forward)
			mAmountPerDelta = -mAmountPerDelta;
		enabled = true;
	}

	/// <summary>
	/// Puts the factor at the start of the current direction, applies it and restarts the delay.
	/// </summary>
	public void ResetToBeginning() {
		mStarted = false;
		mFactor = amountPerDelta < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	public void Toggle() {
		if (mFactor > 0f)
			mAmountPerDelta = -amountPerDelta;
		else
			mAmountPerDelta = Mathf.Abs(amountPerDelta);
		enabled = true;
	}
}

public class TweenPosition : UITweener {
	public Vector3 from;
	public Vector3 to;

	public Vector3 value {
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) {
		value = from * (1f - factor) + to * factor;
	}

	public void SetStartToCurrentValue() {
		from = value;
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

	protected override void OnUpdate(float factor, bool isFinished) {
		value = Mathf.Lerp(from, to, factor);
	}
}

public class TweenScale : UITweener {
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value {
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) {
		value = from * (1f - factor) + to * factor;
	}
}

/// <summary>
/// Colours the UIWidget of its object; without one the colour is only kept in value.
/// </summary>
public class TweenColor : UITweener {
	public Color from = Color.white;
	public Color to = Color.white;
	Color mValue = Color.white;

	public Color value {
		get {
			UIWidget w = GetComponent<UIWidget>();
			return w != null ? w.color : mValue;
		}
		set {
			mValue = value;
			UIWidget w = GetComponent<UIWidget>();
			if (w != null)
				w.color = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) {
		value = Color.Lerp(from, to, factor);
	}
}

/// <summary>
/// Turns its object's localRotation between two sets of Euler angles.
/// </summary>
public class TweenRotation : UITweener {
	public Vector3 from;
	public Vector3 to;

	public Quaternion value {
		get { return transform.localRotation; }
		set { transform.localRotation = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) {
		value = Quaternion.Euler(Mathf.Lerp(from.x, to.x, factor), Mathf.Lerp(from.y, to.y, factor), Mathf.Lerp(from.z, to.z, factor));
	}
}
