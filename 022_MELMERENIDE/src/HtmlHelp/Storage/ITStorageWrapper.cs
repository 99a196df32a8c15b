using System;
using System.IO;
using System.Runtime.InteropServices;

namespace MELMEREN.IDE.HtmlHelp.Storage
{
	/// <summary>
	/// Opens a compiled HTML help (.chm) file through the InfoTech storage system of Windows.
	/// Where that system is missing (outside Windows) the constructor throws
	/// <see cref="NotSupportedException"/>: help files cannot be read there.
	/// </summary>
	public class ITStorageWrapper : IBaseStorageWrapper
	{
		// CLSID_ITStorage, the class of itss.dll that implements ITStorage.
		private static readonly Guid ITStorageClassId = new Guid("5D02926A-212E-11D0-9DF9-00A0C922E6EC");
		// STGM_READ | STGM_SHARE_DENY_WRITE.
		private const int ReadMode = 0x20;

		/// <summary>
		/// Opens the .chm file <paramref name="workPath"/>.
		/// </summary>
		/// <param name="workPath">The path of the .chm file.</param>
		/// <param name="enumStorage">True to read all its files into <see cref="IBaseStorageWrapper.FoundFiles"/>.</param>
		public ITStorageWrapper(string workPath, bool enumStorage)
		{
			if (workPath == null)
				throw new ArgumentNullException("workPath");
			ITStorage itStorage = CreateITStorage();
			try
			{
				storage = itStorage.StgOpenStorage(workPath, IntPtr.Zero, ReadMode, IntPtr.Zero, 0);
			}
			catch (COMException exc)
			{
				throw new FileNotFoundException(exc.Message, workPath, exc);
			}
			finally
			{
				Marshal.ReleaseComObject(itStorage);
			}
			if (storage == null)
				throw new FileNotFoundException(workPath);
			BaseUrl = workPath;
			if (enumStorage)
				EnumIStorageObject();
		}

		private static ITStorage CreateITStorage()
		{
			Type type = null;
			object instance = null;
			try
			{
				type = Type.GetTypeFromCLSID(ITStorageClassId, false);
				if (type != null)
					instance = Activator.CreateInstance(type);
			}
			catch (Exception exc)
			{
				if (exc is OutOfMemoryException)
					throw;
				instance = null;
			}
			ITStorage itStorage = instance as ITStorage;
			if (itStorage == null)
				throw new NotSupportedException("The InfoTech storage system (itss.dll) that reads compiled HTML help files is not available.");
			return itStorage;
		}
	}
}
