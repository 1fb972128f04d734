// The host around the scene: the save folder, the settings server on this machine, the player's
// commands (taps, waiting, reading the screen) and the end of a session.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;

namespace Play
{
	public sealed class GameHost : IDisposable
	{
		readonly HttpListener server = new HttpListener ();
		bool ended;

		/// <summary>Points the save folder and the settings server at this machine, loads the scene and
		/// plays its first second.</summary>
		public static GameHost Start (string saveFolder)
		{
			Directory.CreateDirectory (saveFolder);
			Application.persistentDataPath = Path.GetFullPath (saveFolder);
			var host = new GameHost ();
			host.StartSettingsServer ();
			Scene.Load ();
			PlayerLoop.Run (1f);
			return host;
		}

		void StartSettingsServer ()
		{
			var probe = new TcpListener (IPAddress.Loopback, 0);
			probe.Start ();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop ();
			string prefix = string.Format ("http://127.0.0.1:{0}/", port);
			server.Prefixes.Add (prefix);
			server.Start ();
			ServerSettings.URL = prefix + "settings";
			ServerSettings.URLTime = prefix + "time";
			string settings = File.ReadAllText (Path.Combine (AppContext.BaseDirectory, "settings.json"));
			new Thread (() => {
				while (server.IsListening) {
					HttpListenerContext ctx;
					try {
						ctx = server.GetContext ();
					} catch (Exception) {
						return;
					}
					try {
						string path = ctx.Request.Url.AbsolutePath;
						byte[] body = Encoding.UTF8.GetBytes (path == "/time" ? DateTime.UtcNow.ToString ("o") : path == "/settings" ? settings : "");
						ctx.Response.StatusCode = path == "/time" || path == "/settings" ? 200 : 404;
						ctx.Response.OutputStream.Write (body, 0, body.Length);
						ctx.Response.Close ();
					} catch (Exception) {
						// The game went away before its answer: nothing to do.
					}
				}
			}) { IsBackground = true }.Start ();
		}

		/// <summary>Runs one command line; false when the session ends.</summary>
		public bool Command (string line, TextWriter output)
		{
			List<string> words = Split (line);
			if (words.Count == 0)
				return true;
			switch (words [0]) {
			case "tap":
				if (words.Count < 2) {
					output.WriteLine ("usage: tap OBJECT [METHOD [ARG...]]");
					return true;
				}
				string error = Tap (words [1], words.Count > 2 ? words [2] : null, words.Skip (3).ToArray ());
				if (error != null)
					output.WriteLine (error);
				// The finger lifts in the frame after the touch, as the game's input checks see it.
				Input.Touches.Add (new Touch { phase = TouchPhase.Ended });
				PlayerLoop.Frame ();
				Input.Touches.Clear ();
				return true;
			case "wait":
				float seconds;
				if (words.Count < 2 || !float.TryParse (words [1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds)) {
					output.WriteLine ("usage: wait SECONDS");
					return true;
				}
				PlayerLoop.Run (seconds);
				return true;
			case "screen":
				foreach (string s in Screen ())
					output.WriteLine (s);
				return true;
			case "quit":
				Quit ();
				return false;
			default:
				output.WriteLine ("unknown command: " + words [0]);
				return true;
			}
		}

		static List<string> Split (string line)
		{
			var words = new List<string> ();
			var current = new StringBuilder ();
			bool quoted = false, any = false;
			foreach (char c in line.Trim ()) {
				if (c == '"') {
					quoted = !quoted;
					any = true;
				} else if (char.IsWhiteSpace (c) && !quoted) {
					if (any)
						words.Add (current.ToString ());
					current.Clear ();
					any = false;
				} else {
					current.Append (c);
					any = true;
				}
			}
			if (any)
				words.Add (current.ToString ());
			return words;
		}

		/// <summary>A touch on an object, as the scene's buttons deliver it: a named click handler of its
		/// scripts, or OnPress(true), OnPress(false) and OnClick. Returns an error, or null.</summary>
		public string Tap (string objectName, string method = null, params string[] args)
		{
			GameObject go = GameObject.Find (objectName);
			if (go == null)
				return "no active object: " + objectName;
			UIButton button = go.GetComponent<UIButton> ();
			if (button != null && !button.isEnabled)
				return "button is disabled: " + objectName;
			UICamera.currentTouchID = 0;
			try {
				if (method == null) {
					// A touch reaches an object only while its collider, where it has one, is on.
					Collider collider = go.GetComponent<Collider> ();
					if (collider != null && !collider.enabled)
						return "nothing there takes a touch: " + objectName;
					go.SendMessage ("OnPress", true, SendMessageOptions.DontRequireReceiver);
					go.SendMessage ("OnPress", false, SendMessageOptions.DontRequireReceiver);
					go.SendMessage ("OnClick", SendMessageOptions.DontRequireReceiver);
					return null;
				}
				foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour> ()) {
					MethodInfo m = mb.GetType ().GetMethods (BindingFlags.Instance | BindingFlags.Public)
						.FirstOrDefault (x => x.Name == method && x.GetParameters ().Length >= args.Length);
					if (m == null)
						continue;
					if (!Touchable (mb, method))
						return "not a touch: " + method + " on " + objectName;
					object[] values = m.GetParameters ().Select ((p, i) => Argument (p.ParameterType, i < args.Length ? args [i] : null, go)).ToArray ();
					try {
						m.Invoke (mb, values);
					} catch (TargetInvocationException e) {
						Debug.LogException (e.InnerException);
					}
					return null;
				}
				return "no handler " + method + " on " + objectName;
			} finally {
				UICamera.currentTouchID = -1;
			}
		}

