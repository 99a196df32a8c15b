/*
 * Shared base for user-defined operators: it holds the return type and code, fixes access to
 * Public, scope to class level and hiding to false, and lets the XML loader reach the code field
 * through CodeValue.
 */
using System;
using MELMEREN.CodeCompletion;

namespace MELMEREN.SourceCode.UserData
{
	/// <summary>
	/// Represents the data of an operator.
	/// </summary>
	[Serializable]
	[XMLElement(200, "type", "Type")]
	[XMLElement(1000, "code", "Code")]
	public abstract class Operator : AccessTypeMember, MELMEREN.SourceCode.IOperator, MELMEREN.SourceCode.UserData.IXmlCustomFieldDelegator
	{
		internal TypeReference type;
		protected Operator(XmlLoaderInfo info) : base(info)
		{
			// The loader path creates the code holder with null and leaves type unset.
			code = new CodeValue(this, null);
		}

		public Operator(
			LanguageEntity owner,
			ITypeReference type,
			Code code)
			: base(owner, MemberAccess.Public)
		{
			this.type = new TypeReference(this, type);
			this.code = new CodeValue(this, code);
		}

		protected override void OnCreateDeepClone(ICodeObject codeObject)
		{
			base.OnCreateDeepClone(codeObject);
			IOperator op = codeObject as IOperator;
			if (op == null) throw new ArgumentNullException("codeObject");
			// Only the type is cloned here; both subclasses copy their own fields after calling
			// this.
			LinkChildObject(this.type = TypeReference.CreateDeepClone(op.Type));
		}
				
		ITypeReference IHasType.Type
		{
			get
			{
				return this.type;
			}
		}
		public TypeReference Type
		{
			get
			{
				return this.type;
			}
		}

		public override MELMEREN.SourceCode.UserData.MemberScopeValue Scope
		{
			get 
			{
				return UserData.MemberScopeValue.ClassValue;
			}
		}

		public override MELMEREN.SourceCode.UserData.BooleanValue IsHiding
		{
			get
			{
				return MELMEREN.SourceCode.UserData.BooleanValue.FalseValue;
			}
		}
		ICodeValue IHasCode.Code
		{
			get
			{
				return this.code;
			}
		}
		private MELMEREN.SourceCode.UserData.CodeValue code;
		public CodeValue Code
		{
			get
			{
				return this.code;
			}
		}

		bool MELMEREN.SourceCode.UserData.IXmlCustomFieldDelegator.GetCustomFieldInfo(string fieldName, out object obj, out System.Reflection.FieldInfo field, out XMLNameOverrideAttribute[] names)
		{
			// Only the "code" field is delegated to CodeValue; any other name, or a false result
			// from CodeValue, clears all out values and returns false.
			if (fieldName == "code")
			{
				if (this.code.GetCustomFieldInfo(out obj, out field, out names))
				{
					return true;
				}
			}
			obj = null;
			field = null;
			names = null;
			return false;
		}
	}
}
