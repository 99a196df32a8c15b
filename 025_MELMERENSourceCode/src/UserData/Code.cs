/*
 * Base class for a member's body code. Derived kinds report whether they are empty and create
 * their own generator, while the linking and parent-change hooks are overridden to do nothing. Two
 * helpers walk upward: one through parents to the first with a code-completion location manager,
 * one through owners to find an enclosing Code.
 */
using System;

using MELMEREN.CodeCompletion;
using MELMEREN.Parser;
using MELMEREN.SourceCode.Languages;
using MELMEREN.TextDocument;

namespace MELMEREN.SourceCode.UserData
{
	[Serializable]
	public abstract class Code : LanguageEntity, ICode
	{
		public TextLocation ParentTextLocation
		{
			get
			{
				LanguageEntity parent = this.Parent;

				// Returns the start of the nearest such parent's region, or null when no parent
				// has one.
				while(parent != null)
				{
					IHasCodeCompletionLocationManager locationManager = parent as IHasCodeCompletionLocationManager;

					if(locationManager != null)
					{
						return locationManager.LocationManager.Region.Start;
					}

					parent = parent.Parent;
				}

				return null;
			}
		}

		public static bool IsWithinCodeObject(IChangeNotifier obj)
		{
			unchecked
			{
				// Caps the owner walk at 10000 steps, so a cyclic owner chain throws instead of
				// looping forever.
				uint notParentMemberStackOverFlow = 10000;

				while(obj != null)
				{
					if(obj is Code)
					{
						return true;
					}

					--notParentMemberStackOverFlow;
					if(notParentMemberStackOverFlow == 0)
					{
						throw new StackOverflowException("Stack overflow in Owner structure ...");
					}

					obj = obj.Owner;
				}
			}

			return false;
		}

		protected Code(XmlLoaderInfo info) : base(info)
		{
		}

		public Code(LanguageEntity owner) : base(owner)
		{
		}

		protected override void LinkParentObject(DataObject value)
		{
		}

		protected override void UnlinkParentObject(DataObject value)
		{
		}

		/// <exclude />
		protected override void OnLinked(DataObject owner)
		{
		}

		/// <exclude />
		protected override void OnUnlinked(DataObject owner)
		{
		}

		public abstract bool IsEmpty
		{
			get;
		}

		protected internal override void OnParentChanged(ChangeEventArgs e)
		{
		}

		public abstract ICodeGenerator CreateCodeGenerator();

		protected virtual ExtensionCodeNode GetCodeCompletionNode()
		{
			return null;
		}
	}
}
