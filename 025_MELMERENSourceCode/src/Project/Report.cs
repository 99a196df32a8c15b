/*
 * Abstract base for reports; it only holds a kind that is set when constructed.
 */
namespace MELMEREN.SourceCode.Project
{
	public abstract class Report
	{
		/// <summary>
		/// Protected, so derived reports can still change the kind after construction.
		/// </summary>
		protected ReportKind kind;

		public Report (ReportKind kind)
		{
			this.kind = kind;
		}

		#region Properties
		public ReportKind Kind
		{
			get { return kind; }
		}
		#endregion
	}
}
