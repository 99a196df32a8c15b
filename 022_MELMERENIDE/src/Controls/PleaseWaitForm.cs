namespace MELMEREN.IDE.Controls
{
	using System;
	using System.Drawing;
	using System.Threading;
	using System.Windows.Forms;

	/// <summary>
	/// A small modal window with a text that stays up while a method runs on a worker thread, so
	/// that the user interface keeps painting during a long operation such as loading a project.
	/// </summary>
	public class PleaseWaitForm : Form
	{
		private readonly MethodInvoker method;
		private Exception error;

		private PleaseWaitForm(MethodInvoker method, string text)
		{
			this.method = method;

			Label label = new Label();
			label.Dock = DockStyle.Fill;
			label.TextAlign = ContentAlignment.MiddleCenter;
			label.Text = text;
			Controls.Add(label);

			FormBorderStyle = FormBorderStyle.FixedDialog;
			ControlBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new Size(320, 80);
		}

		/// <summary>
		/// Runs <paramref name="method"/> on a worker thread and shows <paramref name="text"/>
		/// until it returns. An exception the method throws is thrown again here, wrapped in a
		/// <see cref="System.Reflection.TargetInvocationException"/>.
		/// </summary>
		public static void WaitUntil(MethodInvoker method, string text)
		{
			if (method == null)
				throw new ArgumentNullException("method");

			Exception error;
			using (PleaseWaitForm form = new PleaseWaitForm(method, text))
			{
				form.ShowDialog();
				error = form.error;
			}
			if (error != null)
				throw new System.Reflection.TargetInvocationException(error);
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			Thread worker = new Thread(new ThreadStart(Run));
			worker.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
			worker.IsBackground = true;
			worker.Start();
		}

		private void Run()
		{
			try
			{
				method();
			}
			catch (Exception e)
			{
				error = e;
			}
			finally
			{
				// The form is closed on its own thread once the method is done.
				BeginInvoke(new MethodInvoker(Close));
			}
		}
	}
}
