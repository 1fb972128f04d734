// Stand-in for the game engine (UnityEngine): the player loop that a host drives.
// A plain stand-in, not the engine: it sets up a scene (filling the serialized fields a scene file
// would have filled), sends Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy and the
// application messages, runs coroutines and invokes, and advances a simulated clock by 1/60 s a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		/// <summary>
		/// Every frame advances by this fixed step of game time, unlike the engine, where the time
		/// between frames follows the real clock.
		/// </summary>
		public const float FrameSeconds = 1f / 60f;

		static readonly List<GameObject> objects = new List<GameObject> ();
		static readonly List<MonoBehaviour> monos = new List<MonoBehaviour> ();
		static readonly List<Coroutine> routines = new List<Coroutine> ();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry> ();
		static readonly List<KeyValuePair<float, Object>> destroys = new List<KeyValuePair<float, Object>> ();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo> ();
		static readonly Dictionary<Component, Transform> placeUnder = new Dictionary<Component, Transform> ();

		/// <summary>True once the scene is set up and its objects are awake.</summary>
		public static bool IsLoaded { get; private set; }

		class InvokeEntry
		{
			public MonoBehaviour owner;
			public string name;
			public float at, rate;
		}

		/// <summary>Forgets every object and starts a new, empty scene with the clock at zero.</summary>
		public static void Reset ()
		{
			foreach (GameObject go in objects.ToArray ())
				go.destroyed = true;
			objects.Clear ();
			monos.Clear ();
			routines.Clear ();
			invokes.Clear ();
			destroys.Clear ();
			placeUnder.Clear ();
			IsLoaded = false;
			Time.Reset ();
		}

		internal static void Register (GameObject go)
		{
			objects.Add (go);
		}

		/// <summary>Marks an object as a prefab: an asset outside the scene that is only cloned.</summary>
		public static void MakeAsset (GameObject go)
		{
			go.isAsset = true;
			foreach (GameObject g in Tree (go))
				objects.Remove (g);
			assets.Add (go);
		}
		static readonly List<GameObject> assets = new List<GameObject> ();

		/// <summary>The scene holds this script's art inside a container (a window that is shown and
		/// hidden as a whole): its blank placeholders are made there.</summary>
		public static void PlaceUnder (Component owner, Transform container)
		{
			container.gameObject.isPlaceholder = true;
			placeUnder [owner] = container;
		}

		internal static IEnumerable<GameObject> SceneObjects (bool includeInactive)
		{
			return objects.Where (g => !g.destroyed && (includeInactive || g.activeInHierarchy)).ToArray ();
		}

		/// <summary>Every object of the scene, active or not, in the order they were made.</summary>
		public static IEnumerable<GameObject> AllObjects () { return SceneObjects (true); }

		internal static bool IsEngineType (Type t)
		{
			return t.Assembly == typeof (Object).Assembly;
		}

		static IEnumerable<GameObject> Tree (GameObject go)
		{
			yield return go;
			foreach (Transform c in go.transform.children.ToArray ())
				foreach (GameObject g in Tree (c.gameObject))
					yield return g;
		}

		// ---- the scene ----

		/// <summary>Sets up the scene as the engine loads it: fills the scripts' empty serialized fields, then
		/// sends Awake and OnEnable to the scripts of active objects.</summary>
		public static void LoadScene ()
		{
			foreach (GameObject go in objects.Concat (assets.SelectMany (Tree)).ToArray ())
				foreach (Component c in go.components.ToArray ())
					if (!IsEngineType (c.GetType ()))
						FillFields (c);
			IsLoaded = true;
			foreach (GameObject go in objects.Where (g => g.transform.parent == null).ToArray ())
				if (go.activeInHierarchy)
					Activate (go);
		}

		internal static bool IsSerialized (FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0)
				return false;
			if (!f.IsPublic && f.GetCustomAttribute<SerializeField> () == null)
				return false;
			return SerializableType (f.FieldType);
		}

		static bool SerializableType (Type t)
		{
			if (t.IsArray)
				return t.GetArrayRank () == 1 && SerializableType (t.GetElementType ());
			if (t.IsGenericType && t.GetGenericTypeDefinition () == typeof (List<>))
				return SerializableType (t.GetGenericArguments () [0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof (string) || typeof (Object).IsAssignableFrom (t))
				return true;
			if (t.IsValueType)
				return t.Namespace == "UnityEngine" || IsSerializable (t);
			return IsSerializable (t) && !t.IsAbstract && !t.IsGenericType && !typeof (Delegate).IsAssignableFrom (t) && t.Assembly != typeof (object).Assembly;
		}

		internal static bool IsSerializable (Type t)
		{
			return (t.Attributes & TypeAttributes.Serializable) != 0;
		}

		static void FillFields (Component c)
		{
			for (Type t = c.GetType (); t != null && !IsEngineType (t); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!IsSerialized (f) || f.GetValue (c) != null || f.FieldType.IsValueType)
						continue;
					object value = SceneValue (c, f.FieldType, f.Name);
					if (value != null)
						f.SetValue (c, value);
				}
			}
		}

		static object SceneValue (Component c, Type type, string name)
		{
			if (type == typeof (string))
				return "";
			if (type.IsArray)
				return Array.CreateInstance (type.GetElementType (), 0);
			if (type.IsGenericType)
				return Activator.CreateInstance (type);
			if (!typeof (Object).IsAssignableFrom (type))
				return type.GetConstructor (Type.EmptyTypes) != null ? Activator.CreateInstance (type) : null;
			// Unlike the engine, which leaves an unassigned reference null, a field typed as one
			// of the game's scripts is filled from the hierarchy or the scene.
			if (!IsEngineType (type)) {
				// One of the game's own scripts: the nearest one up the hierarchy, else the scene object of
				// that type, if the scene has one.
				for (Transform t = c.transform; t != null; t = t.parent)
					foreach (Component up in t.gameObject.components)
						if (type.IsInstanceOfType (up) && up != c)
							return up;
				return objects.Concat (assets.SelectMany (Tree)).SelectMany (g => g.components).FirstOrDefault (type.IsInstanceOfType);
			}
			if (type.IsAbstract)
				return null;
			// Unlike the engine, which leaves an unassigned object reference null, this stub fills
			// it with a blank placeholder GameObject. The placeholder is named after the field,
			// parented under the script or its container, and carries the asked component.
			if (type == typeof (GameObject) || typeof (Component).IsAssignableFrom (type)) {
				var go = new GameObject (name, false);
				go.isPlaceholder = true;
				go.transform.SetParent (placeUnder.TryGetValue (c, out Transform under) ? under : c.transform, false);
				// A part of a prefab stays part of the prefab, outside the scene.
				if (objects.Contains (c.gameObject))
					Register (go);
				if (type == typeof (GameObject))
					return go;
				if (type == typeof (Transform))
					return go.transform;
				return go.AddComponentRaw (type);
			}
			var blank = (Object)Activator.CreateInstance (type, true);
			blank.name = name;
			return blank;
		}

		// ---- activation ----

		static void Activate (GameObject root)
		{
			foreach (GameObject go in Tree (root).ToArray ()) {
				if (!go.activeInHierarchy)
					continue;
				foreach (Component c in go.components.ToArray ())
					Wake (c);
			}
		}

		static void Wake (Component c)
		{
			if (c.destroyed || !c.gameObject.activeInHierarchy)
				return;
			if (!c.awoken) {
				c.awoken = true;
				if (c is MonoBehaviour mb0 && !monos.Contains (mb0))
					monos.Add (mb0);
				Call (c, "Awake", null);
			}
			if (c is Behaviour b && b.enabledFlag && !b.enabledSent && !c.destroyed && c.gameObject.activeInHierarchy) {
				b.enabledSent = true;
				Call (c, "OnEnable", null);
			}
		}

		static void Sleep (Component c)
		{
			if (!c.enabledSent)
				return;
			c.enabledSent = false;
			Call (c, "OnDisable", null);
		}

		internal static void ComponentAdded (Component c)
		{
			if (IsLoaded && c.gameObject.activeInHierarchy)
				Wake (c);
		}

		internal static void ActivationChanged (GameObject go, bool active)
		{
			if (!IsLoaded)
				return;
			if (active) {
				Activate (go);
				return;
			}
			foreach (GameObject g in Tree (go).ToArray ()) {
				foreach (Component c in g.components.ToArray ()) {
					Sleep (c);
					if (c is MonoBehaviour mb)
						StopRoutines (mb, r => true);
				}
			}
		}

		internal static void EnabledChanged (Behaviour b, bool enabled)
		{
			if (!IsLoaded)
				return;
			if (enabled)
				Wake (b);
			else
				Sleep (b);
		}

		internal static void Instantiated (GameObject clone)
		{
			foreach (GameObject g in Tree (clone))
				Register (g);
			if (IsLoaded && clone.activeInHierarchy)
				Activate (clone);
		}

		// ---- destroying ----

		internal static void DestroyLater (Object obj, float t)
		{
			destroys.Add (new KeyValuePair<float, Object> (t <= 0f ? -1f : Time.time + t, obj));
		}

		internal static void DestroyNow (Object obj)
		{
			if (obj.destroyed)
				return;
			if (obj is GameObject go) {
				GameObject[] tree = Tree (go).ToArray ();
				foreach (GameObject g in tree)
					foreach (Component c in g.components.ToArray ())
						Sleep (c);
				foreach (GameObject g in tree)
					foreach (Component c in g.components.ToArray ()) {
						if (c.awoken)
							Call (c, "OnDestroy", null);
						Forget (c);
					}
				if (go.transform.parent != null)
					go.transform.parent.children.Remove (go.transform);
				foreach (GameObject g in tree) {
					g.destroyed = true;
					objects.Remove (g);
				}
			} else if (obj is Component comp) {
				if (comp is Transform) {
					DestroyNow (comp.gameObject);
					return;
				}
				Sleep (comp);
				if (comp.awoken)
					Call (comp, "OnDestroy", null);
				comp.gameObject.components.Remove (comp);
				Forget (comp);
			} else
				obj.destroyed = true;
		}

		static void Forget (Component c)
		{
			c.destroyed = true;
			if (c is MonoBehaviour mb) {
				StopRoutines (mb, r => true);
				CancelInvokes (mb, null);
				monos.Remove (mb);
			}
		}

		// ---- messages ----

		static MethodInfo Find (Type type, string name)
		{
			string key = type.FullName + ":" + name;
			if (methods.TryGetValue (key, out MethodInfo m))
				return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where (x => x.Name == name && x.GetParameters ().Length <= 1 && !x.IsGenericMethodDefinition)
					.OrderBy (x => x.GetParameters ().Length).FirstOrDefault ();
			methods [key] = m;
			return m;
		}

		/// <summary>Calls a script's method by name, as the engine sends a message: a method with no
		/// parameter, or with one that takes the value. An exception is logged, as the engine does.</summary>
		public static object Call (Component target, string name, object value)
		{
			MethodInfo m = Find (target.GetType (), name);
			if (m == null)
				return null;
			try {
				object result = m.Invoke (target, m.GetParameters ().Length == 0 ? null : new object[] { value });
				// A Start that returns an IEnumerator runs as a coroutine, as in the engine. Here
				// an Awake that returns one is started too, whereas the engine does not run Awake
				// as a coroutine.
				if (result is IEnumerator routine && (name == "Start" || name == "Awake" || name == "OnApplicationPause") && target is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
					return StartRoutine (mb, routine, name);
				return result;
			} catch (TargetInvocationException e) {
				Debug.LogException (e.InnerException);
				return null;
			}
		}

		internal static bool SendTo (MonoBehaviour mb, string name, object value)
		{
			if (Find (mb.GetType (), name) == null)
				return false;
			object result = Call (mb, name, value);
			if (result is IEnumerator routine && mb.gameObject.activeInHierarchy)
				StartRoutine (mb, routine, name);
			return true;
		}

		/// <summary>Sends an application message (OnApplicationPause, OnApplicationQuit, ...) to every
		/// script on an active object.</summary>
		public static void SendToAll (string name, object value)
		{
			foreach (MonoBehaviour mb in monos.ToArray ())
				if (!mb.destroyed && mb.gameObject.activeInHierarchy)
					SendTo (mb, name, value);
		}

		// ---- the frame ----

		/// <summary>Plays one frame: the clock moves on 1/60 s, then Start, Update, invokes, coroutines,
		/// LateUpdate, end-of-frame coroutines and the destroys that are due.</summary>
		public static void Frame ()
		{
			Time.Advance (FrameSeconds);
			foreach (var d in destroys.Where (x => x.Key >= 0 && x.Key <= Time.time).ToArray ()) {
				destroys.Remove (d);
				DestroyNow (d.Value);
			}
			RunStarts ();
			foreach (MonoBehaviour mb in monos.ToArray ())
				if (mb.enabledSent && mb.started && !mb.destroyed)
					Call (mb, "Update", null);
			foreach (InvokeEntry inv in invokes.ToArray ()) {
				if (inv.owner.destroyed) {
					invokes.Remove (inv);
					continue;
				}
				if (Time.time < inv.at)
					continue;
				if (inv.rate < 0)
					invokes.Remove (inv);
				else
					inv.at += Math.Max (inv.rate, FrameSeconds);
				Call (inv.owner, inv.name, null);
			}
			foreach (Coroutine c in routines.ToArray ())
				if (!c.endOfFrame && Ready (c))
					Step (c);
			foreach (MonoBehaviour mb in monos.ToArray ())
				if (mb.enabledSent && mb.started && !mb.destroyed)
					Call (mb, "LateUpdate", null);
			foreach (Coroutine c in routines.ToArray ())
				if (c.endOfFrame && !c.done && routines.Contains (c))
					Step (c);
			foreach (var d in destroys.Where (x => x.Key < 0).ToArray ()) {
				destroys.Remove (d);
				DestroyNow (d.Value);
			}
		}

		/// <summary>Plays frames until that much game time has passed.</summary>
		public static void Run (float seconds)
		{
			int frames = (int)Math.Ceiling (seconds / FrameSeconds - 0.001);
			for (int i = 0; i < frames; i++)
				Frame ();
		}

		static void RunStarts ()
		{
			for (int pass = 0; pass < 10; pass++) {
				MonoBehaviour[] pending = monos.Where (m => !m.started && m.enabledSent && !m.destroyed).ToArray ();
				if (pending.Length == 0)
					return;
				foreach (MonoBehaviour mb in pending) {
					if (mb.started || !mb.enabledSent || mb.destroyed)
						continue;
					mb.started = true;
					Call (mb, "Start", null);
				}
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartRoutine (MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var c = new Coroutine { routine = routine, owner = owner, methodName = methodName };
			routines.Add (c);
			Step (c);
			return c;
		}

		static bool Ready (Coroutine c)
		{
			if (c.done || !routines.Contains (c))
				return false;
			if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) {
				routines.Remove (c);
				return false;
			}
			switch (c.waitFor) {
			case Coroutine other: return other.done;
			case WWW www: return www.isDone;
			}
			if (c.resumeAt >= 0)
				return Time.time >= c.resumeAt - 0.0001f;
			return Time.frameCount > c.stepFrame;
		}

		static void Step (Coroutine c)
		{
			c.waitFor = null;
			c.endOfFrame = false;
			c.resumeAt = -1f;
			bool more;
			try {
				more = c.routine.MoveNext ();
			} catch (Exception e) {
				Debug.LogException (e);
				more = false;
			}
			if (!more) {
				c.done = true;
				routines.Remove (c);
				return;
			}
			c.stepFrame = Time.frameCount;
			switch (c.routine.Current) {
			case WaitForSeconds w:
				c.resumeAt = Time.time + w.seconds;
				break;
			case WaitForEndOfFrame _:
				c.endOfFrame = true;
				break;
			case Coroutine other:
				c.waitFor = other;
				break;
			case WWW www:
				c.waitFor = www;
				break;
			case IEnumerator nested:
				c.waitFor = StartRoutine (c.owner, nested, null);
				break;
			}
		}

		internal static void StopRoutines (MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in routines.Where (r => r.owner == (object)owner && which (r)).ToArray ()) {
				c.done = true;
				routines.Remove (c);
			}
		}

		// ---- invokes ----

		internal static void AddInvoke (MonoBehaviour owner, string name, float time, float rate)
		{
			invokes.Add (new InvokeEntry { owner = owner, name = name, at = Time.time + time, rate = rate });
		}

		internal static void CancelInvokes (MonoBehaviour owner, string name)
		{
			invokes.RemoveAll (i => i.owner == (object)owner && (name == null || i.name == name));
		}

		internal static bool IsInvoking (MonoBehaviour owner, string name)
		{
			return invokes.Any (i => i.owner == (object)owner && (name == null || i.name == name));
		}
	}
}
