namespace BBDebug
{
	/// <summary>
	/// The game's logger: each call formats its message with the arguments and prints it through
	/// the engine's Debug.
	/// </summary>
	public static class D
	{
		static string Format (object format, object[] args)
		{
			return args == null || args.Length == 0 ? format + "" : string.Format (format + "", args);
		}

		public static void Log (object format, params object[] args) { UnityEngine.Debug.Log (Format (format, args)); }
		public static void LogD (object format, params object[] args) { UnityEngine.Debug.Log (Format (format, args)); }
		public static void LogW (object format, params object[] args) { UnityEngine.Debug.LogWarning (Format (format, args)); }
		public static void LogE (object format, params object[] args) { UnityEngine.Debug.LogError (Format (format, args)); }
	}
}
