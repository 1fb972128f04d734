// The start: loads the scene and plays it, reading the player's commands on standard input.
//   dotnet run --project play -- SAVEFOLDER
// Commands, one a line: tap OBJECT [METHOD [ARG...]], wait SECONDS, screen, quit.
using System;

namespace Play
{
	public static class Program
	{
		public static int Main (string[] args)
		{
			string saveFolder = args.Length > 0 ? args [0] : UnityEngine.Application.persistentDataPath;
			using (var host = GameHost.Start (saveFolder)) {
				string line;
				while ((line = Console.ReadLine ()) != null) {
					if (!host.Command (line, Console.Out))
						break;
				}
			}
			return 0;
		}
	}
}
