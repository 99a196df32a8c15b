using System;
using System.Collections;

namespace MELMEREN.IDE.Debugger
{
	/// <summary>
	/// The values of a frame or of an expression: arguments, locals, the current instance or members.
	/// </summary>
	public class ValueExpressionCollection : CollectionBase, IValueExpressionCollection
	{
		public IValueExpression this[int index]
		{
			get { return (IValueExpression)List[index]; }
		}

		public int Add(IValueExpression value)
		{
			return List.Add(value);
		}

		public bool Contains(IValueExpression value)
		{
			return List.Contains(value);
		}

		public int IndexOf(IValueExpression value)
		{
			return List.IndexOf(value);
		}
	}
}
