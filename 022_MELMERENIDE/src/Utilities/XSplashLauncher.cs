using System;
using System.Threading;
using System.Windows.Forms;

using MELMEREN.IDE.Controls;

namespace MELMEREN.IDE.Utilities
{
	/// <summary>
	/// The IDE's splash: shows the splash form with the application's name while the IDE starts.
	/// Windows Forms under Mono does not stand two threads drawing and creating controls at once,
	/// so the starting thread waits until the splash has drawn itself (<see cref="WaitUntilDrawn"/>),
	/// and the splash thread then waits until the main window is made (<see cref="Release"/>).
	/// </summary>
	public class XSplashLauncher : AbstractSplashLauncher
	{
		private readonly string applicationName;
		private readonly ManualResetEvent drawn = new ManualResetEvent(false);
		private readonly ManualResetEvent released = new ManualResetEvent(false);

		public XSplashLauncher(string applicationName)
		{
			if (applicationName == null) throw new ArgumentNullException("applicationName");
			this.applicationName = applicationName;
		}

		protected override Form CreateSplashForm()
		{
			Form form = new SplashForm(applicationName);
			form.Controls[0].Paint += new PaintEventHandler(splashName_Paint);
			return form;
		}

		public void WaitUntilDrawn()
		{
			drawn.WaitOne();
		}

		public void Release()
		{
			released.Set();
		}

		/// <summary>
		/// The hold is posted, so it begins once the name's drawing is done.
		/// </summary>
		private void splashName_Paint(object sender, PaintEventArgs e)
		{
			((Control)sender).Paint -= new PaintEventHandler(splashName_Paint);
			((Control)sender).BeginInvoke(new MethodInvoker(HoldSplash));
		}

		private void HoldSplash()
		{
			drawn.Set();
			released.WaitOne();
		}
	}
}
