// Replacement for the MiniJSON readers and writers (MyMiniJSON, Facebook.MiniJSON): objects as
// Hashtable (or Dictionary), arrays as ArrayList (or List), numbers as double. The parsing and
// writing hand on to Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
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
				return Convert (JToken.Parse (json), true);
			} catch (JsonException) {
				return null;
			}
		}

		public static string jsonEncode (object json)
		{
			return JsonConvert.SerializeObject (json);
		}

		internal static object Convert (JToken t, bool hashtables)
		{
			switch (t.Type) {
			case JTokenType.Object:
				if (hashtables) {
					var ht = new Hashtable ();
					foreach (var p in (JObject)t)
						ht [p.Key] = Convert (p.Value, true);
					return ht;
				}
				var d = new Dictionary<string, object> ();
				foreach (var p in (JObject)t)
					d [p.Key] = Convert (p.Value, false);
				return d;
			case JTokenType.Array:
				if (hashtables) {
					var al = new ArrayList ();
					foreach (JToken x in (JArray)t)
						al.Add (Convert (x, true));
					return al;
				}
				var l = new List<object> ();
				foreach (JToken x in (JArray)t)
					l.Add (Convert (x, false));
				return l;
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
	public static class Json
	{
		public static object Deserialize (string json)
		{
			try {
				return json == null ? null : MyMiniJSON.JSON.Convert (JToken.Parse (json), false);
			} catch (JsonException) {
				return null;
			}
		}
		public static string Serialize (object obj) { return JsonConvert.SerializeObject (obj); }
	}
}
