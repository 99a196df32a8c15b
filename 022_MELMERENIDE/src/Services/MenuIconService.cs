/*
 * Supplies the IDE's menu icons through one ImageListManager. InitializeService builds the manager
 * once: it decodes a single embedded PNG image strip and passes it to AddImageStrip together with
 * an ordered array of command names such as "File.Open". Icons throws InvalidOperationException
 * before initialization and again after disposal, and IsInitialized reports the same condition.
 * Repeated InitializeService calls keep the existing manager, and Dispose releases it, so a later
 * InitializeService would build a new one.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using MELMEREN.XUtility;
using MELMEREN.Windows.Forms;

namespace MELMEREN.IDE.Services
{
	internal class MenuIconService : AbstractXService, IMenuIconService
	{
		/// <summary>
		/// Null before InitializeService and again after Dispose(true); this is the only state the
		/// service keeps.
		/// </summary>
		ImageListManager imageListManager;

		public ImageListManager Icons
		{
			get 
			{
				if (imageListManager == null)
				{
					// This throws when the caller asks before InitializeService or after Dispose.
					throw new InvalidOperationException();
				}
				return imageListManager;
			}
		}

		public override bool IsInitialized
		{
			get
			{
				return imageListManager != null;
			}
		}

		public override void InitializeService()
		{
			// Base class initialization runs before the manager is built.
			base.InitializeService ();
			// This guard makes a second call do nothing instead of loading the strip again.
			if (imageListManager == null)
			{
				imageListManager = new ImageListManager();

				// The resource name must match the embedded file exactly, because
				// GetManifestResourceStream returns null when no resource has that name.
				Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("MELMEREN.IDE.Services.Images.MenuIcons.General.png");
				// The names are passed as one ordered array whose first entry is the empty string,
				// so inserting, removing or reordering an entry shifts the position at which every
				// later name is passed alongside the strip.
				imageListManager.AddImageStrip(new string[]{
															  "",
															  "File.New",
															  "File.Open",
															  "File.Save",
															  "File.SaveAs",
															  "File.Export",
															  "File.Statistics",
															  "File.Exit",
															  "Edit.Undo",
															  "Edit.Redo",
															  "Edit.Cut",
															  "Edit.Copy",
															  "Edit.Delete",
															  "Edit.Paste",
															  "Edit.SelectAll",
															  "Edit.Deselect",
															  "Edit.DeleteAll",
															  "Help.Help",
															  "WWW.SendFeedback",
															  "WWW.UserAccount",
															  "WWW.Activation",
															  "Help.About",
															  "View.Fullscreen",
															  "View.FullscreenOff",
															  "Build.Start",
															  "Build.BreakAll",
															  "Build.Stop",
															  "WWW.MELMERENWebSite",
															  "Edit.DeleteScene",
															  "Edit.DeleteCommands",
															  "Build.BuildEvent",
															  "Build.Error",
															  "View.ShowCSharpCode",
															  "Debugger.ExecutionPoint",
															  "Debugger.CurrentFrame",
															  "Edit.Restore",
															  "Debugger.Breakpoint",
															  "Debugger.BreakpointInactive",
															  "Debugger.BreakpointNoSymbols",
															  "File.OpenScene",
															  "File.SaveScene",
															  "Edit.Find",
															  "Edit.Replace",
															  "View.OutputWindow",
															  "View.StackCallWindow",
															  "View.ThreadsWindow",
															  "View.BreakpointsWindow",
															  "View.WatchLocalsWindow",
															  "View.WatchThisWindow",
															  "View.Options",
															  "Build.StartWithoutDebugging",
															  "Build.BuildProject",
															  "Build.StepIn",
															  "Build.StepOver",
															  "Build.StepOut",
															  "Edit.Properties",
															  "View.ObjectBrowser",
															  "File.Export.VisualStudio",
															  "Layout.Align.Lefts",
															  "Layout.Align.Centers",
															  "Layout.Align.Rights",
															  "Layout.Align.Tops",
															  "Layout.Align.Middles",
															  "Layout.Align.Bottoms",
															  "Layout.MakeSameSize.Width",
															  "Layout.MakeSameSize.SizeToGrid",
															  "Layout.MakeSameSize.Height",
															  "Layout.MakeSameSize.Both",
															  "Layout.HorizontalSpacing.MakeEqual",
															  "Layout.HorizontalSpacing.Increase",
															  "Layout.HorizontalSpacing.Decrease",
															  "Layout.HorizontalSpacing.Remove",
															  "Layout.VerticalSpacing.MakeEqual",
															  "Layout.VerticalSpacing.Increase",
															  "Layout.VerticalSpacing.Decrease",
															  "Layout.VerticalSpacing.Remove",
															  "Layout.Center.Horizontal",
															  "Layout.Center.Vertical",
															  "File.Import"
														  }, ImageUtility.FromStreamFast(stream));
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Only the managed manager is released, and only when disposing is true; setting it to
			// null makes IsInitialized return false and Icons throw.
			if (disposing && imageListManager != null)
			{
				imageListManager.Dispose();
				imageListManager = null;
			}
			// Base disposal runs after this class has cleaned up its own state.
			base.Dispose (disposing);
		}
	}
}
