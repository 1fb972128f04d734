using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Text;
using UnityEngine;

namespace Quamefen
{
	/// <summary>
	/// Helpers shared across the game: number names for big amounts, rounding, time and date text,
	/// Roman numerals, the screen size and cloning a prefab under a parent.
	/// </summary>
	public static class QuameFen
	{
		static readonly string[] Names = { "", "Thousand", "Million", "Billion", "Trillion", "Quadrillion", "Quintillion",
			"Sextillion", "Septillion", "Octillion", "Nonillion", "Decillion", "Undecillion", "Duodecillion", "Tredecillion",
			"Quattuordecillion", "Quindecillion", "Sexdecillion", "Septendecillion", "Octodecillion", "Novemdecillion", "Vigintillion" };
		static readonly string[] ShortNames = { "", "K", "M", "B", "T", "Qa", "Qi", "Sx", "Sp", "Oc", "No", "Dc", "Ud", "Dd", "Td",
			"Qad", "Qid", "Sxd", "Spd", "Ocd", "Nod", "Vg" };

		/// <summary>A number with a name for its size past a million, such as "1.5 Million"; smaller
		/// numbers are written in full with thousands separators.</summary>
		public static string SizeSuffix (decimal value, string format = "{0:0.##}")
		{
			return Math.Abs (value) < 1000 ? string.Format (format, value) : SizeSuffixBig (new BigInteger (Math.Truncate (value)), format);
		}

		public static string SizeSuffixBig (this BigInteger value, string format = "{0:0.##}")
		{
			if (BigInteger.Abs (value) < 1000000)
				return BigInteger.Abs (value) < 1000 ? string.Format (format, (decimal)value) : string.Format ("{0:#,0}", value);
			return Suffixed (value, format, Names, " ");
		}

		public static string SizeSuffixBF (BigNum2.BigFloat value, string format = "{0:0.##}")
		{
			BigInteger whole = value.ToBigInteger ();
			return BigInteger.Abs (whole) < 1000 ? string.Format (format, (double)value) : SizeSuffixBig (whole, format);
		}

		/// <summary>The short form for the coins that rain on the screen, such as "1.5K" or "2.3M".</summary>
		public static string SizeSuffixBigRain (BigInteger value, string format = "{0:0.#}")
		{
			if (BigInteger.Abs (value) < 1000)
				return string.Format (format, (decimal)value);
			return Suffixed (value, format, ShortNames, "");
		}

		static string Suffixed (BigInteger value, string format, string[] names, string gap)
		{
			int digits = BigInteger.Abs (value).ToString ().Length;
			int group = (digits - 1) / 3;
			if (group >= names.Length)
				return string.Format ("{0:0.##}e{1}", (double)(value / BigInteger.Pow (10, digits - 3)) / 100d, digits - 1);
			BigInteger scale = BigInteger.Pow (1000, group - 1);
			decimal shown = (decimal)(value / scale) / 1000m;
			return string.Format (format, shown) + gap + names [group];
		}

		/// <summary>Keeps the three leading digits and zeroes the rest, so 123456 becomes 123000.</summary>
		public static BigInteger RoundTo3DigitValue (BigInteger value)
		{
			int digits = BigInteger.Abs (value).ToString ().Length;
			if (digits <= 3)
				return value;
			BigInteger scale = BigInteger.Pow (10, digits - 3);
			return value / scale * scale;
		}

		/// <summary>A time span as days, hours, minutes and seconds, leaving out the leading zero parts.</summary>
		public static string TimeSpanString (TimeSpan span)
		{
			if (span.TotalDays >= 1)
				return string.Format ("{0}d {1}h {2}m", (int)span.TotalDays, span.Hours, span.Minutes);
			if (span.TotalHours >= 1)
				return string.Format ("{0}h {1}m {2}s", span.Hours, span.Minutes, span.Seconds);
			if (span.TotalMinutes >= 1)
				return string.Format ("{0}m {1}s", span.Minutes, span.Seconds);
			return string.Format ("{0}s", Math.Max (0, span.Seconds));
		}

		public static string ToRomanNumeral (int number)
		{
			if (number <= 0)
				return string.Empty;
			int[] values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
			string[] numerals = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
			var sb = new StringBuilder ();
			for (int i = 0; i < values.Length; i++)
				for (; number >= values [i]; number -= values [i])
					sb.Append (numerals [i]);
			return sb.ToString ();
		}

		/// <summary>The device's short time pattern, hours and minutes.</summary>
		public static string GetTimePattern ()
		{
			return System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
		}

		/// <summary>The screen's diagonal in inches; dpi gets the screen's dots per inch.</summary>
		public static float ScreenInches (out float dpi)
		{
			dpi = Screen.dpi;
			if (dpi <= 0f)
				return 0f;
			float w = Screen.width / dpi, h = Screen.height / dpi;
			return Mathf.Sqrt (w * w + h * h);
		}

		/// <summary>Clones a prefab under a parent, keeping the prefab's local position, rotation and
		/// scale, and names the clone as the prefab.</summary>
		public static GameObject ProperClone (this GameObject prefab, Transform parent)
		{
			GameObject go = UnityEngine.Object.Instantiate (prefab);
			go.name = prefab.name;
			go.transform.SetParent (parent, false);
			go.transform.localPosition = prefab.transform.localPosition;
			go.transform.localRotation = prefab.transform.localRotation;
			go.transform.localScale = prefab.transform.localScale;
			return go;
		}

		public static string Truncate (this string value, int maxLength)
		{
			return string.IsNullOrEmpty (value) || value.Length <= maxLength ? value : value.Substring (0, maxLength);
		}

		/// <summary>Cuts a long text to maxLength characters, ending it with "...".</summary>
		public static string Ellipsis (this string value, int maxLength)
		{
			return string.IsNullOrEmpty (value) || value.Length <= maxLength ? value : value.Substring (0, Math.Max (0, maxLength - 3)) + "...";
		}

		public static string ToYesNoString (this bool value)
		{
			return value ? "Yes" : "No";
		}
	}

	/// <summary>Builds and reads BigFloat numbers.</summary>
	public static class BF
	{
		public static BigNum2.BigFloat num (double value) { return new BigNum2.BigFloat (value); }
		public static BigNum2.BigFloat FromBigInt (BigInteger value) { return new BigNum2.BigFloat (value); }
		public static BigInteger ToBigInt (BigNum2.BigFloat value) { return value.ToBigInteger (); }
	}

	/// <summary>Shuffling, picking and printing lists and dictionaries.</summary>
	public static class MyListExtensions
	{
		public static void Shuffle<T> (this IList<T> list)
		{
			for (int i = list.Count - 1; i > 0; i--) {
				int j = UnityEngine.Random.Range (0, i + 1);
				T tmp = list [i];
				list [i] = list [j];
				list [j] = tmp;
			}
		}

		public static T PickRandom<T> (this IList<T> list)
		{
			return list [UnityEngine.Random.Range (0, list.Count)];
		}

		public static string ToPrettyString<T> (this IEnumerable<T> list)
		{
			return "[" + string.Join (", ", list) + "]";
		}

		public static string ToPrettyString<TKey, TValue> (this IDictionary<TKey, TValue> dict)
		{
			return "{" + string.Join (", ", dict.Select (e => e.Key + ": " + e.Value)) + "}";
		}
	}
}
