using System;
using System.Runtime.InteropServices;
using ComTypes = System.Runtime.InteropServices.ComTypes;

namespace MELMEREN.IDE.HtmlHelp.Storage
{
	/// <summary>
	/// Base of the wrappers around an opened COM storage: opens its sub-storages and streams, and
	/// can list every file it holds. Subclasses open <see cref="storage"/>.
	/// </summary>
	public class IBaseStorageWrapper : IDisposable
	{
		#region Constants
		// STGM_READ | STGM_SHARE_EXCLUSIVE: elements inside a storage open only exclusively.
		private const int ElementReadMode = 0x10;
		// STGTY_STORAGE and STGTY_STREAM of STATSTG.type.
		private const int StorageType = 1;
		private const int StreamType = 2;
		#endregion

		/// <summary>
		/// The root storage; set by the subclass that opens it.
		/// </summary>
		protected IStorage storage;

		private string baseUrl;
		private readonly FileObjectCollection foundFiles = new FileObjectCollection();

		/// <summary>
		/// The root storage.
		/// </summary>
		public IStorage Storage
		{
			get { return storage; }
		}

		/// <summary>
		/// The path of the storage's file.
		/// </summary>
		public string BaseUrl
		{
			get { return baseUrl; }
			set { baseUrl = value; }
		}

		/// <summary>
		/// The files <see cref="EnumIStorageObject"/> found.
		/// </summary>
		public FileObjectCollection FoundFiles
		{
			get { return foundFiles; }
		}

		/// <summary>
		/// Opens the sub-storage <paramref name="name"/> of <paramref name="parent"/>.
		/// </summary>
		public IStorage OpenSubStorage(IStorage parent, string name)
		{
			if (parent == null)
				throw new ArgumentNullException("parent");
			return parent.OpenStorage(name, IntPtr.Zero, ElementReadMode, IntPtr.Zero, 0);
		}

		/// <summary>
		/// Reads the stream <paramref name="name"/> of <paramref name="parent"/>.
		/// </summary>
		public FileObject OpenUCOMStream(IStorage parent, string name)
		{
			if (parent == null)
				throw new ArgumentNullException("parent");
			ComTypes.IStream stream = parent.OpenStream(name, IntPtr.Zero, ElementReadMode, 0);
			try
			{
				return new FileObject(stream, name);
			}
			finally
			{
				Release(stream);
			}
		}

		/// <summary>
		/// Reads every stream of the storage and its sub-storages into <see cref="FoundFiles"/>.
		/// </summary>
		public virtual void EnumIStorageObject()
		{
			if (storage == null)
				throw new ObjectDisposedException(GetType().Name);
			foundFiles.Clear();
			EnumIStorageObject(storage);
		}

		private void EnumIStorageObject(IStorage parent)
		{
			IEnumSTATSTG elements;
			if (parent.EnumElements(0, IntPtr.Zero, 0, out elements) != 0 || elements == null)
				return;
			try
			{
				ComTypes.STATSTG element;
				int fetched;
				// Next returns S_FALSE (1) with nothing fetched at the end.
				while (elements.Next(1, out element, out fetched) == 0 && fetched == 1)
				{
					if (element.type == StreamType)
					{
						foundFiles.Add(OpenUCOMStream(parent, element.pwcsName));
					}
					else if (element.type == StorageType)
					{
						IStorage subStorage = OpenSubStorage(parent, element.pwcsName);
						try
						{
							EnumIStorageObject(subStorage);
						}
						finally
						{
							Release(subStorage);
						}
					}
				}
			}
			finally
			{
				Release(elements);
			}
		}

		private static void Release(object comObject)
		{
			if (comObject != null && Marshal.IsComObject(comObject))
				Marshal.ReleaseComObject(comObject);
		}

		#region IDisposable Members

		/// <summary>
		/// Releases the root storage.
		/// </summary>
		public void Dispose()
		{
			Release(storage);
			storage = null;
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
