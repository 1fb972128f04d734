// Boots the game the way the start program does, in a save folder of its own, and plays commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Play;

namespace Tests
{
	public sealed class Session : IDisposable
	{
		public readonly string Folder;
		public readonly GameHost Host;

		// The tests play many games in one process: each starts from the statics a new process has.
		static List<Action> restoreStatics;

		static void ResetStatics ()
		{
			if (restoreStatics == null) {
				restoreStatics = new List<Action> ();
				var assemblies = new[] { typeof (PanelMain).Assembly, typeof (UnityEngine.PlayerLoop).Assembly };
				foreach (Type t in assemblies.SelectMany (a => a.GetTypes ()).Where (t => !t.IsGenericTypeDefinition))
					foreach (FieldInfo f in t.GetFields (BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where (f => !f.IsLiteral))
						restoreStatics.Add (Snapshot (f));
			}
			foreach (Action restore in restoreStatics)
				restore ();
		}

		static Action Snapshot (FieldInfo f)
		{
			object value = f.GetValue (null);
			if (!f.IsInitOnly)
				return () => f.SetValue (null, value);
			if (value is IList list && !list.IsFixedSize) {
				object[] items = list.Cast<object> ().ToArray ();
				return () => { list.Clear (); foreach (object o in items) list.Add (o); };
			}
			if (value is IDictionary dict) {
				var items = dict.Keys.Cast<object> ().Select (k => new KeyValuePair<object, object> (k, dict [k])).ToArray ();
				return () => { dict.Clear (); foreach (var e in items) dict [e.Key] = e.Value; };
			}
			if (value != null && value.GetType () == typeof (InitScripts.GameVars)) {
				FieldInfo[] fields = value.GetType ().GetFields (BindingFlags.Instance | BindingFlags.Public);
				object[] values = fields.Select (x => x.GetValue (value)).ToArray ();
				return () => { for (int i = 0; i < fields.Length; i++) fields [i].SetValue (value, values [i]); };
			}
			return () => { };
		}

		readonly StringWriter log = new StringWriter ();
		readonly TextWriter console = Console.Out;

		/// <summary>What the game printed in this session.</summary>
		public string Log { get { return log.ToString (); } }

		public Session (string folder = null)
		{
			ResetStatics ();
			// The same draws each run, so that what the game picks at random repeats.
			UnityEngine.Random.InitState (7);
			Console.SetOut (log);
			Folder = folder ?? Path.Combine (Path.GetTempPath (), "game-test-" + Guid.NewGuid ().ToString ("N"));
			Host = GameHost.Start (Folder);
		}

		/// <summary>A new player past the first start: the disclaimer, the welcome, a named character and
		/// the greeting.</summary>
		public static Session NewPlayer ()
		{
			var s = new Session ();
			s.Run ("wait 12", "tap Button2", "wait 2", "tap _LabelCharName set_value Satoshi",
				"tap Avatar Click_Save", "wait 4", "tap SpeechBubble Click_Bubble", "wait 2");
			return s;
		}

		/// <summary>A player past the tutorial, with the screen clear of popups.</summary>
		public static Session Player ()
		{
			var s = NewPlayer ();
			TaskSystem.Instance.SkipTutorial (true);
			s.Run ("wait 1");
			PopupWindow.Instance.CloseAll ();
			s.Run ("wait 1");
			return s;
		}

		public static void GiveHyperbits (long hb)
		{
			PanelMain.Instance._currentHyperbit = hb;
			PanelMain.Instance.HyperbitUpdate ();
		}

		/// <summary>Opens the phone and an app, as the player taps them.</summary>
		public void OpenApp (string name)
		{
			Run ("tap SmartPhone OnClick_PhoneButton", "wait 1", "tap SmartPhone Click_OpenApp_" + name, "wait 1");
		}

		/// <summary>Plays on a second at a time until the condition holds; false if it never did.</summary>
		public bool WaitFor (Func<bool> condition, int maxSeconds)
		{
			for (int i = 0; i < maxSeconds && !condition (); i++)
				Run ("wait 1");
			return condition ();
		}

		public string Run (params string[] commands)
		{
			var output = new StringWriter ();
			foreach (string c in commands)
				Host.Command (c, output);
			return output.ToString ();
		}

		public string Screen { get { return string.Join ("\n", Host.Screen ()); } }

		public void Dispose ()
		{
			Host.Dispose ();
			Console.SetOut (console);
		}
	}
}
