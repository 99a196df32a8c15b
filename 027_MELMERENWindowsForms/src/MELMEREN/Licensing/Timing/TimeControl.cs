namespace MELMEREN.Licensing.Timing {
}
