// Replacement for the MiniJSON reader and writer (MyMiniJSON; Facebook.MiniJSON is imported and not
// used): objects as Hashtable, arrays as ArrayList, numbers as double. The parsing and writing hand
// on to Newtonsoft.Json.
using System;
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MyMiniJSON
{
	public static class JSON
	{
		/// <summary>Decodes JSON text into Hashtable, ArrayList, string, double, bool or null; bad text gives null.</summary>
		public static object jsonDecode (string json)
		{
			if (json == null)
				return null;
			try {
				return Convert (JToken.Parse (json));
			} catch (JsonException) {
				return null;
			}
		}

		public static string jsonEncode (object json)
		{
			return JsonConvert.SerializeObject (json);
		}

		static object Convert (JToken t)
		{
			switch (t.Type) {
			case JTokenType.Object:
				var ht = new Hashtable ();
				foreach (var p in (JObject)t)
					ht [p.Key] = Convert (p.Value);
				return ht;
			case JTokenType.Array:
				var al = new ArrayList ();
				foreach (JToken x in (JArray)t)
					al.Add (Convert (x));
				return al;
			case JTokenType.Integer:
			case JTokenType.Float:
				return t.Value<double> ();
			case JTokenType.Boolean:
				return t.Value<bool> ();
			case JTokenType.Null:
			case JTokenType.Undefined:
				return null;
			default:
				return t.ToString ();
			}
		}
	}
}

namespace Facebook.MiniJSON
{
	/// <summary>The namespace two scripts import and use nothing from.</summary>
	internal static class Namespace { }
}