		/// <summary>Only what a finger can do: a click handler, or typing into an input. Debug handlers
		/// answer only while the game's debug menu is on, as their buttons show only then.</summary>
		static bool Touchable (MonoBehaviour mb, string method)
		{
			if (method == "set_value")
				return mb is UIInput;
			if (!method.StartsWith ("Click") && !method.StartsWith ("OnClick"))
				return false;
			return InitScripts.GameVars.Instance.DebugMenu || !(mb is AppDebug || method.Contains ("Debug"));
		}

		static object Argument (Type type, string text, GameObject sender)
		{
			if (text == null)
				return type == typeof (GameObject) || type == typeof (object) ? sender : type.IsValueType ? Activator.CreateInstance (type) : null;
			if (type.IsEnum)
				return Enum.Parse (type, text);
			GameObject named = GameObject.Find (text);
			if (type == typeof (GameObject))
				return named;
			if (typeof (Component).IsAssignableFrom (type))
				return named?.GetComponent (type);
			if (type == typeof (object) && named != null)
				// An item argument: the game's script on the named object (a menu item and the like).
				return named.GetComponents<MonoBehaviour> ().FirstOrDefault (m => m.GetType ().Assembly != typeof (MonoBehaviour).Assembly);
			return Convert.ChangeType (text, type, System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>What the screen shows: each active label's path and text, the popup's labels only while
		/// it is open.</summary>
		public IEnumerable<string> Screen ()
		{
			PopupWindow popup = PopupWindow.Instance;
			bool open = popup != null && popup.isVisible;
			if (open)
				yield return "[popup open]";
			foreach (GameObject go in PlayerLoop.AllObjects ().Where (g => g.activeInHierarchy))
				foreach (UILabel label in go.GetComponents<UILabel> ())
					if (label.enabled && label.text.Length > 0 && (open || popup == null || !go.transform.IsChildOf (popup.transform)))
						yield return go.transform.GetPath () + ": " + label.text.Replace ("\n", " | ");
		}

		/// <summary>Ends the session as the device does: the game is paused, then quit, and the engine
		/// writes the preferences.</summary>
		public void Quit ()
		{
			if (ended)
				return;
			ended = true;
			PlayerLoop.SendToAll ("OnApplicationPause", true);
			PlayerLoop.Frame ();
			PlayerLoop.SendToAll ("OnApplicationQuit", null);
			PlayerPrefs.Save ();
		}

		public void Dispose ()
		{
			Quit ();
			server.Stop ();
			server.Close ();
		}
	}
}
