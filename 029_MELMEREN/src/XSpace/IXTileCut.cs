/*
 * Contract for cutting an area into a grid of tiles: tile counts per axis, a total count, one tile
 * width and height, and rectangle lookup by a 2D index or a single index.
 */
using System.Drawing;

namespace MELMEREN.XSpace
{
	public interface IXTileCut
	{

		///////////////////////////////////////////////////////////////////
		// PROPERTIES
		
		int CountX {get;}
		int CountY {get;}
		int Count {get;}
		int TileWidth {get;}
		int TileHeight {get;}

		///////////////////////////////////////////////////////////////////
		// PUBLIC INTERFACE
	
		///////////////////////////////////////////////////////////////////
		// calculations by input
		///////////////////////////////////////////////////////////////////

		void GetTileRectangle(int indexX, int indexY, ref Rectangle rect);
		/// <summary>
		/// The overloads come in pairs: the ref versions fill a Rectangle the caller already holds,
		/// while the others return a new Rectangle value.
		/// </summary>
		Rectangle GetTileRectangle(int indexX, int indexY);
		void GetTileRectangle(int index, ref Rectangle rect);
		Rectangle GetTileRectangle(int index);
	}
}
