/*
 * Carries one navigation request, the code object to show and how to show it, to
 * NavigateEventHandler subscribers.
 */
using System;

using MELMEREN.CodeCompletion;

namespace MELMEREN.ObjectBrowser
{
	public delegate void NavigateEventHandler (object sender, NavigateEventArgs e);

	public class NavigateEventArgs : EventArgs
	{
		protected ICodeCompletionObject _codeObject;
		protected DisplayModes _displayMode;

		public ICodeCompletionObject CodeObject
		{
			get
			{
				return _codeObject;
			} /// get
		} /// CodeObject

		public DisplayModes DisplayMode
		{
			get
			{
				return _displayMode;
			} /// get
			set
			{
				_displayMode = value;
			} /// set
		} /// DisplayMode

		/// <summary>
		/// Leaves both fields at their defaults; only subclasses can use it.
		/// </summary>
		protected NavigateEventArgs()
		{} /// ctor

		/// <summary>
		/// CodeObject is fixed here, while DisplayMode stays writable afterwards.
		/// </summary>
		public NavigateEventArgs (ICodeCompletionObject codeObject, DisplayModes displayMode)
		{
			_codeObject = codeObject;
			_displayMode = displayMode;
		} /// ctor
	} /// NavigateEventArgs
} /// MELMEREN.ObjectBrowser
