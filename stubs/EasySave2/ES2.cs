// Replacement for the Easy Save 2 saving library (ES2, ES2Settings, ES2Reader, ES2Writer): tagged
// values kept in files in Application.persistentDataPath, or in PlayerPrefs where the settings say
// so. A path is "file" or "file?tag=name". Values are written as JSON through Newtonsoft.Json;
// the encryption settings are kept but the stand-in stores plain text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

public class ES2Settings
{
	public enum SaveLocation { File, PlayerPrefs }
	public SaveLocation saveLocation = SaveLocation.File;
	public bool encrypt;
	public string encryptionPassword = "";
}

public static class ES2
{
	static void Split (string path, out string file, out string tag)
	{
		int q = path.IndexOf ("?tag=", StringComparison.Ordinal);
		file = q < 0 ? path : path.Substring (0, q);
		// Everything after "?tag=" becomes the tag, so further path parameters such as
		// "&encrypt=true", which Easy Save 2 reads from the path, stay part of the tag name in
		// this stub.
		tag = q < 0 ? null : path.Substring (q + 5);
	}

	internal static Dictionary<string, string> ReadFile (string file, ES2Settings settings)
	{
		string text = null;
		if (settings.saveLocation == ES2Settings.SaveLocation.PlayerPrefs) {
			if (PlayerPrefs.HasKey (file))
				text = PlayerPrefs.GetString (file);
		} else if (File.Exists (FullPath (file)))
			text = File.ReadAllText (FullPath (file));
		return text == null ? null : JsonConvert.DeserializeObject<Dictionary<string, string>> (text);
	}

	internal static void WriteFile (string file, Dictionary<string, string> tags, ES2Settings settings)
	{
		string text = JsonConvert.SerializeObject (tags);
		if (settings.saveLocation == ES2Settings.SaveLocation.PlayerPrefs) {
			PlayerPrefs.SetString (file, text);
			return;
		}
		Directory.CreateDirectory (Application.persistentDataPath);
		File.WriteAllText (FullPath (file), text);
	}

	static string FullPath (string file) { return Path.Combine (Application.persistentDataPath, file); }

	public static void Save<T> (T value, string path) { Save (value, path, new ES2Settings ()); }
	public static void Save<T> (T value, string path, ES2Settings settings)
	{
		Split (path, out string file, out string tag);
		Dictionary<string, string> tags = ReadFile (file, settings) ?? new Dictionary<string, string> ();
		tags [tag ?? ""] = JsonConvert.SerializeObject (value);
		WriteFile (file, tags, settings);
	}

	public static T Load<T> (string path) { return Load<T> (path, new ES2Settings ()); }
	public static T Load<T> (string path, ES2Settings settings)
	{
		Split (path, out string file, out string tag);
		Dictionary<string, string> tags = ReadFile (file, settings);
		if (tags == null || !tags.TryGetValue (tag ?? "", out string json))
			throw new KeyNotFoundException ("ES2: no data at " + path);
		return JsonConvert.DeserializeObject<T> (json);
	}

	public static bool Exists (string path) { return Exists (path, new ES2Settings ()); }
	public static bool Exists (string path, ES2Settings settings)
	{
		Split (path, out string file, out string tag);
		Dictionary<string, string> tags = ReadFile (file, settings);
		return tags != null && (tag == null || tags.ContainsKey (tag));
	}

	public static void Delete (string path) { Delete (path, new ES2Settings ()); }
	public static void Delete (string path, ES2Settings settings)
	{
		Split (path, out string file, out string tag);
		if (tag != null) {
			Dictionary<string, string> tags = ReadFile (file, settings);
			if (tags != null && tags.Remove (tag))
				WriteFile (file, tags, settings);
		} else if (settings.saveLocation == ES2Settings.SaveLocation.PlayerPrefs)
			PlayerPrefs.DeleteKey (file);
		else if (File.Exists (FullPath (file)))
			File.Delete (FullPath (file));
	}

	public static void SaveRaw (byte[] bytes, string path) { SaveRaw (bytes, path, new ES2Settings ()); }
	/// <summary>
	/// This stub keeps the bytes as Base64 text under a tag in the file's JSON, unlike Easy Save 2,
	/// which writes them as the file's whole content, so only LoadRaw here reads them back.
	/// </summary>
	public static void SaveRaw (byte[] bytes, string path, ES2Settings settings) { Save (Convert.ToBase64String (bytes), path, settings); }
	public static byte[] LoadRaw (string path) { return LoadRaw (path, new ES2Settings ()); }
	public static byte[] LoadRaw (string path, ES2Settings settings) { return Convert.FromBase64String (Load<string> (path, settings)); }
}

public class ES2Writer : IDisposable
{
	readonly string file;
	readonly ES2Settings settings;
	readonly Dictionary<string, string> tags;

	ES2Writer (string file, ES2Settings settings)
	{
		this.file = file;
		this.settings = settings;
		tags = ES2.ReadFile (file, settings) ?? new Dictionary<string, string> ();
	}
	public static ES2Writer Create (string file, ES2Settings settings) { return new ES2Writer (file, settings); }
	public static ES2Writer Create (string file) { return new ES2Writer (file, new ES2Settings ()); }
	public void Write<T> (T value, string tag) { tags [tag] = JsonConvert.SerializeObject (value); }
	public void Save () { ES2.WriteFile (file, tags, settings); }
	public void Dispose () { }
}

public class ES2Reader : IDisposable
{
	readonly Dictionary<string, string> tags;

	ES2Reader (string file, ES2Settings settings)
	{
		tags = ES2.ReadFile (file, settings) ?? new Dictionary<string, string> ();
	}
	public static ES2Reader Create (string file, ES2Settings settings) { return new ES2Reader (file, settings); }
	public static ES2Reader Create (string file) { return new ES2Reader (file, new ES2Settings ()); }
	public string[] GetTags () { return tags.Keys.ToArray (); }
	public T Read<T> (string tag) { return JsonConvert.DeserializeObject<T> (tags [tag]); }
	public T[] ReadArray<T> (string tag) { return JsonConvert.DeserializeObject<T[]> (tags [tag]); }
	public void Dispose () { }
}
