namespace MELMEREN.GAC.Fusion.FusionApi
{
	/// <summary>
	/// What IAssemblyCache.UninstallAssembly did (fusion.dll's
	/// IASSEMBLYCACHE_UNINSTALL_DISPOSITION values).
	/// </summary>
	enum AssemblyCacheUninstallDisposition : uint
	{
		Uninstalled = 1,
		StillInUse = 2,
		AlreadyUninstalled = 3,
		DeletePending = 4,
		HasInstallReferences = 5,
		ReferenceNotFound = 6
	}
}
