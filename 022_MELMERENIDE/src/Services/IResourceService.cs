using System.IO;
using System.Drawing;
using System.Reflection;

using MELMEREN.XUtility;

namespace MELMEREN.IDE.Services
{
	/// <summary>
	/// This interface describes the resource that is needed for the application.
	/// This gets the resource from the resourceservice so that it is adaptable
	/// to be used in the different resource supplying mechanisms, which can be
	/// like from the resource files, assembly, etc.
	/// </summary>
	public interface IResourceService: IXService
	{
		#region Bitmaps to be added
		/// <summary>
		/// Adds a bitmap from the local physical file.
		/// </summary>
		/// <param name="alias">Alias for the bitmap</param>
		/// <param name="path">Path of the physical file</param>
		void AddBitmap( string alias, string path );
		
		/// <summary>
		/// Adds a bitmap from the assembly.
		/// </summary>
		/// <param name="alias">Alias for the bitmap</param>
		void AddBitmap( string alias, Assembly assembly, string name, bool force );

		/// <summary>
		/// Adds a bitmap from the assembly.
		/// </summary>
		/// <param name="alias">Alias for the bitmap</param>
		void AddBitmap( string alias, Assembly assembly, string name );

		/// <summary>
		/// Adds a bitmap that is already created.
		/// </summary>
		/// <param name="alias">Alias for the bitmap</param>
		/// <param name="bitmap">The bitmap to be added.</param>
		void AddBitmap( string alias, Bitmap bitmap );

		/// <summary>
		/// Adds a bitmap as a stream.
		/// </summary>
		/// <param name="alias">Alias for the bitmap</param>
		void AddBitmap( string alias, Stream stream );

		/// <summary>
		/// Queries the specified bitmap as per the alias.
		/// </summary>
		Bitmap GetBitmap( string alias );
		#endregion
	}
}
