/*
 * Read-only wrapper for a CodeLinkage member, with one shared instance per listed member, each
 * created with a null creator and handed out by GetCodeLinkageValue; both setters throw the
 * exception that BuildReadOnlyException builds.
 */
namespace MELMEREN.SourceCode.ReflectedData {
	public class CodeLinkageValue : EnumValue, ICodeLinkageValue {
		private CodeLinkage val;

		/// <summary>
		/// Hands back the boxed CodeLinkage, not the wrapper.
		/// </summary>
		public override object UntypedValue {
			get {
				return val;
			}
			set {
				throw BuildReadOnlyException();
			}
		}

		protected CodeLinkageValue(DataObject creator, CodeLinkage value) : base(creator) {
			val = value;
		}

		/// <summary>
		/// Maps each of the six listed members to its shared instance, so repeated calls return the
		/// same object; any other value, such as an undefined cast number, throws
		/// NotImplementedException with that value's text as its message.
		/// </summary>
		public static CodeLinkageValue GetCodeLinkageValue(CodeLinkage value) {
			switch (value) {
				case CodeLinkage.Static:
					return StaticValue;
				case CodeLinkage.Virtual:
					return VirtualValue;
				case CodeLinkage.External:
					return ExternalValue;
				case CodeLinkage.Abstract:
					return AbstractValue;
				case CodeLinkage.Override:
					return OverrideValue;
				case CodeLinkage.OverrideSealed:
					return OverrideSealedValue;
				default:
					throw new System.NotImplementedException(value.ToString());
			}
		}

		public CodeLinkage Value {
			get {
				return val;
			}
			set {
				throw BuildReadOnlyException();
			}
		}

		public static readonly CodeLinkageValue StaticValue = new CodeLinkageValue(null, CodeLinkage.Static);
		public static readonly CodeLinkageValue VirtualValue = new CodeLinkageValue(null, CodeLinkage.Virtual);
		public static readonly CodeLinkageValue ExternalValue = new CodeLinkageValue(null, CodeLinkage.External);
		public static readonly CodeLinkageValue AbstractValue = new CodeLinkageValue(null, CodeLinkage.Abstract);
		public static readonly CodeLinkageValue OverrideValue = new CodeLinkageValue(null, CodeLinkage.Override);
		public static readonly CodeLinkageValue OverrideSealedValue = new CodeLinkageValue(null, CodeLinkage.OverrideSealed);
	}
}
