/*
 * Two parsers turn metadata type signature blobs into type objects. One builds code-completion
 * type literals against a metadata import; the other builds debugger types against a debug module.
 * Each override maps one signature element, as handed over by the base parser, to a result.
 * Generic parameters are looked up by index in argument arrays fixed at construction. Class and
 * generic-instance tokens go through BuildTypeLiteralFromToken. It follows TypeRefs into their
 * defining scope, names TypeDefs, and parses TypeSpecs with a nested parser of the same kind.
 */
using System;
using System.IO;

namespace MELMEREN.Debugging.CorBlobParsers
{
	/// <summary>
	/// Produces ITypeLiteral values, and arrays of them for generic argument lists, while array
	/// sizes and lower bounds stay plain int arrays.
	/// </summary>
	internal class CorBlobParserType<TMethod, TParamCollection, TLocalVarCollection, TCustomModList> : MetadataApi.CorBlobParser<TMethod, CodeCompletion.ITypeLiteral, CodeCompletion.ITypeLiteral[], TParamCollection, TLocalVarCollection, TCustomModList, int[], int[]>
	{
		/// <summary>
		/// Not readonly because ResolveTypeRef takes the interface id by ref, which needs a
		/// writable variable.
		/// </summary>
		private static Guid iid_MetaDataImport2 = Guids.IID_IMetaDataImport2;
		private readonly MetadataApi.IMetaDataImport2 mdImport;
		/// <summary>
		/// Either array may be null; a signature that then refers to a generic parameter of that
		/// kind throws instead of parsing.
		/// </summary>
		private readonly CodeCompletion.ITypeLiteral[] typeGenArgs;
		private readonly CodeCompletion.ITypeLiteral[] memberGenArgs;
		public CorBlobParserType(MELMEREN.MetadataApi.CorBlobReader blobReader, MetadataApi.IMetaDataImport2 mdImport, CodeCompletion.ITypeLiteral[] typeGenArgs, CodeCompletion.ITypeLiteral[] memberGenArgs)
			: base(blobReader)
		{
			this.mdImport = mdImport;
			this.typeGenArgs = typeGenArgs;
			this.memberGenArgs = memberGenArgs;
		}
		/// <summary>
		/// Custom modifiers on the return type are dropped; only the type itself is kept.
		/// </summary>
		protected sealed override CodeCompletion.ITypeLiteral OnRetType(TCustomModList customMods, CodeCompletion.ITypeLiteral type)
		{
			return type;
		}
		/// <summary>
		/// TypedByRef has no builtin keyword, so it becomes the qualified name
		/// System.TypedReference.
		/// </summary>
		protected sealed override CodeCompletion.ITypeLiteral OnTypedByRef()
		{
			return new CodeCompletion.DefaultTypeLiteralName(new CodeCompletion.GeneralName(new CodeCompletion.SimpleName("System"), new CodeCompletion.QualName(new CodeCompletion.SimpleName("TypedReference"))));
		}
		/// <summary>
		/// The by-ref marker is discarded, so a ref or out int and a plain int give the same
		/// literal.
		/// </summary>
		protected sealed override CodeCompletion.ITypeLiteral OnByRef(CodeCompletion.ITypeLiteral type)
		{
			return type;
		}
		/// <summary>
		/// Element types with a C# keyword map to the shared builtin literals. Native int and uint
		/// are spelled as System.IntPtr and System.UIntPtr. Any element type not listed here yields
		/// the error literal rather than throwing.
		/// </summary>
		protected sealed override CodeCompletion.ITypeLiteral OnTypeSimple(MetadataApi.CorElementType corType)
		{
			switch(corType)
			{
				case MetadataApi.CorElementType.Boolean:
					return CodeCompletion.DefaultTypeLiteralBuiltin.Bool;
				case MetadataApi.CorElementType.Char:
					return CodeCompletion.DefaultTypeLiteralBuiltin.Char;
				case MetadataApi.CorElementType.I1:
					return CodeCompletion.DefaultTypeLiteralBuiltin.SByte;
				case MetadataApi.CorElementType.U1:
					return CodeCompletion.DefaultTypeLiteralBuiltin.Byte;
				case MetadataApi.CorElementType.I2:
					return CodeCompletion.DefaultTypeLiteralBuiltin.Short;
				case MetadataApi.CorElementType.U2:
					return CodeCompletion.DefaultTypeLiteralBuiltin.UShort;
				case MetadataApi.CorElementType.I4:
					return CodeCompletion.DefaultTypeLiteralBuiltin.Int;
				case MetadataApi.CorElementType.U4:
					return CodeCompletion.DefaultTypeLiteralBuiltin.UInt;
				case MetadataApi.CorElementType.I8:
					return CodeCompletion.DefaultTypeLiteralBuiltin.Long;
				case MetadataApi.CorElementType.U8:
					return CodeCompletion.DefaultTypeLiteralBuiltin.ULong;
				case MetadataApi.CorElementType.R4:
					return CodeCompletion.DefaultTypeLiteralBuiltin.Float;
				case MetadataApi.CorElementType.R8:
					return CodeCompletion.DefaultTypeLiteralBuiltin.Double;
				case MetadataApi.CorElementType.I:
					return new CodeCompletion.DefaultTypeLiteralName(new CodeCompletion.GeneralName(new CodeCompletion.SimpleName("System"), new CodeCompletion.QualName(new CodeCompletion.SimpleName("IntPtr"))));
				case MetadataApi.CorElementType.U:
					return new CodeCompletion.DefaultTypeLiteralName(new CodeCompletion.GeneralName(new CodeCompletion.SimpleName("System"), new CodeCompletion.QualName(new CodeCompletion.SimpleName("UIntPtr"))));
				case MetadataApi.CorElementType.String:
					return CodeCompletion.DefaultTypeLiteralBuiltin.String;
				case MetadataApi.CorElementType.Object:
					return CodeCompletion.DefaultTypeLiteralBuiltin.Object;
				case MetadataApi.CorElementType.Void:
					return CodeCompletion.DefaultTypeLiteralBuiltin.Void;
			}
			return CodeCompletion.DefaultTypeLiteralError.Instance;
		}
		protected sealed override CodeCompletion.ITypeLiteral OnTypePointer(CodeCompletion.ITypeLiteral type)
		{
			return new CodeCompletion.DefaultTypeLiteralPointer(type);
		}
		/// <summary>
		/// Function pointer signatures have no literal form here and always give the error literal.
		/// </summary>
		protected sealed override CodeCompletion.ITypeLiteral OnTypeFunctionPointer(TMethod method)
		{
			return CodeCompletion.DefaultTypeLiteralError.Instance;
		}
		protected sealed override CodeCompletion.ITypeLiteral OnTypeClass(bool valueType, MetadataApi.mdToken typeToken)
		{
			return this.BuildTypeLiteralFromToken(valueType, typeToken, null);
		}
		/// <summary>
		/// The index is the position in the enclosing type's generic parameter list. For example,
		/// index 1 with two supplied arguments returns the second one, while index 2, a negative
		/// index or a null array throws.
		/// </summary>
		protected sealed override CodeCompletion.ITypeLiteral OnTypeGenericTypeParameter(int index)
		{
			if(this.typeGenArgs == null || index < 0 || index >= this.typeGenArgs.Length)
				throw new InvalidOperationException();
			return this.typeGenArgs[index];
		}
		/// <summary>
		/// Same lookup as for type parameters, but against the member's own generic arguments.
		/// </summary>
		protected sealed override CodeCompletion.ITypeLiteral OnTypeGenericMemberParameter(int index)
		{
			if(this.memberGenArgs == null || index < 0 || index >= this.memberGenArgs.Length)
				throw new InvalidOperationException();
			return this.memberGenArgs[index];
		}
		protected sealed override CodeCompletion.ITypeLiteral OnTypeGenericInst(bool valueType, MetadataApi.mdToken typeToken, CodeCompletion.ITypeLiteral[] genArgs)
		{
			return this.BuildTypeLiteralFromToken(valueType, typeToken, genArgs);
		}
		/// <summary>
		/// A single-dimension zero-based array is recorded as rank 1.
		/// </summary>
		protected sealed override CodeCompletion.ITypeLiteral OnTypeSzArray(TCustomModList customMods, CodeCompletion.ITypeLiteral elementType)
		{
			return new CodeCompletion.DefaultTypeLiteralArray(1, elementType);
		}
		/// <summary>
		/// Only the rank survives; sizes and lower bounds are ignored. A rank-1 general array
		/// therefore looks the same as an SZ array.
		/// </summary>
		protected sealed override CodeCompletion.ITypeLiteral OnTypeArray(int rank, int[] sizes, int[] loBounds, CodeCompletion.ITypeLiteral elementType)
		{
			return new CodeCompletion.DefaultTypeLiteralArray(rank, elementType);
		}
		/// <summary>
		/// The base parser fills generic argument lists through this pair: it allocates count
		/// slots, then stores each type at its index.
		/// </summary>
		protected sealed override CodeCompletion.ITypeLiteral[] MakeTypeCollection(int count)
		{
			return new CodeCompletion.ITypeLiteral[count];
		}
		protected sealed override void AddType(CodeCompletion.ITypeLiteral[] typeCollection, int index, CodeCompletion.ITypeLiteral type)
		{
			typeCollection[index] = type;
		}
		/// <summary>
		/// Loops until the token names a TypeDef or a TypeSpec. A TypeRef swaps both the token and
		/// the import scope and then goes round again. So a reference into another module takes two
		/// passes, and the TypeDef name is read from the resolved scope.
		/// </summary>
		private CodeCompletion.ITypeLiteral BuildTypeLiteralFromToken(bool valueType, MELMEREN.MetadataApi.mdToken typeToken, CodeCompletion.ITypeLiteral[] genArgs)
		{
			MetadataApi.IMetaDataImport2 mdImport = this.mdImport;
			for(;;)
			{
				switch(typeToken.TokenType)
				{
					case MetadataApi.CorTokenType.mdtTypeSpec:
					{
						// The TypeSpec signature blob is fetched from the current scope and parsed
						// on its own.
						mdImport.GetTypeSpecFromToken(typeToken, out IntPtr pvSig, out uint cbSig); 
						CodeCompletion.ITypeLiteral type;
						// The nested parser receives genArgs as its type arguments and no member
						// arguments. Inside a TypeSpec, a method generic parameter therefore
						// throws.
						var reader = new CorBlobParserType<TMethod, TParamCollection, TLocalVarCollection, TCustomModList>(new MetadataApi.CorBlobReader(pvSig, cbSig), this.mdImport, genArgs, null);
						reader.ParseTypeSpecBlob(out type);
						return type;
					}
					case MetadataApi.CorTokenType.mdtTypeDef:
					{
						// genArgs is null for a plain class token, which gives a non-generic name.
						CodeCompletion.GeneralName typeName = Utility.BuildTypeName(mdImport, typeToken, genArgs);
						return new CodeCompletion.DefaultTypeLiteralName(typeName);
					}
					case MetadataApi.CorTokenType.mdtTypeRef:
					{
						try
						{
							// On success, typeToken is overwritten with the resolved definition
							// token and scope is the module that defines it.
							mdImport.ResolveTypeRef(typeToken, ref CorBlobParserType<TMethod, TParamCollection, TLocalVarCollection, TCustomModList>.iid_MetaDataImport2, out object scope, out typeToken);
							mdImport = (MetadataApi.IMetaDataImport2)scope;
						}
						catch(System.Runtime.InteropServices.COMException)
						{
							//some type does not exist
							return CodeCompletion.DefaultTypeLiteralError.Instance;
						}
						// Leaves only the switch; the for loop then handles the resolved token.
						break;
					}
					default:
						// Token kinds other than TypeSpec, TypeDef and TypeRef are not valid type
						// references here.
						throw new InvalidOperationException();
				}
			}
		}
	}

