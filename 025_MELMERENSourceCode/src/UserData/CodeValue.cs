/*
 * Holds a Code object as a child of its owner. Setting Value unlinks and unsubscribes the old
 * code, then links and subscribes the new one, and raises a single value-change notification.
 * Linking also sets or clears the LanguageEntity parent when the owner is itself a LanguageEntity.
 * A static list maps code classes to XML names, and GetCustomFieldInfo hands that list, together
 * with the reflected val field, to its caller.
 */
using System;
using System.Reflection;
using MELMEREN.SourceCode.Languages;
using System.Collections;

namespace MELMEREN.SourceCode.UserData
{
	[Serializable()]
	public class CodeValue: GeneralValue, ICodeValue, IChangeNotifier
	{
		/// <summary>
		/// Static and shared by every CodeValue. Entries are only appended, never removed, and
		/// duplicates are kept.
		/// </summary>
		private static ArrayList codeOverrides = new ArrayList(4);

		public static void AddCustomCodeType(Type codeType, string overrideName) {
			codeOverrides.Add(new XMLNameOverrideAttribute(codeType, overrideName));
		}

		/// <summary>
		/// Registers the three built-in code classes once, before first use of the type.
		/// </summary>
		static CodeValue() {
			AddCustomCodeType(typeof(ExternCode), "External");
			AddCustomCodeType(typeof(GeneratedBody), "GeneratedBody");
			AddCustomCodeType(typeof(TextCode), "Text");
		}

		internal Code val;

		public CodeValue(DataObject owner, Code value) : base(owner)
		{
			this.val = value;
			// A null initial code is accepted and simply left unlinked.
			if(val != null) {
				LinkChildObject(val);
			}
		}
		protected internal override void LinkChildObject(DataObject value) 
		{
			base.LinkChildObject(value);
			if(value is LanguageEntity) {
				LanguageEntity parent = Owner as LanguageEntity;
				// The child gets a parent only if the owner is a LanguageEntity; otherwise only
				// the base linking happens.
				if(parent != null) {
					((LanguageEntity)value).parent = parent;
					((LanguageEntity)value).OnParentChanged(new ChangeEventArgs(value));
				}
			}
		}

		protected override void UnlinkChildObject(DataObject value) 
		{
			base.UnlinkChildObject(value);
			// The parent is cleared only under the same owner condition that set it during
			// linking.
			if(value is LanguageEntity && Owner is LanguageEntity) {
				((LanguageEntity)value).parent = null;
				((LanguageEntity)value).OnParentChanged(new ChangeEventArgs(value));
			}
		}

		#region ICodeValue Members

		ICode ICodeValue.Value 
		{
			get 
			{
				return val;
			}
			set 
			{
				this.Value = (Code) value;
			}
		}
		#endregion

		public override object UntypedValue {
			get {
				return Value;
			}
			set {
				Value = (Code)value;
			}
		}

		public Code Value	{
			get	{
				return this.val;
			}
			set	{
				lock(this) {
					if(value != val) {
						// Order of steps: the args capture the old code first. The old code is
						// unsubscribed and unlinked before val changes, and the new code is linked
						// and subscribed before OnValueChanged, so handlers already see the new
						// child attached.
						ValueChangeEventArgs args = new ValueChangeEventArgs(this, val, value);
						if(val != null) {
							val.Changed -= referredObjectChangeHandler;
						}
						if(val != null) {
							UnlinkChildObject(val);
						}
						this.val = value;
						if(val != null) {
							LinkChildObject(val);
						}
						if(val != null) {
							val.Changed += referredObjectChangeHandler;
						}
						this.OnValueChanged(args);
					}
				}
			}
		}

		public bool GetCustomFieldInfo(out object obj, out FieldInfo field, out XMLNameOverrideAttribute[] names)
		{
			obj = this;
			// The field is looked up by the name "val". Renaming that field makes GetField return
			// null here.
			field = GetType().GetField("val", BindingFlags.Instance|BindingFlags.Public|BindingFlags.NonPublic);
			names = (XMLNameOverrideAttribute[])codeOverrides.ToArray(typeof(XMLNameOverrideAttribute));
			// Always returns true; names is a fresh array copied from the shared list on each
			// call.
			return true;
		}


		public override Type ValueType {
			get {
				return typeof(Code);
			}
		}
	}
}
