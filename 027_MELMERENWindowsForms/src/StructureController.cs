namespace MELMEREN.Windows.Forms {
}
