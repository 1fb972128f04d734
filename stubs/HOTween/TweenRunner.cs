// Shared by the tween replacements (HOTween, LeanTween) and the service stand-ins: a hidden scene
// object whose Update advances every running tween, and delivers answers that come later, on the
// engine's simulated clock.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StubSupport
{
	public class TweenRunner : MonoBehaviour
	{
		static TweenRunner runner;
		static readonly List<Func<float, bool>> running = new List<Func<float, bool>> ();

		/// <summary>Adds a tween: it is called each frame with the frame's time and answers false when done.</summary>
		public static void Add (Func<float, bool> step)
		{
			if (runner == null) {
				running.Clear ();
				runner = new GameObject ("TweenRunner").AddComponent<TweenRunner> ();
			}
			running.Add (step);
		}

		void Update ()
		{
			foreach (Func<float, bool> step in running.ToArray ()) {
				bool more;
				try {
					more = step (Time.deltaTime);
				} catch (Exception e) {
					Debug.LogException (e);
					more = false;
				}
				if (!more)
					running.Remove (step);
			}
		}

		/// <summary>Runs an action after that much game time, as a device's answer arrives later.</summary>
		public static void Later (float seconds, Action action)
		{
			float left = seconds;
			Add (dt => {
				left -= dt;
				if (left > 0f)
					return true;
				action ();
				return false;
			});
		}

		/// <summary>An easing curve by name: the share of the way done at time share t.</summary>
		public static float Ease (string name, float t)
		{
			const float s = 1.70158f;
			switch (name) {
			case "EaseInQuint": return t * t * t * t * t;
			case "EaseOutQuint": return 1 - Mathf.Pow (1 - t, 5);
			case "EaseInOutQuint": return t < 0.5f ? 16 * t * t * t * t * t : 1 - Mathf.Pow (-2 * t + 2, 5) / 2;
			case "EaseOutCubic": return 1 - Mathf.Pow (1 - t, 3);
			case "EaseOutSine":
			case "easeOutSine": return Mathf.Sin (t * Mathf.PI / 2);
			case "EaseInBack": return (s + 1) * t * t * t - s * t * t;
			case "EaseOutBack": return 1 + (s + 1) * Mathf.Pow (t - 1, 3) + s * Mathf.Pow (t - 1, 2);
			case "EaseOutBounce": {
					const float n = 7.5625f, d = 2.75f;
					if (t < 1 / d) return n * t * t;
					if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
					if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
					t -= 2.625f / d;
					return n * t * t + 0.984375f;
				}
			case "EaseOutElastic": return t <= 0 ? 0 : t >= 1 ? 1 : Mathf.Pow (2, -10 * t) * Mathf.Sin ((t * 10 - 0.75f) * (2 * Mathf.PI / 3)) + 1;
			case "EaseInElastic": return t <= 0 ? 0 : t >= 1 ? 1 : -Mathf.Pow (2, 10 * t - 10) * Mathf.Sin ((t * 10 - 10.75f) * (2 * Mathf.PI / 3));
			default: return t;
			}
		}

		/// <summary>A value between a and b: floats, vectors and colours.</summary>
		public static object Lerp (object a, object b, float f)
		{
			switch (a) {
			case float x: return x + (Convert.ToSingle (b) - x) * f;
			case Vector3 v: return v + ((Vector3)b - v) * f;
			case Vector2 v2: return v2 + ((Vector2)b - v2) * f;
			case Color c: { Color d = (Color)b; return new Color (c.r + (d.r - c.r) * f, c.g + (d.g - c.g) * f, c.b + (d.b - c.b) * f, c.a + (d.a - c.a) * f); }
			default: return f >= 1f ? b : a;
			}
		}

		public static object Add (object a, object b)
		{
			switch (a) {
			case float x: return x + Convert.ToSingle (b);
			case Vector3 v: return v + (Vector3)b;
			case Vector2 v2: return v2 + (Vector2)b;
			default: return b;
			}
		}
	}
}
