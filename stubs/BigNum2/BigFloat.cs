// Replacement for the BigNum2 big-number library: BigFloat, a decimal number of any size. The
// arithmetic hands on to ExtendedNumerics.BigDecimal; results keep RoundingDigits decimal digits,
// and RoundingMode TRIM cuts the digits past them.
using System;
using System.Numerics;
using ExtendedNumerics;

namespace BigNum2
{
	public struct BigFloat : IComparable<BigFloat>
	{
		public enum RoundingModeType { TRIM, ROUND }

		public static int RoundingDigits = 10;
		public static RoundingModeType RoundingMode = RoundingModeType.TRIM;

		readonly BigDecimal value;

		static BigFloat ()
		{
			BigDecimal.Precision = 60;
		}

		BigFloat (BigDecimal v)
		{
			value = Limit (v);
		}

		public BigFloat (BigInteger v) : this ((BigDecimal)v) { }
		public BigFloat (double v) : this (BigDecimal.Parse (v.ToString ("R", System.Globalization.CultureInfo.InvariantCulture))) { }

		static BigDecimal Limit (BigDecimal v)
		{
			v = BigDecimal.Normalize (v);
			if (v.Exponent >= -RoundingDigits)
				return v;
			BigInteger scale = BigInteger.Pow (10, -RoundingDigits - v.Exponent);
			BigInteger m = RoundingMode == RoundingModeType.TRIM ? BigInteger.Divide (v.Mantissa, scale)
				: BigInteger.Divide (v.Mantissa + (v.Mantissa.Sign >= 0 ? scale / 2 : -scale / 2), scale);
			return BigDecimal.Normalize (new BigDecimal (m, -RoundingDigits));
		}

		/// <summary>The whole part, with the decimals cut off.</summary>
		public BigInteger ToBigInteger ()
		{
			return value.Exponent >= 0 ? value.Mantissa * BigInteger.Pow (10, value.Exponent) : BigInteger.Divide (value.Mantissa, BigInteger.Pow (10, -value.Exponent));
		}

		public static implicit operator BigFloat (BigInteger v) { return new BigFloat (v); }
		public static implicit operator BigFloat (double v) { return new BigFloat (v); }
		public static implicit operator BigFloat (int v) { return new BigFloat ((BigInteger)v); }
		public static explicit operator double (BigFloat v) { return (double)v.value; }
		public static explicit operator BigInteger (BigFloat v) { return v.ToBigInteger (); }

		public static BigFloat operator + (BigFloat a, BigFloat b) { return new BigFloat (a.value + b.value); }
		public static BigFloat operator - (BigFloat a, BigFloat b) { return new BigFloat (a.value - b.value); }
		public static BigFloat operator - (BigFloat a) { return new BigFloat (-a.value); }
		public static BigFloat operator * (BigFloat a, BigFloat b) { return new BigFloat (a.value * b.value); }
		public static BigFloat operator / (BigFloat a, BigFloat b)
		{
			if (b.value == BigDecimal.Zero)
				throw new DivideByZeroException ();
			return new BigFloat (BigDecimal.Divide (a.value, b.value));
		}
		public static bool operator == (BigFloat a, BigFloat b) { return a.value == b.value; }
		public static bool operator != (BigFloat a, BigFloat b) { return a.value != b.value; }
		public static bool operator < (BigFloat a, BigFloat b) { return a.value < b.value; }
		public static bool operator > (BigFloat a, BigFloat b) { return a.value > b.value; }
		public static bool operator <= (BigFloat a, BigFloat b) { return a.value <= b.value; }
		public static bool operator >= (BigFloat a, BigFloat b) { return a.value >= b.value; }
		public int CompareTo (BigFloat other) { return value.CompareTo (other.value); }
		public override bool Equals (object obj) { return obj is BigFloat b && this == b; }
		public override int GetHashCode () { return value.GetHashCode (); }
		public override string ToString () { return value.ToString (System.Globalization.CultureInfo.InvariantCulture); }
	}
}
