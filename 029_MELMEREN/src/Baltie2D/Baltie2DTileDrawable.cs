/*
 * A tile subtype with no members of its own; ConvertToTile(Baltie2DTile) returns it.
 */
namespace MELMEREN.Baltie2D
{
    public class Baltie2DTileDrawable : Baltie2DTile
    {
        public Baltie2DTileDrawable(Baltie2DTiles tiles, int tile)
            : base(tiles, tile)
        {

        }
    }
}
