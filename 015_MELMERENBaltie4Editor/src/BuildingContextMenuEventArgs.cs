/*
 * Carries the glyphs and the context menu being built for them to event handlers, which receive
 * both as read-only fields.
 */
using System;
using System.Windows.Forms;

using MELMEREN.Baltie4.Editor.Glyphs;

namespace MELMEREN.Baltie4.Editor {

    public class BuildingContextMenuEventArgs : EventArgs {

        public readonly ContextMenu ContextMenu;
        public readonly Glyph[] Glyphs;

        /// <summary>
        /// The array and menu are stored as given, with no null check or copy.
        /// </summary>
        public BuildingContextMenuEventArgs(Glyph[] glyphs, ContextMenu contextMenu) {

            this.Glyphs = glyphs;
            this.ContextMenu = contextMenu;
        }
    }
}
