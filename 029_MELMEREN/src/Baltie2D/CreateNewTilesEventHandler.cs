/*
 * Handler delegate that receives the sender and a CreateNewTilesEventArgs for the create-new-tiles
 * event.
 */
namespace MELMEREN.Baltie2D
{
    public delegate void CreateNewTilesEventHandler(object sender, CreateNewTilesEventArgs e);
}
