// Replacement for the LeanTween tween library: tweens of a GameObject's local position, scale,
// a path or a plain value over the engine's simulated clock, with easing and completion callbacks.
// Only what the scripts call.
using System;
using System.Collections.Generic;
using StubSupport;
using UnityEngine;

public enum LeanTweenType { linear, easeOutSine }

public class LTDescr
{
	internal LeanTweenType ease = LeanTweenType.linear;
	internal Action onComplete;
	internal bool cancelled;
	public LTDescr setEase (LeanTweenType easeType) { ease = easeType; return this; }
	public LTDescr setOnComplete (Action callback) { onComplete = callback; return this; }
}

public static class LeanTween
{
	static readonly List<LTDescr> running = new List<LTDescr> ();

	public static void init () { }

	static LTDescr Run (GameObject go, float time, Action<float> apply)
	{
		var d = new LTDescr ();
		running.Add (d);
		float elapsed = 0f;
		TweenRunner.Add (dt => {
			if (d.cancelled || go == null) {
				running.Remove (d);
				return false;
			}
			elapsed += dt;
			float share = time <= 0f ? 1f : Mathf.Clamp01 (elapsed / time);
			apply (TweenRunner.Ease (d.ease.ToString (), share));
			if (share < 1f)
				return true;
			running.Remove (d);
			d.onComplete?.Invoke ();
			return false;
		});
		return d;
	}

	public static LTDescr value (GameObject go, Action<float> callOnUpdate, float from, float to, float time)
	{
		return Run (go, time, f => callOnUpdate (from + (to - from) * f));
	}

	public static LTDescr moveLocal (GameObject go, Vector3 to, float time)
	{
		Vector3 from = go.transform.localPosition;
		return Run (go, time, f => go.transform.localPosition = Vector3.LerpUnclamped (from, to, f));
	}

	public static LTDescr scale (GameObject go, Vector3 to, float time)
	{
		Vector3 from = go.transform.localScale;
		return Run (go, time, f => go.transform.localScale = Vector3.LerpUnclamped (from, to, f));
	}

	/// <summary>Moves along the points of a path, from the first to the last.</summary>
	public static LTDescr moveSpline (GameObject go, Vector3[] path, float time)
	{
		return Run (go, time, f => {
			float at = f * (path.Length - 1);
			int i = Mathf.Clamp ((int)at, 0, path.Length - 2);
			go.transform.position = Vector3.LerpUnclamped (path [i], path [i + 1], at - i);
		});
	}

	/// <summary>Stops every tween; with callComplete their completions are called first.</summary>
	public static void cancelAll (bool callComplete)
	{
		foreach (LTDescr d in running.ToArray ()) {
			d.cancelled = true;
			if (callComplete)
				d.onComplete?.Invoke ();
		}
		running.Clear ();
	}
}