	/// <summary>
	/// Mirrors CorBlobParserType but yields debugger types bound to a module's debugger.
	/// Unsupported or unresolvable types become DebugTypeStatic.None instead of an error literal.
	/// </summary>
	internal class CorBlobParserDebugType<TMethod, TParamCollection, TLocalVarCollection, TCustomModList> : MetadataApi.CorBlobParser<TMethod, IDebugType, IDebugType[], TParamCollection, TLocalVarCollection, TCustomModList, int[], int[]>
	{
		/// <summary>
		/// Writable for the same by-ref reason as in CorBlobParserType.
		/// </summary>
		private static Guid iid_MetaDataImport2 = Guids.IID_IMetaDataImport2;
		private readonly DebugModule module;
		private readonly IDebugType[] typeGenArgs;
		private readonly IDebugType[] memberGenArgs;
		public CorBlobParserDebugType(MELMEREN.MetadataApi.CorBlobReader blobReader, DebugModule module, IDebugType[] typeGenArgs, IDebugType[] memberGenArgs)
			: base(blobReader)
		{
			this.module = module;
			this.typeGenArgs = typeGenArgs;
			this.memberGenArgs = memberGenArgs;
		}
		protected sealed override IDebugType OnRetType(TCustomModList customMods, IDebugType type)
		{
			return type;
		}
		/// <summary>
		/// The class is looked up by name in the runtime library. Its token is used to build a
		/// non-generic static object type.
		/// </summary>
		protected sealed override IDebugType OnTypedByRef()
		{
			MetadataApi.mdToken tokenTyperef;
			var type = this.module.Debugger.GetClassFromRTL("System.TypedReference", out tokenTyperef);
			return DebugTypeStaticObject.Create(type, tokenTyperef, null);
		}
		protected sealed override IDebugType OnByRef(IDebugType type)
		{
			return type;
		}
		/// <summary>
		/// Unlike the literal parser, every element type is wrapped as is, with no filtering to a
		/// known set.
		/// </summary>
		protected sealed override IDebugType OnTypeSimple(MetadataApi.CorElementType corType)
		{
			return new DebugTypeStaticSimple(this.module.Debugger, corType);
		}
		protected sealed override IDebugType OnTypePointer(IDebugType type)
		{
			return new DebugTypeStaticPointer(this.module.Debugger, type);
		}
		/// <summary>
		/// Function pointers are not modelled and map to the None type.
		/// </summary>
		protected sealed override IDebugType OnTypeFunctionPointer(TMethod method)
		{
			return DebugTypeStatic.None;
		}
		protected sealed override IDebugType OnTypeClass(bool valueType, MELMEREN.MetadataApi.mdToken typeToken)
		{
			return this.BuildTypeLiteralFromToken(valueType, typeToken, null);
		}
		protected sealed override IDebugType OnTypeGenericTypeParameter(int index)
		{
			if(this.typeGenArgs == null || index < 0 || index >= this.typeGenArgs.Length)
				throw new InvalidOperationException();
			return this.typeGenArgs[index];
		}
		protected sealed override IDebugType OnTypeGenericMemberParameter(int index)
		{
			if(this.memberGenArgs == null || index < 0 || index >= this.memberGenArgs.Length)
				throw new InvalidOperationException();
			return this.memberGenArgs[index];
		}
		protected sealed override IDebugType OnTypeGenericInst(bool valueType, MetadataApi.mdToken typeToken, IDebugType[] genArgs)
		{
			return this.BuildTypeLiteralFromToken(valueType, typeToken, genArgs);
		}
		protected sealed override IDebugType OnTypeSzArray(TCustomModList customMods, IDebugType elementType)
		{
			return new DebugTypeStaticArray(this.module.Debugger, 1, elementType);
		}
		protected sealed override IDebugType OnTypeArray(int rank, int[] sizes, int[] loBounds, IDebugType elementType)
		{
			// The rank is carried as an unsigned count; sizes and lower bounds are discarded.
			return new DebugTypeStaticArray(this.module.Debugger, (uint)rank, elementType);
		}
		protected sealed override IDebugType[] MakeTypeCollection(int count)
		{
			return new IDebugType[count];
		}
		protected sealed override void AddType(IDebugType[] typeCollection, int index, IDebugType type)
		{
			typeCollection[index] = type;
		}
		private IDebugType BuildTypeLiteralFromToken(bool valueType, MELMEREN.MetadataApi.mdToken typeToken, IDebugType[] genArgs)
		{
			// Resolution starts in the module's own import; TypeRef passes may replace this local
			// with another module's scope.
			MetadataApi.IMetaDataImport2 mdImport = this.module.mdImport;
			for(;;)
			{
				switch(typeToken.TokenType)
				{
					case MetadataApi.CorTokenType.mdtTypeSpec:
					{
						mdImport.GetTypeSpecFromToken(typeToken, out IntPtr pvSig, out uint cbSig); 
						IDebugType type;
						// The nested parser shares this module and receives genArgs as its type
						// arguments and no member arguments.
						var reader = new CorBlobParserDebugType<TMethod, TParamCollection, TLocalVarCollection, TCustomModList>(new MetadataApi.CorBlobReader(pvSig, cbSig), this.module, genArgs, null);
						reader.ParseTypeSpecBlob(out type);
						return type;
					}
					case MetadataApi.CorTokenType.mdtTypeDef:
					{
						// Builds the static object type from this parser's module and the token,
						// with genArgs filling its generic parameters.
						return DebugTypeStaticObject.Create(this.module, typeToken, genArgs);
					}
					case MetadataApi.CorTokenType.mdtTypeRef:
					{
						try
						{
							mdImport.ResolveTypeRef(typeToken, ref CorBlobParserDebugType<TMethod, TParamCollection, TLocalVarCollection, TCustomModList>.iid_MetaDataImport2, out object scope, out typeToken);
							mdImport = (MetadataApi.IMetaDataImport2)scope;
						}
						catch(System.Runtime.InteropServices.COMException)
						{
							//some type does not exist
							return DebugTypeStatic.None;
						}
						// As in CorBlobParserType, only the switch is left, so the resolved token
						// is examined on the next pass.
						break;
					}
					default:
						throw new InvalidOperationException();
				}
			}
		}
	}	//class CorBlobParserDebugType
}
