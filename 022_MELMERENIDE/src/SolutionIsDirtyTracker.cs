using System;

using MELMEREN.SourceCode.Project;

namespace MELMEREN.IDE
{
	/// <summary>
	/// Tells whether a solution or one of its projects was touched since the tracker was last
	/// reset. The solution and its projects call UpdateTracker whenever their IsDirty is set,
	/// before the new value is stored, so every such call counts as a change; ResetTracker starts
	/// a new period. IsDirtyTrackedChanged fires when the tracked state flips.
	/// </summary>
	public class SolutionIsDirtyTracker : DisposableObject, IIsDirtyTracker
	{
		private Solution solution;
		private bool isDirtyTracked;

		public event EventHandler IsDirtyTrackedChanged;

		/// <summary>
		/// Registers the tracker on the solution, which passes it on to its projects. A null
		/// solution gives a tracker that only changes through its own calls.
		/// </summary>
		public SolutionIsDirtyTracker(Solution solution)
		{
			this.solution = solution;
			if (solution != null)
				solution.AddIsDirtyTracker(this);
		}

		public bool IsDirtyTracked
		{
			get { return isDirtyTracked; }
		}

		public void UpdateTracker(object responsibleObject)
		{
			SetIsDirtyTracked(true);
		}

		public void ResetTracker()
		{
			SetIsDirtyTracked(false);
		}

		private void SetIsDirtyTracked(bool value)
		{
			if (isDirtyTracked == value)
				return;
			isDirtyTracked = value;
			EventHandler handler = IsDirtyTrackedChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && solution != null)
			{
				solution.RemoveIsDirtyTracker(this);
				solution = null;
			}
			base.Dispose(disposing);
		}
	}
}
