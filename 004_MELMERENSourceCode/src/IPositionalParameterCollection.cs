/*
 * Typed list of positional arguments, passed with the named ones to
 * ILanguageFormatter.FormatArguments; IndexOf and Insert give position-based access to the
 * arguments.
 */
namespace MELMEREN.SourceCode {
	public interface IPositionalParameterCollection : IChangeReportingCollection {
		void CopyTo(IPositionalParameter[] array, int index);
		int Add(IPositionalParameter value);
		bool Contains(IPositionalParameter value);
		int IndexOf(IPositionalParameter value);
		void Insert(int index, IPositionalParameter value);
		void Remove(IPositionalParameter value);
		IPositionalParameter this[int index] { get; }
	}
}
