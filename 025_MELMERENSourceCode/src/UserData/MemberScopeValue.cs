/*
 * Holds a MemberScope enum for a DataObject with change notification on write. It also publishes
 * two shared read-only instances, one per scope, for use as constants.
 */
using System;
using MELMEREN.SourceCode.Languages;

namespace MELMEREN.SourceCode.UserData
{
	/// <summary>
	/// Represents scope level of member.
	/// </summary>
	[Serializable()]
	public class MemberScopeValue: EnumValue,
		IMemberScopeValue, IGeneralValue, IChangeNotifier, IHasReadOnly
	{
		internal MemberScope val;

		protected MemberScopeValue(XmlLoaderInfo info): base(info) {}

		public override object UntypedValue {
			get {
				return Value;
			}
			set {
				// Unboxing cast: a null or an unrelated boxed type throws before the setter runs.
				Value = (MemberScope)value;
			}
		}

		public override Type ValueType {
			get {
				return typeof(MemberScope);
			}
		}

		public MemberScopeValue(DataObject owner, MemberScope value): base(owner)
		{
			this.val = value;
		}

		public MemberScope Value	{
			get	{
				return this.val;
			}
			set	{
				lock(this) {
					// Nothing happens when the scope is unchanged. Otherwise the args record old
					// and new before val is replaced and OnValueChanged runs.
					if(value != val) {
						ValueChangeEventArgs args = new ValueChangeEventArgs(this, val, value);
						this.val = value;
						this.OnValueChanged(args);
					}
				}
			}
		}

		/// <summary>
		/// Ownerless subclass whose only difference is that IsReadOnly returns true.
		/// </summary>
		private class ConstValue: MemberScopeValue {
			public ConstValue(MemberScope value) : base(null, value) {}

			public override bool IsReadOnly { 
				get {
					return true;
				}
			}
		}

		/// <summary>
		/// Static singletons, created when the class initializes and shared by every reader.
		/// </summary>
		public static readonly MemberScopeValue InstanceValue =
			new ConstValue(MemberScope.Instance);
		public static readonly MemberScopeValue ClassValue =
			new ConstValue(MemberScope.Class);
	}
}
