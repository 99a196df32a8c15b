using System;
using System.Diagnostics;
using System.Globalization;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// Measures a block of code: created in a using statement, it writes the block's description
	/// and elapsed time to the trace listeners when the block ends.
	/// </summary>
	public sealed class TimeDiagnostics : IDisposable
	{
		private readonly string description;
		private readonly Stopwatch watch;

		public TimeDiagnostics(string description)
		{
			this.description = description;
			this.watch = Stopwatch.StartNew();
		}

		#region IDisposable Members

		/// <summary>
		/// Writes the time once; later calls do nothing.
		/// </summary>
		public void Dispose()
		{
			if (this.watch.IsRunning)
			{
				this.watch.Stop();
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} {1:0.###} ms", this.description, this.watch.Elapsed.TotalMilliseconds));
			}
		}

		#endregion
	}
}
