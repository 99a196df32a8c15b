using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace MELMEREN.MetadataApi
{
	#region Based on cor.h
	/// <summary>
	/// Reads the metadata of a module. Declares the members the debugger calls; failures come as
	/// <see cref="COMException"/>. Enumerations are opened by the first call with a
	/// <see cref="IntPtr.Zero"/> handle and closed with <see cref="CloseEnum"/>; name buffers are
	/// <see langword="null"/> with size 0 when only the length is asked for.
	/// </summary>
	[CLSCompliant(false)]
	[Guid("FCE5EFA0-8BBA-4f8e-A036-8F2022B08466")]
	public interface IMetaDataImport2
	{
		/// <summary>
		/// Finds the TypeDef of a full type name (nested in <paramref name="tkEnclosingClass"/>, or top level for a nil token).
		/// </summary>
		void FindTypeDefByName(string szTypeDef, mdToken tkEnclosingClass, out mdToken ptd);

		void CloseEnum(IntPtr hEnum);

		void CountEnum(IntPtr hEnum, out uint count);

		void EnumFields(ref IntPtr phEnum, mdToken cl, mdToken[] rFields, uint cMax, out uint pcTokens);

		void EnumProperties(ref IntPtr phEnum, mdToken td, mdToken[] rProperties, uint cMax, out uint pcProperties);

		void EnumParams(ref IntPtr phEnum, mdToken mb, mdToken[] rParams, uint cMax, out uint pcTokens);

		void EnumGenericParams(ref IntPtr phEnum, mdToken tk, mdToken[] rGenericParams, uint cMax, out uint pcGenericParams);

		void GetTypeDefProps(mdToken td, StringBuilder szTypeDef, uint cchTypeDef, out uint pchTypeDef, out TypeAttributes pdwTypeDefFlags, out mdToken ptkExtends);

		void GetNestedClassProps(mdToken tdNestedClass, out mdToken ptdEnclosingClass);

		void GetMethodProps(mdToken mb, out mdToken pClass, StringBuilder szMethod, uint cchMethod, out uint pchMethod, out MethodAttributes pdwAttr, out IntPtr ppvSigBlob, out uint pcbSigBlob, out uint pulCodeRVA, out uint pdwImplFlags);

		void GetFieldProps(mdToken mb, out mdToken pClass, StringBuilder szField, uint cchField, out uint pchField, out FieldAttributes pdwAttr, out IntPtr ppvSigBlob, out uint pcbSigBlob, out uint pdwCPlusTypeFlag, out IntPtr ppValue, out uint pcchValue);

		void GetPropertyProps(mdToken prop, out mdToken pClass, StringBuilder szProperty, uint cchProperty, out uint pchProperty, out PropertyAttributes pdwPropFlags, out IntPtr ppvSig, out uint pbSig, out CorElementType pdwCPlusTypeFlag, out IntPtr ppDefaultValue, out uint pcchDefaultValue, out mdToken pmdSetter, out mdToken pmdGetter, mdToken[] rmdOtherMethod, uint cMax, out uint pcOtherMethod);

		void GetParamProps(mdToken tk, out mdToken pmd, out uint pulSequence, StringBuilder szName, uint cchName, out uint pchName, out ParameterAttributes pdwAttr, out uint pdwCPlusTypeFlag, out IntPtr ppValue, out uint pcchValue);

		void GetMemberProps(mdToken mb, out mdToken pClass, StringBuilder szMember, uint cchMember, out uint pchMember, out uint pdwAttr, out IntPtr ppvSigBlob, out uint pcbSigBlob, out uint pulCodeRVA, out uint pdwImplFlags, out uint pdwCPlusTypeFlag, out IntPtr ppValue, out uint pcchValue);

		void GetGenericParamProps(mdToken gp, out uint pulParamSeq, out GenericParameterAttributes pdwParamFlags, out mdToken ptOwner, out uint reserved, StringBuilder wzName, uint cchName, out uint pchName);

		void GetCustomAttributeByName(mdToken tkObj, string szName, out IntPtr ppData, out uint pcbData);

		/// <summary>
		/// Finds the method of a name and signature blob declared in a TypeDef.
		/// </summary>
		void FindMethod(mdToken td, string szName, byte[] pvSigBlob, uint cbSigBlob, out mdToken pmb);

		void GetTypeSpecFromToken(mdToken typespec, out IntPtr ppvSig, out uint pcbSig);

		/// <summary>
		/// Finds the TypeDef a TypeRef names, in the scope that defines it: <paramref name="ppIScope"/>
		/// gets that scope's import interface of <paramref name="riid"/>.
		/// </summary>
		void ResolveTypeRef(mdToken tr, ref Guid riid, out object ppIScope, out mdToken ptd);
	}
	#endregion
}
