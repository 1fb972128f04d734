// Stand-in for the MasterAudio sound library (DarkTonic.MasterAudio): a sound device stand-in
// that plays nothing and records what it was asked to play, stop and fade, and the mute switch.
using System.Collections.Generic;

namespace DarkTonic.MasterAudio
{
	public static class MasterAudio
	{
		/// <summary>Every sound the game asked for, in order, with "play", "stop" or "fade" before its name.</summary>
		public static readonly List<string> Played = new List<string> ();
		public static bool MixerMuted;

		public static bool PlaySoundAndForget (string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
		{
			Played.Add ("play " + sType);
			return !MixerMuted;
		}
		public static void StopAllOfSound (string sType) { Played.Add ("stop " + sType); }
		public static void FadeOutAllOfSound (string sType, float fadeTime) { Played.Add ("fade " + sType); }
	}
}
