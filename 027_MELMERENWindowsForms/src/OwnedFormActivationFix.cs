/*
 * Static-only helper: Install attaches a new FixSubclassing object to the given form.
 */
using System.Windows.Forms;

namespace MELMEREN.Windows.Forms
{
	public sealed class OwnedFormActivationFix
	{
		private OwnedFormActivationFix() {}

		public static void Install(Form form)
		{
			new FixSubclassing(form);
		}
	}
}
