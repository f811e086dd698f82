// Replacement for NGUI's tweens (a UI library that can't be had here): they move their value over
// real time, also while Time.timeScale is 0, and tell eventReceiver when they finish.
// Own code, written from the game's calls.
using UnityEngine;

public class IgnoreTimeScale : MonoBehaviour
{
	float mLastTime;

	protected virtual void OnEnable()
	{
		mLastTime = Time.realtimeSinceStartup;
	}

	protected float UpdateRealTimeDelta()
	{
		float now = Time.realtimeSinceStartup;
		float delta = Mathf.Max(0f, now - mLastTime);
		mLastTime = now;
		return delta;
	}
}

public abstract class UITweener : IgnoreTimeScale
{
	public enum Style { Once, Loop, PingPong }

	public Style style = Style.Once;
	public float duration = 1f;
	public float delay = 0f;
	public GameObject eventReceiver;
	public string callWhenFinished;

	float mFactor = 0f;
	float mDirection = 1f;
	float mDelayLeft;

	public float factor { get { return mFactor; } }

	protected override void OnEnable()
	{
		base.OnEnable();
		mDelayLeft = delay;
	}

	void Update()
	{
		float delta = UpdateRealTimeDelta();
		if (mDelayLeft > 0f) { mDelayLeft -= delta; return; }
		mFactor += duration > 0f ? mDirection * delta / duration : mDirection;
		bool finished = false;
		if (style == Style.Loop)
		{
			if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f) { mFactor = 2f - mFactor; mDirection = -mDirection; }
			else if (mFactor < 0f) { mFactor = -mFactor; mDirection = -mDirection; }
		}
		else if (mFactor >= 1f || mFactor <= 0f)
		{
			mFactor = Mathf.Clamp01(mFactor);
			finished = true;
		}
		// The factor moves linearly and reaches OnUpdate unshaped in this stub, unlike NGUI, whose
		// tweener first passes it through its easing method and animation curve.
		OnUpdate(mFactor);
		if (!finished) return;
		enabled = false;
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
	}

	protected abstract void OnUpdate(float factor);

	/// <summary>Plays on from where the tween stands, towards `to` or back towards `from`.</summary>
	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		if (tween == null) tween = go.AddComponent<T>();
		tween.style = Style.Once;
		tween.duration = duration;
		tween.mFactor = 0f;
		tween.mDirection = 1f;
		tween.mDelayLeft = tween.delay;
		tween.enabled = true;
		return tween;
	}

	protected static T Finish<T>(T tween, float duration) where T : UITweener
	{
		if (duration <= 0f)
		{
			tween.OnUpdate(1f);
			tween.enabled = false;
		}
		return tween;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor) { transform.localPosition = from * (1f - factor) + to * factor; }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition tween = Begin<TweenPosition>(go, duration);
		tween.from = go.transform.localPosition;
		tween.to = pos;
		return Finish(tween, duration);
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor) { transform.localScale = from * (1f - factor) + to * factor; }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tween = Begin<TweenScale>(go, duration);
		tween.from = go.transform.localScale;
		tween.to = scale;
		return Finish(tween, duration);
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	Color current
	{
		get
		{
			UIWidget widget = GetComponent<UIWidget>();
			if (widget != null) return widget.color;
			Renderer r = renderer;
			return r != null && r.material != null ? r.material.color : Color.white;
		}
		set
		{
			UIWidget widget = GetComponent<UIWidget>();
			if (widget != null) widget.color = value;
			else if (renderer != null && renderer.material != null) renderer.material.color = value;
		}
	}

	protected override void OnUpdate(float factor) { current = Color.Lerp(from, to, factor); }

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor tween = Begin<TweenColor>(go, duration);
		tween.from = tween.current;
		tween.to = color;
		return Finish(tween, duration);
	}
}
