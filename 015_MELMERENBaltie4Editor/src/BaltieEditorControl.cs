#region using

using System.Windows.Forms;
using System.ComponentModel;

using MELMEREN;
using MELMEREN.XUtility;
using MELMEREN.Windows.Forms;

using MELMEREN.SourceCode;
using MELMEREN.Baltie4.Editor.Glyphs;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.IconCode;

using MELMEREN.IDE.Services;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;

#endregion

namespace MELMEREN.Baltie4.Editor
{
}
