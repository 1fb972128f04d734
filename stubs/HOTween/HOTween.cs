// Replacement for the HOTween tween library (Holoville.HOTween): tweens that really move a named
// field or property of their target over the engine's simulated clock, with delay, easing, loops
// and completion callbacks. Only what the scripts call.
using System;
using System.Collections.Generic;
using System.Reflection;
using StubSupport;
using UnityEngine;

namespace Holoville.HOTween.Core
{
	public delegate void TweenCallback ();
	public delegate void TweenCallbackWParms (TweenEvent e);
	public class TweenEvent { }
}

namespace Holoville.HOTween.Plugins
{
	/// <summary>The plugins namespace, imported by scripts that use none of it.</summary>
	internal static class Namespace { }
}

namespace Holoville.HOTween
{
	using Holoville.HOTween.Core;

	public enum EaseType { Linear, EaseInSine, EaseOutSine, EaseInOutSine, EaseInQuad, EaseOutQuad, EaseInOutQuad, EaseInCubic, EaseOutCubic, EaseInOutCubic, EaseInQuart, EaseOutQuart, EaseInOutQuart, EaseInQuint, EaseOutQuint, EaseInOutQuint, EaseInExpo, EaseOutExpo, EaseInOutExpo, EaseInCirc, EaseOutCirc, EaseInOutCirc, EaseInElastic, EaseOutElastic, EaseInOutElastic, EaseInBack, EaseOutBack, EaseInOutBack, EaseInBounce, EaseOutBounce, EaseInOutBounce }
	public enum LoopType { Restart, Yoyo, Incremental }

	public class TweenParms
	{
		internal readonly List<Tuple<string, object, bool>> props = new List<Tuple<string, object, bool>> ();
		internal EaseType ease = EaseType.EaseOutQuart;
		internal float delay;
		internal int loops = 1;
		internal LoopType loopType = LoopType.Restart;
		internal string id;
		internal TweenCallback onComplete, onStart;
		internal TweenCallbackWParms onUpdateWParms;

		public TweenParms Prop (string propName, object endVal) { return Prop (propName, endVal, false); }
		public TweenParms Prop (string propName, object endVal, bool isRelative) { props.Add (Tuple.Create (propName, endVal, isRelative)); return this; }
		public TweenParms Ease (EaseType easeType) { ease = easeType; return this; }
		public TweenParms Delay (float seconds) { delay = seconds; return this; }
		public TweenParms Loops (int count, LoopType type) { loops = count; loopType = type; return this; }
		public TweenParms Id (string tweenId) { id = tweenId; return this; }
		public TweenParms OnComplete (TweenCallback callback) { onComplete = callback; return this; }
		public TweenParms OnStart (TweenCallback callback) { onStart = callback; return this; }
		public TweenParms OnUpdate (TweenCallbackWParms callback) { onUpdateWParms = callback; return this; }
	}

	public class Tweener
	{
		internal object target;
		internal string id;
		internal bool killed;
	}

	public static class HOTween
	{
		static readonly List<Tweener> tweens = new List<Tweener> ();

		/// <summary>
		/// This stub's Init does nothing: tweens are run by TweenRunner, and no permanent manager
		/// object is made or renamed, unlike HOTween's Init, which creates it.
		/// </summary>
		public static void Init (bool permanentInstance, bool renameInstanceToCountTweens, bool allowOverwriteManager) { }
		/// <summary>
		/// This stub does nothing here, so a new tween on a property another tween is already
		/// moving does not stop the older tween, and both keep setting it.
		/// </summary>
		public static void EnableOverwriteManager (bool logWarnings) { }

		public static Tweener To (object target, float duration, TweenParms p)
		{
			var tw = new Tweener { target = target, id = p.id };
			tweens.Add (tw);
			var members = new List<Tuple<Func<object>, Action<object>, object, bool>> ();
			foreach (var prop in p.props) {
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
				PropertyInfo pi = target.GetType ().GetProperty (prop.Item1, flags);
				FieldInfo fi = pi == null ? target.GetType ().GetField (prop.Item1, flags) : null;
				if (pi == null && fi == null) {
					Debug.LogWarning ("HOTween: " + target.GetType ().Name + " has no " + prop.Item1);
					continue;
				}
				Type type = pi != null ? pi.PropertyType : fi.FieldType;
				Func<object> get = () => pi != null ? pi.GetValue (target) : fi.GetValue (target);
				Action<object> set = v => { if (pi != null) pi.SetValue (target, v); else fi.SetValue (target, v); };
				// Only float, Vector3, Vector2 and Color values are lerped here; any other type
				// stays at its start value and jumps to the end value at the last step, unlike
				// HOTween, whose plugins tween more types.
				object end = type == typeof (float) ? Convert.ToSingle (prop.Item2) : prop.Item2;
				members.Add (Tuple.Create (get, set, end, prop.Item3));
			}
			var from = new object[members.Count];
			var to = new object[members.Count];
			float elapsed = -p.delay;
			int loop = 0;
			bool started = false;
			TweenRunner.Add (dt => {
				if (tw.killed || target is UnityEngine.Object uo && uo == null) {
					tweens.Remove (tw);
					return false;
				}
				elapsed += dt;
				if (elapsed < 0f)
					return true;
				if (!started) {
					started = true;
					for (int i = 0; i < members.Count; i++) {
						from [i] = members [i].Item1 ();
						to [i] = members [i].Item4 ? TweenRunner.Add (from [i], members [i].Item3) : members [i].Item3;
					}
					p.onStart?.Invoke ();
				}
				float share = duration <= 0f ? 1f : Mathf.Clamp01 (elapsed / duration);
				// Incremental loops replay from the same start value in this stub, as Restart
				// does, unlike HOTween, which adds the change again on each loop.
				bool backwards = p.loopType == LoopType.Yoyo && loop % 2 == 1;
				// TweenRunner.Ease knows only some of these names and gives a linear curve for the
				// rest, including this stub's default EaseOutQuart.
				float f = TweenRunner.Ease (p.ease.ToString (), backwards ? 1f - share : share);
				for (int i = 0; i < members.Count; i++)
					members [i].Item2 (TweenRunner.Lerp (from [i], to [i], f));
				p.onUpdateWParms?.Invoke (new TweenEvent ());
				if (share < 1f)
					return true;
				loop++;
				if (p.loops < 0 || loop < p.loops) {
					elapsed = 0f;
					return true;
				}
				tweens.Remove (tw);
				p.onComplete?.Invoke ();
				return false;
			});
			return tw;
		}

		public static int Kill (object targetOrId)
		{
			int n = 0;
			foreach (Tweener tw in tweens.ToArray ()) {
				if (Equals (tw.target, targetOrId) || targetOrId is string s && tw.id == s) {
					tw.killed = true;
					tweens.Remove (tw);
					n++;
				}
			}
			return n;
		}
	}
}
