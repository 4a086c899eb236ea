// Stands in for the NGUI widget library's UITweener and TweenScale: a tween advances each frame in
// real (unscaled) time, as NGUI's do by default, and hands the curve's factor to its subclass.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum UITweenerStyle { Once, Loop, PingPong }

	public UITweenerStyle style = UITweenerStyle.Once;
	public AnimationCurve animationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
	public float duration = 1f;
	public float delay;

	float elapsed;

	protected virtual void Start()
	{
		elapsed = -delay;
	}

	void Update()
	{
		elapsed += Time.unscaledDeltaTime;
		if (elapsed < 0f)
			return;
		float f = duration > 0f ? elapsed / duration : 1f;
		bool finished = false;
		if (style == UITweenerStyle.Loop)
			f -= (float)System.Math.Floor(f);
		else if (style == UITweenerStyle.PingPong)
		{
			f -= 2f * (float)System.Math.Floor(f * 0.5f);
			if (f > 1f)
				f = 2f - f;
		}
		else if (f >= 1f)
		{
			f = 1f;
			finished = true;
		}
		OnUpdate(animationCurve != null ? animationCurve.Evaluate(f) : f, finished);
		if (finished)
			enabled = false;
	}

	/// <summary>Applies the tween at factor (0 = from, 1 = to).</summary>
	protected abstract void OnUpdate(float factor, bool isFinished);
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localScale = from * (1f - factor) + to * factor;
	}
}
