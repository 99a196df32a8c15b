namespace MELMEREN.TextDocument {
	using MELMEREN.SourceCode;

}
