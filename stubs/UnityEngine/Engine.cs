// Stand-in for the game engine (UnityEngine): Time, Debug, Application, Screen, SystemInfo, Input,
// Resources, the engine's components (Camera, AudioSource, ParticleSystem, colliders) and Physics.
// A plain stand-in: a simulated clock, a log on standard output, a phone-sized screen with no touch
// unless the host delivers one, and components that keep their state without drawing or playing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		static double now, real;
		public static float time { get { return (float)now; } }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get { return (float)real; } }
		public static float timeScale = 1f;
		public static int frameCount { get; private set; }

		internal static void Reset ()
		{
			now = real = 0;
			deltaTime = unscaledDeltaTime = 0;
			frameCount = 0;
			timeScale = 1f;
		}

		internal static void Advance (float seconds)
		{
			frameCount++;
			unscaledDeltaTime = seconds;
			deltaTime = seconds * timeScale;
			now += deltaTime;
			real += seconds;
		}
	}

	public static class Debug
	{
		/// <summary>How many errors and exceptions were logged since the start: a host or test reads it.</summary>
		public static int ErrorCount { get; private set; }

		static void Write (string level, object message)
		{
			Console.Out.WriteLine (level + (message ?? "Null"));
		}
		public static void Log (object message) { Write ("", message); }
		public static void Log (object message, Object context) { Write ("", message); }
		public static void LogWarning (object message) { Write ("Warning: ", message); }
		public static void LogWarning (object message, Object context) { Write ("Warning: ", message); }
		public static void LogError (object message) { ErrorCount++; Write ("Error: ", message); }
		public static void LogError (object message, Object context) { LogError (message); }
		public static void LogException (Exception e) { ErrorCount++; Write ("Exception: ", e); }
		public static void LogException (Exception e, Object context) { LogException (e); }
		public static void DrawLine (Vector3 a, Vector3 b) { }
		public static void DrawLine (Vector3 a, Vector3 b, Color c) { }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown }
	public enum DeviceType { Unknown, Handheld, Console, Desktop }

	public static class Application
	{
		/// <summary>The save folder; a host sets it before the scene is set up.</summary>
		public static string persistentDataPath = System.IO.Path.Combine (System.IO.Path.GetTempPath (), "game-save");
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static bool isWebPlayer { get { return false; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static int targetFrameRate = 60;
		public static string version = "1.0";
		public static string bundleIdentifier = "com.game.idle";
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		/// <summary>Every address the game asked the device to open, in order.</summary>
		public static readonly List<string> OpenedURLs = new List<string> ();
		public static bool QuitRequested { get; private set; }

		public static void OpenURL (string url)
		{
			OpenedURLs.Add (url);
			Debug.Log ("[OpenURL] " + url);
		}
		public static void Quit () { QuitRequested = true; }
	}

	public static class Screen
	{
		public static int width = 750;
		public static int height = 1334;
		public static float dpi = 326f;
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Stand-in Phone"; } }
		public static string deviceName { get { return "stand-in"; } }
		public static DeviceType deviceType { get { return DeviceType.Handheld; } }
		public static string deviceUniqueIdentifier { get { return "standin-device-0001"; } }
		public static string operatingSystem { get { return "Android OS 8.0 (stand-in)"; } }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public TouchPhase phase;
	}

	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, A = 97, F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10 }

	/// <summary>Input: no touch, key or mouse unless the host delivers one.</summary>
	public static class Input
	{
		public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode> ();
		public static readonly HashSet<KeyCode> KeysUp = new HashSet<KeyCode> ();
		/// <summary>The fingers on the screen this frame; a host sets them around the frame after a touch.</summary>
		public static readonly List<Touch> Touches = new List<Touch> ();
		public static Touch[] touches { get { return Touches.ToArray (); } }
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static bool GetMouseButton (int button) { return false; }
		public static bool GetMouseButtonDown (int button) { return false; }
		public static bool GetMouseButtonUp (int button) { return false; }
		public static float GetAxis (string axis) { return 0f; }
		public static bool GetKeyDown (KeyCode key) { return KeysDown.Contains (key); }
		public static bool GetKeyUp (KeyCode key) { return KeysUp.Contains (key); }
	}

	public static class Resources
	{
		/// <summary>Assets a host hands in under their resource path; anything else is not there.</summary>
		public static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object> ();
		public static Object Load (string path) { return Assets.TryGetValue (path, out Object o) ? o : null; }
		public static T Load<T> (string path) where T : Object { return Load (path) as T; }
		public static T[] FindObjectsOfTypeAll<T> () where T : Object { return FindObjectsOfTypeAll (typeof (T)).Cast<T> ().ToArray (); }
		public static Object[] FindObjectsOfTypeAll (Type type)
		{
			return PlayerLoop.AllObjects ().SelectMany (g => g.ObjectsOf (type)).ToArray ();
		}
	}

	public class Camera : Behaviour
	{
		public static Camera main { get { return Object.FindObjectOfType<Camera> (); } }
		public Ray ScreenPointToRay (Vector3 p) { return new Ray (p, Vector3.forward); }
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class AudioClip : Object
	{
		public float length = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public float time;
		public bool isPlaying { get; private set; }
		public void Play () { isPlaying = true; }
		public void Stop () { isPlaying = false; time = 0f; }
		public void Pause () { isPlaying = false; }
	}

	public class ParticleSystem : Component
	{
		public float duration = 1f;
		public float time;
		public float startSize = 1f;
		public float startSpeed = 1f;
		public float startRotation;
		public Color startColor = Color.white;
		public bool isPlaying { get; private set; }
		/// <summary>How many particles it was asked to emit: nothing is drawn.</summary>
		public int Emitted { get; private set; }
		public void Play () { isPlaying = true; }
		public void Stop () { isPlaying = false; }
		public void Clear () { }
		public void Emit (int count) { Emitted += count; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}
	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public Vector3 center;
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray (Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
	}

	public struct RaycastHit
	{
		public Collider collider;
	}

	public static class Physics
	{
		/// <summary>No collider stands under a point on a screen that is not drawn.</summary>
		public static RaycastHit[] RaycastAll (Ray ray) { return new RaycastHit[0]; }
	}

	/// <summary>The bridge to the device's Java classes: the device clock answers
	/// (android.os.SystemClock.elapsedRealtime, this machine's time since boot in milliseconds),
	/// every other call answers nothing.</summary>
	public class AndroidJavaClass : IDisposable
	{
		readonly string className;
		public AndroidJavaClass (string className) { this.className = className; }
		public void CallStatic (string method, params object[] args) { }
		public T CallStatic<T> (string method, params object[] args)
		{
			if (className == "android.os.SystemClock" && method == "elapsedRealtime")
				return (T)(object)Environment.TickCount64;
			return default (T);
		}
		public T GetStatic<T> (string field) { return default (T); }
		public void Dispose () { }
	}
}

namespace UnityEngine.UI
{
	/// <summary>The engine's own UI namespace, imported by a script that uses none of it.</summary>
	internal static class Namespace { }
}

namespace UnityEngine.Analytics
{
	public enum Gender { Male, Female, Unknown }
	public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

	/// <summary>Stand-in for the engine's analytics service: events are printed, nothing is sent.</summary>
	public static class Analytics
	{
		public static AnalyticsResult CustomEvent (string name, System.Collections.Generic.IDictionary<string, object> data)
		{
			Debug.Log ("[Analytics] " + name);
			return AnalyticsResult.Ok;
		}
		public static AnalyticsResult CustomEvent (string name) { return CustomEvent (name, null); }
		public static AnalyticsResult SetUserGender (Gender g) { return AnalyticsResult.Ok; }
		public static AnalyticsResult SetUserBirthYear (int year) { return AnalyticsResult.Ok; }
	}
}
