/*
 * Shows a splash form on a background thread with its own message loop. A small state machine
 * (Idle, Starting, Running, Disposed) tracks its lifecycle, and the instance lock guards it.
 * Launch moves from Idle to Starting and starts the thread. That thread builds the form through
 * the abstract factory, publishes it, switches to Running, and runs it until it closes, then
 * returns to Idle. Terminate closes the form or cancels a pending start; Terminate(Form) instead
 * waits for that form's Load event before ending the splash. Show and Hide are posted to the
 * splash thread when called from elsewhere.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using MELMEREN.Windows.Forms;

namespace MELMEREN.IDE.Utilities
{
	public abstract class AbstractSplashLauncher : DisposableObject
	{
		enum State
		{
			Idle,
			Starting,
			Running,
			Disposed
		}

		/// <summary>
		/// Read and changed under SyncRoot by Launch, Terminate, Dispose and the splash thread.
		/// </summary>
		private State state;
		/// <summary>
		/// Set only by the splash thread once the form exists; it stays null while Idle or
		/// Starting.
		/// </summary>
		private Form splashForm;
		/// <summary>
		/// At most one form may be registered per launch; a second Terminate(Form) throws.
		/// </summary>
		private Form terminateAtFormLoad;

		protected abstract Form CreateSplashForm();
		
		public void SplashFormHide()
		{
			if (splashForm != null)
			{
				// BeginInvoke does not wait, so the caller never blocks on the splash thread;
				// before a handle exists, the call is made directly.
				if (splashForm.IsHandleCreated && splashForm.InvokeRequired)
				{
					splashForm.BeginInvoke(new MethodInvoker(HideForm));
				}
				else
				{
					HideForm();
				}
			}
		}

		public void SplashFormShow()
		{
			if (splashForm != null)
			{
				if (splashForm.IsHandleCreated && splashForm.InvokeRequired)
				{
					splashForm.BeginInvoke(new MethodInvoker(ShowForm));
				}
				else
				{
					ShowForm();
				}
			}
		}

		private void ShowForm()
		{
			if (splashForm != null && !splashForm.IsDisposed)
			{
				splashForm.Show();
			}
		}

		private void HideForm()
		{
			if (splashForm != null && !splashForm.IsDisposed)
			{
				splashForm.Hide();
			}
		}

		public Form SplashForm
		{
			get
			{
				return splashForm;
			}
		}

		public Form TerminateAtFormLoad
		{
			get
			{
				return terminateAtFormLoad;
			}
		}

		public void Launch()
		{
			lock (SyncRoot)
			{
				// Only Idle may launch; calling Launch again while Starting or Running throws.
				switch (state)
				{
					case State.Idle:
						{
							state = State.Starting;

							Thread t = new Thread(new ThreadStart(SplashThreadCode));
							t.Name = "SplashLauncher";
							// As a background thread, it does not keep the process alive after the
							// foreground threads exit.
							t.IsBackground = true;
							t.Start();
							break;
						}
					case State.Starting:
					case State.Running:
						{
							throw new InvalidOperationException();
						}
					case State.Disposed:
						{
							throw new ObjectDisposedException("this");
						}
					default:
						{
							throw new InvalidOperationException();
						}
				}
			}
		}

		public object SyncRoot
		{
			get
			{
				// The lock is the instance itself, so external code that locks this object shares
				// it.
				return this;
			}
		}

		public bool Visible
		{
			get
			{
				lock (SyncRoot)
				{
					// Starting counts as visible even before the form exists.
					switch (state)
					{
						case State.Starting:
						case State.Running:
						{
							return true;
						}
						default:
						{
							return false;
						}
					}
				}
			}
		}

		public void Terminate(Form terminateAtFormLoad)
		{
			if (terminateAtFormLoad == null)
				throw new ArgumentNullException("terminateAtFormLoad");

			lock (SyncRoot)
			{
				switch (state)
				{
					case State.Idle:
					{
						throw new InvalidOperationException();
					}
					case State.Starting:
					case State.Running:
					{
						if (this.terminateAtFormLoad != null)
						{
							throw new InvalidOperationException();
						}

						this.terminateAtFormLoad = terminateAtFormLoad;

						// When Running, the Load handler is attached on the splash thread through
						// Invoke; when Starting, it is attached at once from here.
						if (state == State.Running)
						{
							if (splashForm.InvokeRequired && splashForm.IsHandleCreated)
							{
								splashForm.Invoke(new MethodInvoker(ScheduleTerminationControl));
							}
						}
						else
						{
							ScheduleTerminationControl();
						}
						break;
					}
					case State.Disposed:
					{
						throw new ObjectDisposedException("this");
					}
					default:
					{
						throw new InvalidOperationException();
					}
				}
			}
		}

		public void Terminate()
		{
			lock (SyncRoot)
			{
				switch (state)
				{
					case State.Idle:
					{
						throw new InvalidOperationException();
					}
					// Closing the form ends Application.Run on the splash thread.
					case State.Running:
					{
						if (splashForm != null)
						{
							if (splashForm.InvokeRequired && splashForm.IsHandleCreated)
							{
								splashForm.Invoke(new MethodInvoker(splashForm.Close));
							}
							else
							{
								splashForm.Close();
							}
						}

						ResetInitialState();
						break;
					}
					// Resetting to Idle makes the splash thread return without running the form
					// when it next takes the lock.
					case State.Starting:
					{
						ResetInitialState();
						break;
					}
					case State.Disposed:
					{
						throw new ObjectDisposedException("this");
					}
					default:
					{
						throw new InvalidOperationException();
					}
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				lock (SyncRoot)
				{
					switch (state)
					{
						// A live splash is ended first; afterwards Launch and Terminate throw
						// ObjectDisposedException.
						case State.Starting:
						case State.Running:
						{
							Terminate();
							state = State.Disposed;
							break;
						}
						case State.Idle:
						case State.Disposed:
						{
							state = State.Disposed;
							break;
						}
						default:
						{
							throw new InvalidOperationException();
						}
					}
				}
			}

			base.Dispose(disposing);
		}

		private void SplashThreadCode()
		{
			// The form is created on the splash thread, outside the lock, so its handle belongs to
			// this thread.
			Form form = CreateSplashForm();

			if (form != null)
			{
				// The form is disposed when Run returns or when the start has been cancelled.
				using (form)
				{
					lock (SyncRoot)
					{
						switch (state)
						{
							case State.Starting:
							{
								if (state != State.Starting || splashForm != null)
								{
									throw new InvalidOperationException();
								}

								splashForm = form;
								state = State.Running;

								if (terminateAtFormLoad != null)
								{
									ScheduleTerminationControl();
								}
								break;
							}
							// Idle here means Terminate ran during Starting, so the form is
							// dropped.
							case State.Idle:
							{
								return;
							}
							case State.Running:
							case State.Disposed:
							{
								throw new InvalidOperationException();
							}
							default:
							{
								throw new InvalidOperationException();
							}
						}
					}
					
					try
					{
						// This blocks until the form closes, and it pumps messages for the splash
						// on this thread.
						Application.Run(splashForm);
					}
					finally
					{
						lock (SyncRoot)
						{
							// The state returns to Idle even if the message loop throws.
							ResetInitialState();
						}
					}
				}
			}
			else
			{
				// If the factory returns no form, going back to Idle lets Launch be called again.
				lock (SyncRoot)
				{
					state = State.Idle;
				}
			}
		}

		private void ScheduleTerminationControl()
		{
			if (terminateAtFormLoad != null)
			{
				terminateAtFormLoad.Load += new EventHandler(terminateAtFormLoad_Load);
			}
		}

		/// <summary>
		/// Callers hold SyncRoot. Removing the Load handler keeps a later Load from ending a future
		/// splash.
		/// </summary>
		private void ResetInitialState()
		{
			if (terminateAtFormLoad != null)
			{
				terminateAtFormLoad.Load -= new EventHandler(terminateAtFormLoad_Load);
				terminateAtFormLoad = null;
			}

			splashForm = null;
			state = State.Idle;
		}

		/// <summary>
		/// This runs on the terminating form's thread. It brings that form forward, then ends the
		/// splash if it is still starting or running.
		/// </summary>
		private void terminateAtFormLoad_Load(object sender, EventArgs e)
		{
			((Form)sender).Activate();

			switch (state)
			{
				case State.Starting:
				case State.Running:
				{
					Terminate();
					break;
				}
				case State.Idle:
				case State.Disposed:
				{
					break;
				}
			}
		}
	}
}
