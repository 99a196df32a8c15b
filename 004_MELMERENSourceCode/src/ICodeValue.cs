using System;

namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Provides a generic container for a code value.
	/// </summary>
  [CLSCompliant(false)]
	public interface ICodeValue : IChangeNotifier
	{
		/// <summary>
		/// Gets or sets the value of the code value.
		/// </summary>
		ICode Value
		{
			// Replacing the code is reported through ValueChanged, declared below.
			get;
			set;
		}

		/// <summary>
		/// When the value of the code value is changed.
		/// </summary>
		event ChangeEventHandler ValueChanged;
	}
}
