/*
 * Typed list of named arguments; ILanguageFormatter.FormatArguments takes it together with the
 * list of positional arguments.
 */
namespace MELMEREN.SourceCode {
	public interface INamedParameterCollection : IChangeReportingCollection {
		void CopyTo(INamedParameter[] array, int index);
		int Add(INamedParameter value);
		bool Contains(INamedParameter value);
		int IndexOf(INamedParameter value);
		void Insert(int index, INamedParameter value);
		void Remove(INamedParameter value);
		INamedParameter this[int index] { get; }
	}
}
