/*
 * Opens the compound storage file at workPath through the native StgOpenStorage call and throws
 * FileNotFoundException when no storage comes back. It then records the path as BaseUrl and, if
 * asked, enumerates the contents through the base class.
 */
using System;
using System.IO;

namespace MELMEREN.IDE.HtmlHelp.Storage
{
	/// <summary>
	/// 处理CHM文件
	/// </summary>
	public class IStorageWrapper : IBaseStorageWrapper
	{
		/// <summary>
		/// 构析函数 初始化一个chm流
		/// </summary>
		public IStorageWrapper(string workPath, bool enumStorage)
		{
			//打开stm文件
			NativeMethods.StgOpenStorage(workPath, null, 16, IntPtr.Zero, 0, out storage);

			if (storage == null)
				throw new FileNotFoundException(workPath);
			BaseUrl = workPath;
			System.Runtime.InteropServices.ComTypes.STATSTG stat = new System.Runtime.InteropServices.ComTypes.STATSTG();
			storage.Stat(out stat, 1);

			if (enumStorage)
				base.EnumIStorageObject();
		}

		public override void EnumIStorageObject()
		{
			base.EnumIStorageObject();
		}

	}
}
