namespace MELMEREN.Windows.Forms {
	#region ActionPriority ==================================================
	#endregion ActionPriority ===============================================
}
