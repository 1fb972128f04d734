// Boots the game the way the start program does, in a save folder of its own, and plays commands.
using System;
using System.IO;
using System.Linq;
using Play;

namespace Tests
{
	public sealed class Session : IDisposable
	{
		public readonly string Folder;
		public readonly GameHost Host;

		public Session (string folder = null)
		{
			Folder = folder ?? Path.Combine (Path.GetTempPath (), "game-test-" + Guid.NewGuid ().ToString ("N"));
			Host = GameHost.Start (Folder);
		}

		/// <summary>A new player past the first start: the disclaimer, the welcome, a named character and
		/// the greeting.</summary>
		public static Session NewPlayer ()
		{
			var s = new Session ();
			s.Run ("wait 12", "tap PopupWindow Click_Button2", "wait 2", "tap _LabelCharName set_value Satoshi",
				"tap Avatar Click_Save", "wait 4", "tap SpeechBubble Click_Bubble", "wait 2");
			return s;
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
		}
	}
}
