namespace MELMEREN.TextDocument {
}
