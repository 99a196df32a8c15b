using System.Drawing;

using MELMEREN.XUtility;

namespace MELMEREN.IDE.Services
{
	/// <summary>
	/// This interface describes the image editor used for
	/// editing large icons and image maps.
	/// </summary>
	public interface IImageEditorService : IXService
	{
		#region Edit Icon Image
		/// <summary>
		/// Launches an image editor.
		/// </summary>
		void EditImage( Image image );

		/// <summary>
		/// Launches an image editor.
		/// </summary>
		void EditImage( Image image, bool wait );

		/// <summary>
		/// Launches an image editor.
		/// </summary>
		void EditImage( string fileName );

		/// <summary>
		/// Launches an image editor.
		/// </summary>
		void EditImage( string fileName, bool wait );
		#endregion
	}
}
