/*
 * Wraps one reflected get or set method of a property: it records whether the accessor is
 * declared, copies that method's custom attributes and return-value attributes into the entity's
 * attribute set, and builds the method's IL the first time it is asked for.
 */
using System.Reflection;

namespace MELMEREN.SourceCode.ReflectedData {
	/// <summary>
	/// Accessor (访问器)
	/// </summary>
	public class Accessor : LanguageEntity, IAccessor {
		private System.Reflection.MethodInfo attributeProvider;
		private ILCode ilCode;
		private BooleanValue isDeclared;

		#region LanguageEntity Members
	
		protected override void DemandAttributes(object attributes) {
			if (attributeProvider != null) {
				CopyAttributeTo(attributes, MELMEREN.CodeCompletion.AttributeTarget.All, attributeProvider.GetCustomAttributes(false));
				if (attributeProvider.ReturnTypeCustomAttributes != null)
					CopyAttributeTo(attributes, MELMEREN.CodeCompletion.AttributeTarget.ReturnValue, attributeProvider.ReturnTypeCustomAttributes.GetCustomAttributes(false));
			}
		}

		#endregion

		/// <summary>
		/// declared and info are set independently, so an accessor can be declared while info is
		/// null; in that case no attributes are copied and GetILCode returns null.
		/// </summary>
		public Accessor(LanguageEntity creator, bool declared, System.Reflection.MethodInfo info) : base(creator) {
			isDeclared = BooleanValue.GetBooleanValue(declared);
			attributeProvider = info;
		}

		#region IAccessor Members

		public ICodeValue Code {
			get {
				return ReflectedCodeValue.Instance;
			}
		}

		protected System.Reflection.MethodInfo MethodInfo {
			get {
				return attributeProvider;
			}
		}

		#endregion

		#region IHasILCode 成员

		/// <summary>
		/// Double-checked locking on this creates the ILCode only once; when MethodInfo is null
		/// nothing is stored, so every call returns null.
		/// </summary>
		public ILCode GetILCode()
		{
			if (ilCode == null) {
				lock(this) {
					if (ilCode == null) {
						if (MethodInfo != null)
							ilCode = new ILCode(this, MethodInfo);
					}
				}
			}
			return ilCode;
		}

		#endregion

		public Accessor(LanguageEntity creator, System.Reflection.MethodInfo info) : this(creator, info != null, info) {
		}


		#region IAccessor Members


		public IBooleanValue IsDeclared {
			get {
				return isDeclared;
			}
		}

		#endregion
	}
}
