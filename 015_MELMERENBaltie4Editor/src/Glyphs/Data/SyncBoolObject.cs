using System.Collections;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	/// <summary>
	/// Re-entrancy guard shared by a code provider and its row regions: whoever changes the glyph
	/// rows or the code model begins an action naming itself, so that the change echoed back from
	/// the other side is recognised and not applied a second time. Actions nest.
	/// </summary>
	public class SyncBoolObject
	{
		private readonly Stack owners = new Stack();

		/// <summary>
		/// Starts an action on behalf of <paramref name="owner"/>.
		/// </summary>
		public void BeginAction(object owner)
		{
			owners.Push(owner);
		}

		/// <summary>
		/// Ends the innermost action and returns its owner, so a caller can end every action and
		/// begin them again in reverse order.
		/// </summary>
		public object EndAction()
		{
			return owners.Pop();
		}

		/// <summary>
		/// Gets whether an action is running.
		/// </summary>
		public bool SyncRoot
		{
			get { return owners.Count > 0; }
		}

		/// <summary>
		/// Gets the owner of the innermost running action, or null when none runs.
		/// </summary>
		public object ParentResponsible
		{
			get { return owners.Count > 0 ? owners.Peek() : null; }
		}
	}
}
