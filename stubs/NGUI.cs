// Stand-in for the NGUI add-on, which can't be had here: the widgets, the touch state and the
// position tween that src/ calls. Nothing is drawn; a label's new text is printed instead.
using System;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
}

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
	}

	// Set by the host for the touch it hands in, as NGUI sets them while it sends events.
	public static Camera currentCamera;
	public static MouseOrTouch currentTouch = new MouseOrTouch();
}

public class UISprite : MonoBehaviour
{
}

public class UILabel : MonoBehaviour
{
	string mText = string.Empty;

	public string text
	{
		get { return mText; }
		set
		{
			if (value == mText)
				return;
			mText = value;
			Console.WriteLine("label " + gameObject.name + ": " + value);
		}
	}
}

/// <summary>
/// Runs from factor 0 to 1 over duration in the frames after it starts, then disables itself and
/// calls onFinished.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut
	}

	public delegate void OnFinished(UITweener tween);

	public OnFinished onFinished;
	public Method method = Method.Linear;
	public float duration = 1f;
	float mFactor;

	public void Reset()
	{
		mFactor = 0f;
		Sample(0f);
	}

	public void Play(bool forward)
	{
		enabled = true;
	}

	void Update()
	{
		mFactor = Math.Min(1f, mFactor + Time.deltaTime / duration);
		Sample(mFactor);
		if (mFactor < 1f)
			return;
		enabled = false;
		// A copy of the list, so handlers may remove themselves while they are called.
		OnFinished finished = onFinished;
		if (finished != null)
			finished(this);
	}

	void Sample(float factor)
	{
		float f = factor;
		if (method == Method.EaseIn)
			f = factor * factor;
		else if (method == Method.EaseOut)
			f = 1f - (1f - factor) * (1f - factor);
		else if (method == Method.EaseInOut)
			f = factor * factor * (3f - 2f * factor);
		OnUpdate(f);
	}

	protected abstract void OnUpdate(float factor);
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor)
	{
		transform.localPosition = from + (to - from) * factor;
	}

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = go.GetComponent<TweenPosition>();
		if (comp == null)
			comp = go.AddComponent<TweenPosition>();
		comp.from = go.transform.localPosition;
		comp.to = pos;
		comp.duration = duration;
		comp.Reset();
		comp.enabled = true;
		return comp;
	}
}
