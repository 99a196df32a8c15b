/*
 * Delegate for notifications that the modified state changed, passing the sender and a plain
 * EventArgs with no extra data.
 */
using System;

using MELMEREN.XSpace;

namespace MELMEREN.Baltie2D
{
    public delegate void ModifiedChangedHandler(object sender, EventArgs e);
}
