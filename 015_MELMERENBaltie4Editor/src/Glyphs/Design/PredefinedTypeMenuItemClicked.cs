/*
 * Callback that receives the type name of a clicked predefined-type menu item.
 */
namespace MELMEREN.Baltie4.Editor.Glyphs.Design {
    public delegate void PredefinedTypeMenuItemClicked(string typeName);
}
