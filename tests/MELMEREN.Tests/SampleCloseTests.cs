extern alias Sample011;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using MELMEREN.Baltie;
using MELMEREN.XSpace;
using MELMEREN.XUtility;
using Xunit;

namespace MELMEREN.Tests
{
	// Closing a pupil's program while its Balties walk on threads of their own ends it: the
	// window's disposal ends every animation thread before it disposes the world, which a
	// walking Baltie would otherwise wait for while holding its own lock.
	public class SampleCloseTests
	{
		[Fact]
		public void ClosingTheWindowWhileSixBaltiesWalkEndsTheProgramAndItsThreads()
		{
			Sample011::BaltieProject.BaltieProjectForm form = null;
			bool walking = false;
			Exception error = null;
			Thread ui = new Thread(delegate() {
				try {
					form = new Sample011::BaltieProject.BaltieProjectForm();
					form.Shown += delegate {
						Thread closer = new Thread(delegate() {
							// The program starts a thread for each of its six Balties; the first
							// is walking once it has stood in three cells.
							List<Vector3Int> cells = new List<Vector3Int>();
							Stopwatch watch = Stopwatch.StartNew();
							while (cells.Count < 3 && watch.Elapsed < TimeSpan.FromSeconds(30)) {
								if (!cells.Contains(form.Baltie.Position)) cells.Add(form.Baltie.Position);
								Thread.Sleep(20);
							}
							walking = cells.Count == 3;
							form.BeginInvoke(new MethodInvoker(form.Close));
						});
						closer.IsBackground = true;
						closer.Start();
					};
					Application.Run(form);
				} catch (Exception e) {
					error = e;
				}
			});
			ui.SetApartmentState(ApartmentState.STA);
			// A window stuck in its closing must not keep the test run from ending.
			ui.IsBackground = true;
			bool raiseException = XExceptionManager.RaiseException;
			XRtlExceptionDialog.Options options = XRtlExceptionDialog.DefaultOptions;
			try {
				ui.Start();
				Assert.True(ui.Join(TimeSpan.FromSeconds(45)), "the closed window's program did not end");
			} finally {
				// The form made itself the application; later tests start without it.
				IXApplicationService app = (IXApplicationService)XServiceManager.Services[typeof(IXApplicationService)];
				if (app != null && app.ApplicationMainForm == form) XServiceManager.Services.RemoveService(app);
				XExceptionManager.RaiseException = raiseException;
				XRtlExceptionDialog.DefaultOptions = options;
			}
			Assert.Null(error);
			Assert.True(walking);
			Assert.False(XSpace.XSpace.AnimationThreadIsRunning);
		}
	}
}
