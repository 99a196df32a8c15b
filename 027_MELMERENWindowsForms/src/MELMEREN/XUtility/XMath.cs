using System;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// Mathematical helpers shared by the runtime library: angle conversion and normalisation,
	/// interpolation, tolerant float comparison and the process-wide random generator used by
	/// generated programs.
	/// </summary>
	public static class XMath
	{
		#region Constants

		/// <summary>
		/// The number pi as a <see cref="float"/>.
		/// </summary>
		public const float Pi = (float)Math.PI;

		/// <summary>
		/// Two pi, one full turn in radians.
		/// </summary>
		private const double TwoPi = 2.0 * Math.PI;

		/// <summary>
		/// Relative tolerance of <see cref="Equals(float, float)"/>; below a magnitude of 1 it
		/// acts as an absolute tolerance.
		/// </summary>
		private const float Tolerance = 1e-5f;

		#endregion

		#region Angles

		/// <summary>
		/// Converts an angle in degrees to radians.
		/// </summary>
		public static float DegreeToRadian(float degree)
		{
			return (float)(degree * Math.PI / 180.0);
		}

		/// <summary>
		/// Converts an angle in radians to degrees.
		/// </summary>
		public static float RadianToDegree(float radian)
		{
			return (float)(radian * 180.0 / Math.PI);
		}

		/// <summary>
		/// Brings an angle in radians into the range [-pi, pi), so that, for example, 350 degrees
		/// becomes -10 degrees and a difference of two directions is the shorter turn.
		/// </summary>
		public static double NormalizeAngle(double angle)
		{
			double result = angle - TwoPi * Math.Floor((angle + Math.PI) / TwoPi);
			// Rounding can put the result exactly on the excluded upper bound.
			if (result >= Math.PI)
				result -= TwoPi;
			return result;
		}

		/// <summary>
		/// Brings an angle in radians into the range [-pi, pi).
		/// </summary>
		public static float NormalizeAngle(float angle)
		{
			float result = (float)NormalizeAngle((double)angle);
			// A double result just below pi can still round up to pi as a float.
			if (result >= Pi)
				result = -Pi;
			return result;
		}

		#endregion

		#region Interpolation

		/// <summary>
		/// Linear interpolation: <paramref name="from"/> at 0, <paramref name="to"/> at 1.
		/// </summary>
		public static float Interpolate(float from, float to, double relativeTime)
		{
			return (float)(from + (to - from) * relativeTime);
		}

		/// <summary>
		/// Interpolates an angle linearly, so a turn from 10 to 350 degrees goes the long way
		/// through 180 degrees. The result is normalised.
		/// </summary>
		public static float InterpolateAngle(float from, float to, double relativeTime)
		{
			return NormalizeAngle(Interpolate(from, to, relativeTime));
		}

		/// <summary>
		/// Interpolates an angle along the shorter turn, so a turn from 10 to 350 degrees goes
		/// through 0 degrees. The result is normalised.
		/// </summary>
		public static float InterpolateAngleNormalized(float from, float to, double relativeTime)
		{
			double delta = NormalizeAngle((double)to - from);
			return NormalizeAngle((float)(from + delta * relativeTime));
		}

		#endregion

		#region Comparison and geometry

		/// <summary>
		/// Compares two floats with a tolerance that is relative to their magnitude, and absolute
		/// (1e-5) for magnitudes below 1.
		/// </summary>
		public static bool Equals(float a, float b)
		{
			if (a == b)
				return true;
			float scale = Math.Max(1.0f, Math.Max(Math.Abs(a), Math.Abs(b)));
			return Math.Abs(a - b) <= Tolerance * scale;
		}

		/// <summary>
		/// Compares two floats allowing at most <paramref name="maxUlps"/> representable values
		/// between them (units in the last place).
		/// </summary>
		public static bool Equals(float a, float b, int maxUlps)
		{
			if (maxUlps < 0)
				throw new ArgumentOutOfRangeException("maxUlps", maxUlps, string.Empty);
			if (a == b)
				return true;
			if (float.IsNaN(a) || float.IsNaN(b))
				return false;
			long distance = Math.Abs((long)OrderedBits(a) - OrderedBits(b));
			return distance <= maxUlps;
		}

		/// <summary>
		/// Maps the bits of a float onto integers that grow with the float's value, so that
		/// neighbouring floats differ by one, across zero too.
		/// </summary>
		private static int OrderedBits(float value)
		{
			int bits = BitConverter.ToInt32(BitConverter.GetBytes(value), 0);
			return bits < 0 ? int.MinValue - bits : bits;
		}

		/// <summary>
		/// Distance of two points in a plane.
		/// </summary>
		public static float Distance(float x1, float y1, float x2, float y2)
		{
			double dx = x2 - x1;
			double dy = y2 - y1;
			return (float)Math.Sqrt(dx * dx + dy * dy);
		}

		/// <summary>
		/// The smallest power of two that is not less than <paramref name="value"/>; 1 for values
		/// up to 1.
		/// </summary>
		public static int NearestPower2(int value)
		{
			int result = 1;
			while (result < value)
			{
				result = checked(result << 1);
			}
			return result;
		}

		#endregion

		#region Random numbers

		private static XRandomGenerator randomGenerator = new XRandomGenerator();

		/// <summary>
		/// The random generator used by generated programs. It can be replaced by a derived
		/// generator that understands more value types.
		/// </summary>
		public static XRandomGenerator RandomGenerator
		{
			get { return randomGenerator; }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				randomGenerator = value;
			}
		}

		/// <summary>
		/// Picks random values. With one numeric value the result lies in [0, value), with two in
		/// [first, second), both like <see cref="System.Random.Next(int, int)"/>; otherwise one of
		/// the given values is picked.
		/// </summary>
		public class XRandomGenerator
		{
			private readonly Random random = new Random();

			/// <summary>
			/// Returns a random value as described at <see cref="XRandomGenerator"/>.
			/// </summary>
			public virtual T Random<T>(params T[] values)
			{
				if (values == null || values.Length == 0)
					throw new ArgumentException(string.Empty, "values");

				lock (random)
				{
					if (values.Length <= 2 && IsNumeric(typeof(T)))
					{
						double from = values.Length == 1 ? 0.0 : Convert.ToDouble(values[0]);
						double to = Convert.ToDouble(values[values.Length - 1]);
						if (IsIntegral(typeof(T)))
						{
							// Like Random.Next: the upper bound is excluded unless it equals the
							// lower one.
							long low = (long)from;
							long count = (long)to - low;
							if (count < 0)
								throw new ArgumentOutOfRangeException("values");
							long value = low + (long)(random.NextDouble() * count);
							return (T)Convert.ChangeType(value, typeof(T));
						}
						return (T)Convert.ChangeType(from + random.NextDouble() * (to - from), typeof(T));
					}
					return values[random.Next(values.Length)];
				}
			}

			private static bool IsIntegral(Type type)
			{
				return type == typeof(int) || type == typeof(long) || type == typeof(short) ||
					type == typeof(byte) || type == typeof(sbyte) || type == typeof(ushort) ||
					type == typeof(uint) || type == typeof(ulong);
			}

			private static bool IsNumeric(Type type)
			{
				return IsIntegral(type) || type == typeof(float) || type == typeof(double) || type == typeof(decimal);
			}
		}

		#endregion
	}
}
