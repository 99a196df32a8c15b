/*
 * Describes a parameter list as a collection of fixed parameters plus one settable array
 * parameter, with its own change event.
 */
namespace MELMEREN.SourceCode {
	public interface IFormalParameterList : IChangeNotifier, IHasReadOnly {
		IFixedFormalParameterCollection FixedParameters { get; }
		event ChangeEventHandler ArrayParameterChanged;
		IArrayFormalParameter ArrayParameter { get; set; }
	}
}
