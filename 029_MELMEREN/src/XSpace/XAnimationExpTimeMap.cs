using System;
using System.Globalization;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// Implements time map presenting time as a power function of time.
	/// </summary>
	public class XAnimationExpTimeMap : IXAnimationTimeMapFunction
	{
		/// <summary>
		/// Gets or sets gamma coefficient.
		/// </summary>
		public double Power { get { return power; } set { power = value; } }

		/// <summary>
		/// Initializes a new instance of this class.
		/// </summary>
		/// <param name="power">Gamma coefficient (make sure it's positive).</param>
		public XAnimationExpTimeMap(double power)
		{
			// Only the constructor checks the sign; the Power setter accepts any value.
			if (power <= 0) throw new ArgumentOutOfRangeException("gamma", power, RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Common.PositiveValueError"));
			this.power = power;
		}

		/// <summary>
		/// See <see cref="IXAnimationTimeMapFunction.Function"/>.
		/// </summary>
		public double Function(double x)
		{
			// For x in [0,1] the result also stays in [0,1]; a power above 1 starts slowly, e.g.
			// 0.5 with power 2 gives 0.25.
			return Math.Pow(x, power);
		}

		private double power = 0;
	}
}
