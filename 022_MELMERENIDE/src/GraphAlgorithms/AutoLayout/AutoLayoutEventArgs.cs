/*
 * Event data that passes an IAutoLayoutPositionEnumerator to handlers. The constructor sets it
 * once without a null check, and it is read-only afterwards.
 */
using System;

namespace MELMEREN.IDE.GraphAlgorithms.AutoLayout
{
	public class AutoLayoutEventArgs : System.EventArgs
	{
		private IAutoLayoutPositionEnumerator enumerator;

		public IAutoLayoutPositionEnumerator Enumerator
		{
			get
			{
				return enumerator;
			}
		}

		public AutoLayoutEventArgs(IAutoLayoutPositionEnumerator enumerator)
		{
			this.enumerator = enumerator;
		}
	}
}
