using System;
using System.Threading;
using System.Windows.Forms;
using MELMEREN.Baltie;
using MELMEREN.XSpace;
using MELMEREN.XUtility;
using Microsoft.DirectX;
using Xunit;

namespace MELMEREN.Tests
{
	// A pupil's program runs as its code says and its window closes when its animation thread
	// ends; the rules it rests on: a world's sprites are locked root first (the world's step
	// and a conjure on the program's thread), and cubes are placed on the space's grid.
	public class SampleProgramTests
	{
		// Sends a key press to the panel through its window messages, as the keyboard does.
		private static void PressKey(Control panel, Keys key)
		{
			Message down = Message.Create(panel.Handle, 0x100, (IntPtr)key, IntPtr.Zero);
			panel.WindowTarget.OnMessage(ref down);
			Message up = Message.Create(panel.Handle, 0x101, (IntPtr)key, IntPtr.Zero);
			panel.WindowTarget.OnMessage(ref up);
		}

		private static int FilledCubes(BaltieSpace space, int size)
		{
			int count = 0;
			for (int x = 0; x <= size; x++)
				for (int z = 0; z <= size; z++)
					if (!space.Cubes[x, 0, z].IsEmpty) count++;
			return count;
		}

		[Fact]
		public void ConjuringSamplePlacesOneModelAKeyAndClosesAfterTheLast()
		{
			BaltieProject.BaltieProjectForm form = null;
			int filledBeforeAnyKey = -1, filledAtClose = -1, cornerAtClose = -1;
			Exception error = null;
			Thread ui = new Thread(delegate() {
				try {
					form = new BaltieProject.BaltieProjectForm();
					form.Baltie.Speed = 10;
					form.FormClosing += delegate {
						filledAtClose = FilledCubes(form.BaltieSpace, 10);
						cornerAtClose = FilledCubes(form.BaltieSpace, 0);
					};
					form.Shown += delegate {
						Thread feeder = new Thread(delegate() {
							// The program conjures its first model and waits for a key.
							Thread.Sleep(1500);
							filledBeforeAnyKey = FilledCubes(form.BaltieSpace, 10);
							while (!form.IsDisposed) {
								try { form.Invoke(new MethodInvoker(delegate { PressKey(form.Panel, Keys.Space); })); }
								catch (ObjectDisposedException) { break; }
								catch (InvalidOperationException) { break; }
								catch (System.Reflection.TargetInvocationException) { break; }
								Thread.Sleep(30);
							}
						});
						feeder.IsBackground = true;
						feeder.Start();
					};
					Application.Run(form);
				} catch (Exception e) {
					error = e;
				}
			});
			ui.SetApartmentState(ApartmentState.STA);
			bool raiseException = XExceptionManager.RaiseException;
			XRtlExceptionDialog.Options options = XRtlExceptionDialog.DefaultOptions;
			try {
				ui.Start();
				Assert.True(ui.Join(TimeSpan.FromSeconds(120)), "the program's window did not close");
			} finally {
				// The form made itself the application; later tests start without it.
				IXApplicationService app = (IXApplicationService)XServiceManager.Services[typeof(IXApplicationService)];
				if (app != null && app.ApplicationMainForm == form) XServiceManager.Services.RemoveService(app);
				XExceptionManager.RaiseException = raiseException;
				XRtlExceptionDialog.DefaultOptions = options;
				// The program ends with Application.Exit on its animation thread, which under Mono
				// posts the quit to the hidden parent window of the thread that made the first
				// window, this one, after it closed the window; it is taken here once that thread
				// has ended, or the next dialog's loop ends at once.
				for (int i = 0; i < 500 && XSpace.XSpace.AnimationThreadIsRunning; i++) Thread.Sleep(20);
				Application.DoEvents();
			}
			Assert.Null(error);
			Assert.Equal(1, filledBeforeAnyKey);
			// Nine rows of nine, from cube (1, 0, 1) to (9, 0, 9); cube (0, 0, 0) stays empty.
			Assert.Equal(81, filledAtClose);
			Assert.Equal(0, cornerAtClose);
		}

		[Fact]
		public void SubspritesTakeTheLockOfTheirRoot()
		{
			XSprite root = new XSprite();
			XSprite child = new XSprite();
			XSprite grandchild = new XSprite();
			Assert.NotSame(root.SyncRoot, child.SyncRoot);
			child.Add(grandchild);
			root.Add(child);
			Assert.Same(root.SyncRoot, grandchild.SyncRoot);
			child.Remove();
			Assert.Same(child.SyncRoot, grandchild.SyncRoot);
			Assert.NotSame(root.SyncRoot, child.SyncRoot);
		}

		[Fact]
		public void CubePointsLieOnTheGridOfTheCubeSize()
		{
			BaltieSpace space = new BaltieSpace();
			Assert.Equal(new Vector3(2, 2, 2), space.CubeSize);
			// The centre of cube (1, 0, 3) with 2-unit cubes, and the corners of its box.
			Assert.Equal(new Vector3(3, 1, 7), space.GetCubePoint(1, 0, 3, XRelativePoint.Center));
			Assert.Equal(new Vector3(2, 0, 6), space.GetCubePoint(1, 0, 3, XRelativePoint.Min));
			XAxisAlignedBox box = space.GetCubeBoundingVolume(new Vector3Int(1, 0, 3));
			Assert.Equal(new Vector3(4, 2, 8), box.Maximum);
			Assert.Equal(new Vector3(3, 1, 7), box.GetPoint(XRelativePoint.Center));
		}
	}
}
