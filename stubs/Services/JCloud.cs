// Stand-in for the JCloud plugin (the iOS cloud store): cloud documents and key-value data kept in
// a folder on this machine. Operations finish at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Documents live under a cloud-documents folder in persistentDataPath. Key-value data sits in one
/// JSON file that is read into memory on first use and written whole by Save. Run maps a missing
/// file or folder to DocumentNotFound and any other IOException to FileSystemError, while other
/// exceptions reach the caller.
/// </summary>
public enum JCloudDocumentError { InvalidPlatform, PluginError, InvalidArguments, DocumentNotFound, InvalidDocument, FileSystemError, CloudUnavailable }

public class JCloudDocumentOperation
{
	public bool finished { get; internal set; }
	public bool success { get; internal set; }
	public JCloudDocumentError? error { get; internal set; }
	public object result { get; internal set; }

	internal static JCloudDocumentOperation Run (Func<object> work)
	{
		var op = new JCloudDocumentOperation { finished = true };
		try {
			op.result = work ();
			op.success = true;
		} catch (FileNotFoundException) {
			op.error = JCloudDocumentError.DocumentNotFound;
		} catch (DirectoryNotFoundException) {
			op.error = JCloudDocumentError.DocumentNotFound;
		} catch (IOException) {
			op.error = JCloudDocumentError.FileSystemError;
		}
		return op;
	}
}

public static class JCloudDocument
{
	static string Root {
		get {
			string dir = Path.Combine (Application.persistentDataPath, "cloud-documents");
			Directory.CreateDirectory (dir);
			return dir;
		}
	}
	static string Full (string path) { return Path.Combine (Root, path.TrimEnd ('/')); }

	public static bool PollCloudDocumentAvailability () { return true; }
	public static JCloudDocumentOperation DirectoryExists (string path) { return JCloudDocumentOperation.Run (() => Directory.Exists (Full (path))); }
	public static JCloudDocumentOperation DirectoryCreate (string path) { return JCloudDocumentOperation.Run (() => { Directory.CreateDirectory (Full (path)); return true; }); }
	public static JCloudDocumentOperation DirectoryGetFiles (string path)
	{
		return JCloudDocumentOperation.Run (() => Directory.GetFiles (Full (path)).Select (Path.GetFileName).ToArray ());
	}
	public static JCloudDocumentOperation FileReadAllBytes (string path) { return JCloudDocumentOperation.Run (() => File.ReadAllBytes (Full (path))); }
	public static JCloudDocumentOperation FileWriteAllBytes (string path, byte[] data) { return JCloudDocumentOperation.Run (() => { File.WriteAllBytes (Full (path), data); return true; }); }
	public static JCloudDocumentOperation FileDelete (string path)
	{
		return JCloudDocumentOperation.Run (() => {
			if (!File.Exists (Full (path)))
				throw new FileNotFoundException (path);
			File.Delete (Full (path));
			return true;
		});
	}
}

public static class JCloudData
{
	static Dictionary<string, string> data;
	static string FilePath { get { return Path.Combine (Application.persistentDataPath, "cloud-data.json"); } }
	static Dictionary<string, string> Data {
		get {
			if (data == null)
				data = File.Exists (FilePath) ? Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>> (File.ReadAllText (FilePath)) : new Dictionary<string, string> ();
			return data;
		}
	}
	public static void SetString (string key, string value) { Data [key] = value; }
	public static string GetString (string key, string defaultValue) { return Data.TryGetValue (key, out string v) ? v : defaultValue; }
	public static bool Save ()
	{
		Directory.CreateDirectory (Application.persistentDataPath);
		File.WriteAllText (FilePath, Newtonsoft.Json.JsonConvert.SerializeObject (Data));
		return true;
	}
	internal static void Forget () { data = null; }
}
