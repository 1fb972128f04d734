// Stand-in for the game engine (UnityEngine): Object, GameObject, Component and Behaviour.
// A plain stand-in, not the engine: objects, their hierarchy and components, found and cloned as the
// engine does; the player loop that calls the scripts' messages is in PlayerLoop.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objName = "";
		internal bool destroyed;
		static int nextId = 1;
		readonly int instanceId = nextId++;

		public virtual string name { get { return objName; } set { objName = value; } }

		static bool IsNull (Object o) { return ReferenceEquals (o, null) || o.destroyed; }
		public static bool operator == (Object a, Object b)
		{
			bool an = IsNull (a), bn = IsNull (b);
			if (an || bn)
				return an && bn;
			return ReferenceEquals (a, b);
		}
		public static bool operator != (Object a, Object b) { return !(a == b); }
		public static implicit operator bool (Object o) { return !IsNull (o); }
		public override bool Equals (object other) { return other is Object o ? this == o : other == null && IsNull (this); }
		public override int GetHashCode () { return instanceId; }
		public override string ToString () { return name + " (" + GetType ().FullName + ")"; }

		public static void Destroy (Object obj) { Destroy (obj, 0f); }
		public static void Destroy (Object obj, float t) { if (!IsNull (obj)) PlayerLoop.DestroyLater (obj, t); }

		public static T Instantiate<T> (T original) where T : Object { return (T)Clone (original, null); }
		public static T Instantiate<T> (T original, Transform parent) where T : Object { return (T)Clone (original, parent); }

		// Clones a GameObject (or a component's GameObject) with its children and components, as the engine
		// does: serialized fields are copied, and references into the cloned hierarchy point at the copies.
		static Object Clone (Object original, Transform parent)
		{
			if (IsNull (original))
				throw new ArgumentException ("The Object you want to instantiate is null.");
			GameObject srcGo = original is GameObject g ? g : (original as Component)?.gameObject;
			if (srcGo == null) {
				// An object outside the hierarchy, such as a ScriptableObject, comes back as a new
				// instance that keeps its constructor's field values, with nothing copied from the
				// original except its name, unlike Unity, which copies its serialized fields into
				// the clone.
				Object copy = (Object)Activator.CreateInstance (original.GetType (), true);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object> ();
			GameObject clone = CopyTree (srcGo, map);
			clone.name = srcGo.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component src)
					CopyFields (src, (Component)pair.Value, map);
			clone.transform.SetParent (parent, false);
			PlayerLoop.Instantiated (clone);
			return original is GameObject ? clone : map [original];
		}

		static GameObject CopyTree (GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject (src.name, false);
			go.activeSelfFlag = src.activeSelfFlag;
			go.tag = src.tag;
			go.layer = src.layer;
			go.isPlaceholder = src.isPlaceholder;
			map [src] = go;
			map [src.transform] = go.transform;
			go.transform.CopyLocal (src.transform);
			foreach (Component c in src.components)
				if (!(c is Transform))
					map [c] = go.AddComponentRaw (c.GetType ());
			foreach (Transform child in src.transform.children.ToArray ())
				CopyTree (child.gameObject, map).transform.SetParent (go.transform, false);
			return go;
		}

		static void CopyFields (Component src, Component dst, Dictionary<Object, Object> map)
		{
			if (src is Behaviour sb)
				((Behaviour)dst).enabledFlag = sb.enabledFlag;
			bool engineType = PlayerLoop.IsEngineType (src.GetType ());
			for (Type t = src.GetType (); t != typeof (Component) && t != typeof (Behaviour) && t != typeof (MonoBehaviour) && t != null; t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!engineType && !PlayerLoop.IsSerialized (f))
						continue;
					f.SetValue (dst, Remap (f.GetValue (src), map));
				}
			}
		}

		static object Remap (object value, Dictionary<Object, Object> map)
		{
			if (value is Object o)
				return map.TryGetValue (o, out Object m) ? m : o;
			if (value is Array arr) {
				Array copy = (Array)arr.Clone ();
				for (int i = 0; i < copy.Length; i++)
					copy.SetValue (Remap (copy.GetValue (i), map), i);
				return copy;
			}
			if (value != null && value.GetType ().IsClass && PlayerLoop.IsSerializable (value.GetType ()) && PlayerLoop.IsEngineType (value.GetType ())) {
				// A serializable helper of the engine's (a button's click target) is copied with its references.
				object copy = typeof (object).GetMethod ("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke (value, null);
				foreach (FieldInfo f in value.GetType ().GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					f.SetValue (copy, Remap (f.GetValue (value), map));
				return copy;
			}
			if (value is IList list && value.GetType ().IsGenericType && value.GetType ().GetGenericTypeDefinition () == typeof (List<>)) {
				IList copy = (IList)Activator.CreateInstance (value.GetType ());
				foreach (object item in list)
					copy.Add (Remap (item, map));
				return copy;
			}
			return value;
		}

		public static T FindObjectOfType<T> () where T : Object { return (T)FindObjectOfType (typeof (T)); }
		public static Object FindObjectOfType (Type type) { return FindObjectsOfType (type).FirstOrDefault (); }
		public static T[] FindObjectsOfType<T> () where T : Object { return FindObjectsOfType (typeof (T)).Cast<T> ().ToArray (); }
		public static Object[] FindObjectsOfType (Type type)
		{
			return PlayerLoop.SceneObjects (false).SelectMany (go => go.ObjectsOf (type)).ToArray ();
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component> ();
		internal bool activeSelfFlag = true;
		internal bool isPlaceholder;
		internal bool isAsset;
		public string tag = "Untagged";
		public int layer;

		public GameObject () : this ("New Game Object") { }
		public GameObject (string name) : this (name, true) { }
		public GameObject (string name, params Type[] components) : this (name, true)
		{
			foreach (Type t in components)
				AddComponent (t);
		}
		internal GameObject (string name, bool register)
		{
			this.name = name;
			AddComponentRaw (typeof (Transform));
			if (register)
				PlayerLoop.Register (this);
		}

		public Transform transform { get { return (Transform)components [0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfFlag; } }
		public bool activeInHierarchy {
			get {
				if (!activeSelfFlag || isAsset || destroyed)
					return false;
				Transform p = transform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive (bool value)
		{
			if (activeSelfFlag == value)
				return;
			bool was = activeInHierarchy;
			activeSelfFlag = value;
			bool now = activeInHierarchy;
			if (was != now)
				PlayerLoop.ActivationChanged (this, now);
		}
		public bool CompareTag (string t) { return tag == t; }

		internal Component AddComponentRaw (Type type)
		{
			var c = (Component)Activator.CreateInstance (type, true);
			c.owner = this;
			components.Add (c);
			return c;
		}
		public Component AddComponent (Type type)
		{
			Component c = AddComponentRaw (type);
			PlayerLoop.ComponentAdded (c);
			return c;
		}
		public T AddComponent<T> () where T : Component { return (T)AddComponent (typeof (T)); }

		internal IEnumerable<Object> ObjectsOf (Type type)
		{
			if (type.IsAssignableFrom (typeof (GameObject)))
				return new Object[] { this };
			return components.Where (c => type.IsInstanceOfType (c) && !c.destroyed);
		}

		public Component GetComponent (Type type)
		{
			Component c = components.FirstOrDefault (x => type.IsInstanceOfType (x) && !x.destroyed);
			// A blank placeholder stands for scene art: asked for a UI or engine component, it has a blank one.
			if (c == null && isPlaceholder && PlayerLoop.IsEngineType (type) && !type.IsAbstract && typeof (Component).IsAssignableFrom (type))
				c = AddComponent (type);
			return c;
		}
		public T GetComponent<T> () { return (T)(object)GetComponent (typeof (T)); }
		public Component GetComponent (string type) { return components.FirstOrDefault (x => x.GetType ().Name == type); }
		public T[] GetComponents<T> () { return components.OfType<T> ().ToArray (); }
		public Component[] GetComponents (Type type) { return components.Where (type.IsInstanceOfType).ToArray (); }
		public T GetComponentInChildren<T> () { return GetComponentInChildren<T> (false); }
		public T GetComponentInChildren<T> (bool includeInactive) { return (T)(object)GetComponentInChildren (typeof (T), includeInactive); }
		public Component GetComponentInChildren (Type type) { return GetComponentInChildren (type, false); }
		Component GetComponentInChildren (Type type, bool includeInactive)
		{
			// A blank placeholder has no children to search: it answers with a blank component of its own.
			return GetComponentsInChildren (type, includeInactive).FirstOrDefault () ?? (isPlaceholder ? GetComponent (type) : null);
		}
		public T[] GetComponentsInChildren<T> () { return GetComponentsInChildren<T> (false); }
		public T[] GetComponentsInChildren<T> (bool includeInactive) { return GetComponentsInChildren (typeof (T), includeInactive).Cast<T> ().ToArray (); }
		public Component[] GetComponentsInChildren (Type type, bool includeInactive)
		{
			var found = new List<Component> ();
			Collect (this, type, includeInactive, found);
			return found.ToArray ();
		}
		static void Collect (GameObject go, Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !go.activeSelfFlag)
				return;
			found.AddRange (go.components.Where (c => type.IsInstanceOfType (c) && !c.destroyed));
			foreach (Transform child in go.transform.children.ToArray ())
				Collect (child.gameObject, type, includeInactive, found);
		}

		public void SendMessage (string methodName) { SendMessage (methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage (string methodName, object value) { SendMessage (methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage (string methodName, SendMessageOptions options) { SendMessage (methodName, null, options); }
		public void SendMessage (string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToArray ())
				if (c is MonoBehaviour mb)
					received |= PlayerLoop.SendTo (mb, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError ("SendMessage " + methodName + " has no receiver!");
		}

		/// <summary>The first active object of that name, or whose path ends with it ("Parent/Child").</summary>
		public static GameObject Find (string name)
		{
			string end = "/" + name.TrimStart ('/');
			return PlayerLoop.SceneObjects (false).FirstOrDefault (go => ("/" + go.transform.GetPath ()).EndsWith (end));
		}
	}

	public class Component : Object
	{
		internal GameObject owner;
		internal bool awoken, started, enabledSent;
		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner?.transform; } }
		public override string name { get { return owner != null ? owner.name : base.name; } set { if (owner != null) owner.name = value; else base.name = value; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public Component GetComponent (Type type) { return owner.GetComponent (type); }
		public T GetComponent<T> () { return owner.GetComponent<T> (); }
		public Component GetComponent (string type) { return owner.GetComponent (type); }
		public T[] GetComponents<T> () { return owner.GetComponents<T> (); }
		public T GetComponentInChildren<T> () { return owner.GetComponentInChildren<T> (); }
		public T GetComponentInChildren<T> (bool includeInactive) { return owner.GetComponentInChildren<T> (includeInactive); }
		public T[] GetComponentsInChildren<T> () { return owner.GetComponentsInChildren<T> (); }
		public T[] GetComponentsInChildren<T> (bool includeInactive) { return owner.GetComponentsInChildren<T> (includeInactive); }
		public bool CompareTag (string t) { return owner.CompareTag (t); }
		public void SendMessage (string methodName) { owner.SendMessage (methodName); }
		public void SendMessage (string methodName, object value) { owner.SendMessage (methodName, value); }
		public void SendMessage (string methodName, object value, SendMessageOptions options) { owner.SendMessage (methodName, value, options); }
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;
		public bool enabled {
			get { return enabledFlag; }
			set {
				if (enabledFlag == value)
					return;
				enabledFlag = value;
				PlayerLoop.EnabledChanged (this, value);
			}
		}
	}

	[AttributeUsage (AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
}
