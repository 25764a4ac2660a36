// Stand-in for FixMath.NET: Fix64, a signed Q31.32 fixed-point number with the arithmetic the files call.
using System;

namespace FixMath.NET {
	public readonly struct Fix64 : IEquatable<Fix64> {
		const int FRACTIONAL_BITS = 32;
		const long ONE = 1L << FRACTIONAL_BITS;

		readonly long rawValue;

		Fix64(long rawValue) {
			this.rawValue = rawValue;
		}

		public static explicit operator Fix64(long value) => new Fix64(value * ONE);
		public static explicit operator long(Fix64 value) => value.rawValue >> FRACTIONAL_BITS;
		public static explicit operator Fix64(double value) => new Fix64((long)Math.Round(value * ONE));
		public static explicit operator double(Fix64 value) => (double)value.rawValue / ONE;
		public static explicit operator float(Fix64 value) => (float)value.rawValue / ONE;

		/// <summary>
		/// Sums, differences and products wrap on overflow in this stub, while FixMath.NET's +, -
		/// and * saturate at MaxValue or MinValue.
		/// </summary>
		public static Fix64 operator +(Fix64 x, Fix64 y) => new Fix64(x.rawValue + y.rawValue);
		public static Fix64 operator -(Fix64 x, Fix64 y) => new Fix64(x.rawValue - y.rawValue);
		public static Fix64 operator *(Fix64 x, Fix64 y) => new Fix64((long)(((Int128)x.rawValue * y.rawValue) >> FRACTIONAL_BITS));

		public static Fix64 operator /(Fix64 x, Fix64 y) {
			if (y.rawValue == 0) throw new DivideByZeroException();
			return new Fix64((long)(((Int128)x.rawValue << FRACTIONAL_BITS) / y.rawValue));
		}

		public static bool operator <(Fix64 x, Fix64 y) => x.rawValue < y.rawValue;
		public static bool operator >(Fix64 x, Fix64 y) => x.rawValue > y.rawValue;

		/// <summary>Sine of an angle in radians.</summary>
		public static Fix64 Sin(Fix64 x) => (Fix64)Math.Sin((double)x);

		/// <summary>Cosine of an angle in radians.</summary>
		public static Fix64 Cos(Fix64 x) => (Fix64)Math.Cos((double)x);

		public bool Equals(Fix64 other) => rawValue == other.rawValue;
		public override bool Equals(object obj) => obj is Fix64 other && rawValue == other.rawValue;
		public override int GetHashCode() => rawValue.GetHashCode();
	}
}
