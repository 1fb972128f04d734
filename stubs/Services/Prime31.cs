// Stand-in for the Prime31 platform plugins (notifications, alert prompts, the store's review page
// and the game services' sign-in, leaderboards and saved-game snapshots). Devices and sign-in are
// not rebuilt: notifications are kept in a list, sign-in signs a local player in, and snapshots and
// leaderboard scores are kept in a folder on this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Prime31
{
	/// <summary>
	/// GPGManager events fire before saveSnapshot, loadSnapshot, showSnapshotList and
	/// loadScoresForLeaderboard return, where the real plugin raises them later from native
	/// callbacks. Being signed in is a marker file that lasts across restarts until signOut. A
	/// snapshot is a data file with a .txt description beside it, and a leaderboard is one file per
	/// id holding a single number.
	/// </summary>
	public class AndroidNotificationConfiguration
	{
		public long secondsFromNow;
		public string title, subtitle, tickerText;
		public string extraData = "";
		public string smallIcon = "";
		public string largeIcon = "";
		public bool sound = true;
		public bool vibrate = true;
		public int requestCode;

		public AndroidNotificationConfiguration (long secondsFromNow, string title, string subtitle, string tickerText)
		{
			this.secondsFromNow = secondsFromNow;
			this.title = title;
			this.subtitle = subtitle;
			this.tickerText = tickerText;
		}
	}

	public static class EtceteraAndroid
	{
		/// <summary>The notifications now scheduled, by id.</summary>
		public static readonly Dictionary<int, AndroidNotificationConfiguration> Scheduled = new Dictionary<int, AndroidNotificationConfiguration> ();
		static int nextId = 1;

		public static int scheduleNotification (AndroidNotificationConfiguration config)
		{
			config.requestCode = nextId++;
			Scheduled [config.requestCode] = config;
			Debug.Log ("[Notification] in " + config.secondsFromNow + " s: " + config.title + " - " + config.subtitle);
			return config.requestCode;
		}
		public static void cancelNotification (int id) { Scheduled.Remove (id); }
		public static void cancelAllNotifications () { Scheduled.Clear (); }

		/// <summary>The prompt asks for text; there is no keyboard, so it is cancelled.</summary>
		public static void showAlertPrompt (string title, string message, string promptHint, string promptText, string positiveButton, string negativeButton)
		{
			Debug.Log ("[Prompt] " + title);
			EtceteraAndroidManager.OnPromptCancelled ();
		}
		public static void openReviewPageInPlayStore (bool useAmazon) { Application.OpenURL ("market://details?id=" + Application.bundleIdentifier); }
	}

	public static class EtceteraAndroidManager
	{
		public static event Action<string> promptFinishedWithTextEvent;
		public static event Action promptCancelledEvent;
		internal static void OnPromptCancelled () { promptCancelledEvent?.Invoke (); }
		internal static void OnPromptText (string text) { promptFinishedWithTextEvent?.Invoke (text); }
	}

	public enum GPGSnapshotConflictPolicy { MANUAL, LONGEST_PLAYTIME, LAST_KNOWN_GOOD, MOST_RECENTLY_MODIFIED }

	public class GPGSnapshotMetadata
	{
		public string name;
		public string description;
		public DateTime lastModifiedTimestamp;
	}

	public class GPGSnapshot
	{
		public GPGSnapshotMetadata metadata;
		public byte[] data;
	}

	public class GPGScore
	{
		public string leaderboardId;
		public string playerId;
		public string displayName;
		public string formattedScore;
		public long value;
		public long rank;
	}

	/// <summary>Events of the game services, raised when their calls finish.</summary>
	public static class GPGManager
	{
		public static event Action saveSnapshotSucceededEvent;
		public static event Action<string> saveSnapshotFailedEvent;
		public static event Action<GPGSnapshot> loadSnapshotSucceededEvent;
		public static event Action<string> loadSnapshotFailedEvent;
		public static event Action<GPGSnapshotMetadata> snapshotListUserSelectedSnapshotEvent;
		public static event Action<List<GPGScore>> loadScoresSucceededEvent;

		internal static void Saved (string error) { if (error == null) saveSnapshotSucceededEvent?.Invoke (); else saveSnapshotFailedEvent?.Invoke (error); }
		internal static void Loaded (GPGSnapshot s, string error) { if (s != null) loadSnapshotSucceededEvent?.Invoke (s); else loadSnapshotFailedEvent?.Invoke (error); }
		internal static void Selected (GPGSnapshotMetadata m) { snapshotListUserSelectedSnapshotEvent?.Invoke (m); }
		internal static void Scores (List<GPGScore> s) { loadScoresSucceededEvent?.Invoke (s); }
	}

	public static class PlayGameServices
	{
		public const string LocalPlayerId = "local-player";

		static string Folder (string kind)
		{
			string dir = Path.Combine (Application.persistentDataPath, "game-services", kind);
			Directory.CreateDirectory (dir);
			return dir;
		}

		/// <summary>The signed-in account, kept in the save folder as a device keeps it, until sign-out.</summary>
		static string SignIn { get { return Path.Combine (Folder ("account"), "signed-in"); } }

		public static bool isSignedIn () { return File.Exists (SignIn); }
		public static void authenticate ()
		{
			File.WriteAllText (SignIn, LocalPlayerId);
		}
		public static void signOut () { File.Delete (SignIn); }

		public static void saveSnapshot (string snapshotName, bool createIfMissing, byte[] data, string description, GPGSnapshotConflictPolicy policy)
		{
			if (!isSignedIn ()) {
				GPGManager.Saved ("not signed in");
				return;
			}
			// createIfMissing and the conflict policy are ignored: the write always creates or
			// overwrites the file, so no conflict can arise.
			File.WriteAllBytes (Path.Combine (Folder ("snapshots"), snapshotName), data);
			File.WriteAllText (Path.Combine (Folder ("snapshots"), snapshotName + ".txt"), description ?? "");
			GPGManager.Saved (null);
		}

		public static void loadSnapshot (string snapshotName)
		{
			string file = Path.Combine (Folder ("snapshots"), snapshotName);
			if (!isSignedIn () || !File.Exists (file)) {
				GPGManager.Loaded (null, isSignedIn () ? "snapshot not found" : "not signed in");
				return;
			}
			GPGManager.Loaded (new GPGSnapshot { metadata = Metadata (file), data = File.ReadAllBytes (file) }, null);
		}

		/// <summary>The saved snapshots, newest first, as the list the player picks from.</summary>
		public static List<GPGSnapshotMetadata> Snapshots ()
		{
			return Directory.GetFiles (Folder ("snapshots")).Where (f => !f.EndsWith (".txt")).Select (Metadata)
				.OrderByDescending (m => m.lastModifiedTimestamp).ToList ();
		}

		static GPGSnapshotMetadata Metadata (string file)
		{
			string desc = File.Exists (file + ".txt") ? File.ReadAllText (file + ".txt") : "";
			return new GPGSnapshotMetadata { name = Path.GetFileName (file), description = desc, lastModifiedTimestamp = File.GetLastWriteTime (file) };
		}

		/// <summary>Shows the list of snapshots: the player's pick is the newest one.</summary>
		public static void showSnapshotList (int maxSavedGamesToShow, string title, bool allowAddButton, bool allowDelete)
		{
			GPGSnapshotMetadata newest = isSignedIn () ? Snapshots ().FirstOrDefault () : null;
			if (newest != null)
				GPGManager.Selected (newest);
		}

		public static void submitScore (string leaderboardId, long score)
		{
			// Each submit overwrites the stored number, so a lower score replaces a higher one,
			// unlike a real leaderboard that keeps the player's best.
			File.WriteAllText (Path.Combine (Folder ("leaderboards"), leaderboardId), score.ToString ());
		}

		public static void loadScoresForLeaderboard (string leaderboardId, bool friendsOnly)
		{
			string file = Path.Combine (Folder ("leaderboards"), leaderboardId);
			// friendsOnly is ignored, and the list holds at most the local player, always at rank
			// 1; no other players are ever returned.
			var scores = new List<GPGScore> ();
			if (File.Exists (file)) {
				long v = long.Parse (File.ReadAllText (file));
				scores.Add (new GPGScore { leaderboardId = leaderboardId, playerId = LocalPlayerId, displayName = "You", value = v, formattedScore = v.ToString ("N0"), rank = 1 });
			}
			GPGManager.Scores (scores);
		}

		public static void showLeaderboard (string leaderboardId) { Debug.Log ("[GameServices] leaderboard " + leaderboardId); }
		public static void unlockAchievement (string achievementId, bool showsCompletionNotification) { Debug.Log ("[GameServices] achievement " + achievementId); }
	}
}
