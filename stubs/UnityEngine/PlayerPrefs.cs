// Stand-in for the game engine (UnityEngine): PlayerPrefs, WWW and WWWForm.
// A replacement that does the real work: preferences are kept in a file in
// Application.persistentDataPath (written on Save, as the engine writes them), and WWW fetches
// http and file URLs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine (Application.persistentDataPath, "playerprefs.json"); } }

		static Dictionary<string, object> Prefs {
			get {
				if (prefs == null || loadedFrom != FilePath) {
					loadedFrom = FilePath;
					prefs = new Dictionary<string, object> ();
					if (File.Exists (FilePath)) {
						var stored = JsonConvert.DeserializeObject<Dictionary<string, KeyValuePair<string, string>>> (File.ReadAllText (FilePath));
						foreach (var e in stored) {
							string kind = e.Value.Key, text = e.Value.Value;
							prefs [e.Key] = kind == "i" ? int.Parse (text) : kind == "f" ? (object)float.Parse (text, System.Globalization.CultureInfo.InvariantCulture) : text;
						}
					}
				}
				return prefs;
			}
		}

		public static void SetInt (string key, int value) { Prefs [key] = value; }
		public static void SetFloat (string key, float value) { Prefs [key] = value; }
		public static void SetString (string key, string value) { Prefs [key] = value ?? ""; }
		public static int GetInt (string key) { return GetInt (key, 0); }
		public static int GetInt (string key, int defaultValue) { return Prefs.TryGetValue (key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat (string key) { return GetFloat (key, 0f); }
		public static float GetFloat (string key, float defaultValue) { return Prefs.TryGetValue (key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString (string key) { return GetString (key, ""); }
		public static string GetString (string key, string defaultValue) { return Prefs.TryGetValue (key, out object v) && v is string s ? s : defaultValue; }
		public static bool HasKey (string key) { return Prefs.ContainsKey (key); }
		public static void DeleteKey (string key) { Prefs.Remove (key); }

		public static void Save ()
		{
			var stored = new Dictionary<string, KeyValuePair<string, string>> ();
			foreach (var e in Prefs) {
				string kind = e.Value is int ? "i" : e.Value is float ? "f" : "s";
				string text = e.Value is float f ? f.ToString ("R", System.Globalization.CultureInfo.InvariantCulture) : e.Value.ToString ();
				stored [e.Key] = new KeyValuePair<string, string> (kind, text);
			}
			Directory.CreateDirectory (Application.persistentDataPath);
			File.WriteAllText (FilePath, JsonConvert.SerializeObject (stored));
		}
	}

	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>> ();
		public void AddField (string fieldName, string value) { fields.Add (new KeyValuePair<string, string> (fieldName, value ?? "")); }
		public void AddField (string fieldName, int value) { AddField (fieldName, value.ToString ()); }
	}

	public class WWW : IDisposable
	{
		static readonly HttpClient client = NewClient ();

		static HttpClient NewClient ()
		{
			var c = new HttpClient { Timeout = TimeSpan.FromSeconds (20) };
			// Each request has a connection of its own, as a phone's short requests do.
			c.DefaultRequestHeaders.ConnectionClose = true;
			return c;
		}
		readonly Task task;
		byte[] data = new byte[0];
		string failure;

		public string url { get; private set; }

		public WWW (string url) : this (url, (WWWForm)null) { }
		public WWW (string url, WWWForm form)
		{
			this.url = url;
			task = Task.Run (() => Fetch (url, form));
		}

		async Task Fetch (string address, WWWForm form)
		{
			try {
				var uri = new Uri (address);
				if (uri.IsFile) {
					data = File.ReadAllBytes (uri.LocalPath);
					return;
				}
				HttpResponseMessage response = form == null ? await client.GetAsync (uri)
					: await client.PostAsync (uri, new FormUrlEncodedContent (form.fields));
				data = await response.Content.ReadAsByteArrayAsync ();
				if (!response.IsSuccessStatusCode)
					failure = (int)response.StatusCode + " " + response.ReasonPhrase;
			} catch (Exception e) {
				failure = e.GetBaseException ().Message;
			}
		}

		/// <summary>Done once the answer is in: the frame waits for it, so a request takes the same game
		/// time however fast the machine answers.</summary>
		public bool isDone { get { task.Wait (); return true; } }
		/// <summary>
		/// This blocks like isDone and so only ever reads 1, unlike the engine, which reports the
		/// share downloaded while the request runs.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error { get { task.Wait (); return failure; } }
		public byte[] bytes { get { task.Wait (); return data; } }
		public string text { get { task.Wait (); return Encoding.UTF8.GetString (data); } }
		/// <summary>
		/// This Dispose does nothing, whereas the engine's WWW aborts an unfinished request when
		/// disposed.
		/// </summary>
		public void Dispose () { }
	}
}
