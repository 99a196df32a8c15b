using System;

using Debug = System.Diagnostics.Debug;

namespace MELMEREN.MetadataApi
{
	/// <summary>
	/// Walks a signature blob one byte at a time and hands each parsed part to a virtual hook.
	/// Subclasses choose the type parameters and override the Make/Add/On hooks to build their own
	/// model. The base hooks return default values, so using this class as-is only checks the
	/// syntax.
	/// </summary>
	[CLSCompliant(false)]
	public class CorBlobParser<
		TMethod,			// need methodSig | retType | paramSentinel | paramCollection
		TType,				// need elementType
		TTypeCollection,	// need array or collection

		TParamCollection,	// need count | collection
		TLocalVarCollection,// need count | collection		; 
		TCustomModList,		// need count | collection		;

		TArraySizes,        // need count | collection		;
		TArrayLoBounds>     // need count | collection
	{
		// General blob reader
		private CorBlobReader reader;

		/// <summary>
		/// The reader's position is shared state. Each Parse call continues from where the previous
		/// one stopped, so one instance is meant for one blob at a time.
		/// </summary>
		public CorBlobParser(CorBlobReader reader)
		{
			this.reader = reader;
		}

		// MethodSigBlob
		//	[[ HASTHIS ]] [[ EXPLICITTHIS ]] [[ GENERIC ]] (DEFAULT | C | STDCALL | THISCALL | FASTCALL | VARARG)
		//	<genericParamCount>
		//	<paramCount>
		//	<retType>
		//	<param>*
		// VarArgMethodSigBlob
		//	[[ HASTHIS ]] [[ EXPLICITTHIS ]] [[ GENERIC ]] (C | STDCALL | THISCALL | FASTCALL | VARARG)
		//	<genericParamCount>
		//	<paramCount>
		//	<retType>
		//	<param>*
		//	SENTINEL
		//	<param>*
		//
		public void ParseMethodSigBlob(
			out ThisModifier thisMod,
			out int genParamCount,
			out TType retType,
			out TParamCollection paramCollection,
			out int paramSentinel)
		{
			// Only the low nibble holds the calling convention. The higher bits (GENERIC 0x10,
			// HASTHIS 0x20, EXPLICITTHIS 0x40) are passed on whole to ParseMethod, which reads
			// them itself.
			int header = reader.ReadByte();
			switch (header & 0x0F)
			{
				case SIG_METHOD_DEFAULT:
				case SIG_METHOD_C:
				case SIG_METHOD_STDCALL:
				case SIG_METHOD_THISCALL:
				case SIG_METHOD_FASTCALL:
				case SIG_METHOD_VARARG:
					// Unlike the FNPTR path, this does not call OnMethod. The parts are returned
					// through the out parameters only.
					ParseMethod(header, out thisMod, out genParamCount, out retType, out paramCollection, out paramSentinel);
					break;

				default:
					throw new CorSignatureSyntaxException();
			}
		}

		// FieldSigBlob
		//	<customMods>* `FIELD <type>
		public void ParseFieldSigBlob(
			out TCustomModList customMods,
			out TType type)
		{
			// The high bits are masked off, so a FIELD header with HASTHIS or other flag bits set
			// is still accepted.
			int header = reader.ReadByte() & 0x0F;
			if (header == SIG_FIELD)
			{
				customMods = ParseOptionalCustomMods();
				type = ParseType();
			}
			else
				throw new CorSignatureSyntaxException();
		}

		// PropertySigBlob
		//	[[ HASTHIS ]] (DEFAULT | C | STDCALL | THISCALL | FASTCALL | VARARG) PROPERTY
		//	<paramCount>
		//	<customMods>* <propType>
		//	<param>*
		public void ParsePropertySigBlob(
			out bool hasThis,
			out TCustomModList customMods,
			out TType type,
			out TParamCollection paramCollection)
		{
			int header = reader.ReadByte();
			int count, i;

			switch (header & 0x0F)
			{
				case SIG_PROPERTY:
					// The property header keeps the HASTHIS flag in bit 0x20, the same bit used by
					// method headers.
					hasThis = ((header & SIG_HASTHIS) != 0);
					count = reader.ReadCompressedInt32();
					// The collection is created before the property type is parsed because its
					// size comes from the count that was just read. The parameters themselves
					// follow the property type in the blob.
					paramCollection = MakeParamCollection(count);
					customMods = ParseOptionalCustomMods();
					type = ParseType();
					for (i = 0; i < count; i++)
						ParseParam(paramCollection, i);
					break;

				default:
					throw new CorSignatureSyntaxException();
			}
		}

		// LocalVarSigBlob
		//	`LOCAL_SIG <localVarsCount> <localVarsType>+
		public void ParseLocalVarsBlob(
			out TLocalVarCollection localVars)
		{
			int header = reader.ReadByte() & 0x0F;
			int localVarsCount;
			int i;

			TCustomModList customModList;
			bool pinnedConstraint;
			TType type;

			if (header == SIG_LOCAL_SIG)
			{
				localVarsCount = reader.ReadCompressedInt32();
				// A local signature must declare between 1 and 0xfffe variables. A count of zero
				// is rejected rather than producing an empty collection.
				if (localVarsCount < 1 || localVarsCount > 0xfffe)
					throw new CorSignatureSyntaxException();

				localVars = MakeLocalVarCollection(localVarsCount);
				for (i = 0; i < localVarsCount; i++)
				{
					// Each local is parsed and then added in blob order. AddLocalVar gets no
					// index, so the collection must keep insertion order.
					ParseLocalVarSigBlob(out customModList, out pinnedConstraint, out type);
					AddLocalVar(localVars, customModList, pinnedConstraint, type);
				}
			}
			else
				throw new CorSignatureSyntaxException();
		}

		// LocalVarSigBlob
		//	<customMods>* [CONSTRAINT] [BYREF] TYPE
		public void ParseLocalVarSigBlob(
			out TCustomModList customMods,
			out bool pinnedConstraint,
			out TType type)
		{
			CorElementType ct;
			mdToken typeToken;
			bool gotByRefSig;
			bool done = false;

			customMods = MakeCustomModList();
			pinnedConstraint = false;

			// Check for common case of `TYPEDBYREF
			if (reader.PeekByte() == (byte) CorElementType.TypedByRef)
			{
				reader.ReadByte();

				type = OnTypedByRef();
				return;
			}

			// Custom modifiers and PINNED may appear in any order and any number of times. The
			// loop only peeks, and stops at the first byte that is neither.
			while (!done)
			{
				ct = (CorElementType) reader.PeekByte();
				switch (ct)
				{
					case CorElementType.CModReqd:
					case CorElementType.CModOpt:
					{
						reader.ReadByte();
						typeToken = ReadTypeDefOrRefOrSpecEncoded();
						AddCustomMod(customMods, ct == CorElementType.CModOpt, typeToken);
						break;
					}

					case CorElementType.Pinned:
					{
						reader.ReadByte();
						pinnedConstraint = true;
						break;
					}

					default:
					{
						done = true;
						break;
					}
				}
			}

			// The compared byte 0x10 is the BYREF element type value. It is the same number as the
			// GENERIC header flag, which is why that constant is reused here.
			gotByRefSig = (reader.PeekByte() == SIG_GENERIC);
			if (gotByRefSig)
				reader.ReadByte();

			type = ParseType();

			// BYREF is consumed before the element type is parsed, but OnByRef wraps the type only
			// after it has been built.
			if (gotByRefSig)
				type = OnByRef(type);
		}

		// MethodSpecBlob
		//	`GENERICINST <genArgCount> <genArgType>+
		public void ParseMethodSpecBlob(
			out TTypeCollection genArgs)
		{
			int genArgCount;
			TType genArgType;
			int i;

			// A method spec blob starts with the whole byte 0x0A. It is not masked like the other
			// headers.
			if (reader.ReadByte() != SIG_GENERICINST)
				throw new CorSignatureSyntaxException();

			genArgCount = reader.ReadCompressedInt32();

			genArgs = MakeTypeCollection(genArgCount);
			for (i = 0; i < genArgCount; i++)
			{
				genArgType = ParseType();
				AddType(genArgs, i, genArgType);
			}
		}

		public void ParseTypeSpecBlob(
			out TType type)
		{
			// A type spec blob's first byte is passed straight to the common parser. Simple types,
			// CLASS, VALUETYPE, VAR and MVAR are therefore rejected here, even though ParseType
			// accepts them.
			type = ParseTypeAndTypeSpecBlobCommon((CorElementType) reader.ReadByte());
		}

		// OnMethod
		//	(DEFAULT | C | STDCALL | THISCALL | FASTCALL | VARARG) [[ HASTHIS ]] [[ EXPLICITTHIS ]] [[ GENERIC ]] 
		//	<genericParamCount>
		//	<paramCount>
		//	<retType>
		//	<param>*
		// or
		//	(C | STDCALL | THISCALL | FASTCALL | VARARG) [[ HASTHIS ]] [[ EXPLICITTHIS ]] [[ GENERIC ]] 
		//	<genericParamCount>
		//	<paramCount>
		//	<retType>
		//	<param>*
		//	<sentinel>
		//	<param>*
		//
		protected virtual TMethod OnMethod(
			ThisModifier thisMod,
			int genParamCount,
			TType retType,
			TParamCollection paramCollection,
			int paramSentinel)
		{
			return default(TMethod);
		}

		// OnRetType
		//	<customMods>* ([BYREF] <type>)
		protected virtual TType OnRetType(
			TCustomModList customMods,
			TType type)
		{
			return default(TType);
		}

		// OnTypedByRef (1)
		//	<customMods>* TYPEDBYREF
		protected virtual TType OnTypedByRef()
		{
			return default(TType);
		}

		// OnByRef
		//	<customMods>* BYREF <type>
		protected virtual TType OnByRef(
			TType type)
		{
			return default(TType);
		}

		// OnTypeSimple
		//	<customMods>* `BOOLEAN
		//	<customMods>* `CHAR
		//	<customMods>* `I1
		//	<customMods>* `U1
		//	<customMods>* `I2
		//	<customMods>* `U2
		//	<customMods>* `I4
		//	<customMods>* `U4
		//	<customMods>* `I8
		//	<customMods>* `U8
		//	<customMods>* `R4
		//	<customMods>* `R8
		//	<customMods>* `STRING
		//	<customMods>* `VOID (valid in retType only)
		//	<customMods>* `I
		//	<customMods>* `U
		//	<customMods>* `OBJECT
		protected virtual TType OnTypeSimple(
			CorElementType corType)
		{
			return default(TType);
		}

		// OnTypePointer
		//	<customMods>* `PTR <customMods>* `VOID
		//	<customMods>* `PTR <customMods>* <type>
		protected virtual TType OnTypePointer(
			TType type)
		{
			return default(TType);
		}

		// OnTypeFunctionPointer
		//	<customMods>* `FNPTR (`DEFAULT | `C | `STDCALL | `THISCALL | `FASTCALL | `VARARG) [ `HASTHIS ] [ `EXPLICITTHIS ] [ GENERIC ] 
		//	<genericParamCount>
		//	<paramCount>
		//	<retType>
		//	<param>*
		// or
		//	<customMods>* `FNPTR (`C | `STDCALL | `THISCALL | `FASTCALL | `VARARG) [ `HASTHIS ] [ `EXPLICITTHIS ] [ GENERIC ]
		//	<genericParamCount>
		//	<paramCount>
		//	<retType>
		//	<param>*
		//	`SENTINEL
		//	<param>*
		//
		protected virtual TType OnTypeFunctionPointer(
			TMethod method)
		{
			return default(TType);
		}

		// OnTypeClass
		//	<customMods>* `CLASS <TypeDefOrRef>
		//	<customMods>* `VALUETYPE <TypeDefOrRef>
		protected virtual TType OnTypeClass(
			bool valueType,
			mdToken typeToken)
		{
			return default(TType);
		}

		// OnTypeGenericTypeParameter
		//	<customMods>* `VAR <number>
		protected virtual TType OnTypeGenericTypeParameter(
			int index)
		{
			return default(TType);
		}

		// OnTypeGenericMemberParameter
		//	<customMods>* `MVAR <number>
		protected virtual TType OnTypeGenericMemberParameter(
			int index)
		{
			return default(TType);
		}

		// OnTypeGenericInst
		//	<customMods>* `GENERICINST (`CLASS | `VALUETYPE ) <TypeDefOrRef> <genArgCount> <genArgType>* 
		protected virtual TType OnTypeGenericInst(
			bool valueType,
			mdToken typeToken,
			TTypeCollection genArgs)
		{
			return default(TType);
		}

		// OnTypeSzArray
		//	<customMods>* `SZARRAY <customMods>* <type>
		protected virtual TType OnTypeSzArray(
			TCustomModList customMods,
			TType elementType)
		{
			return default(TType);
		}

		// OnTypeArray
		//	<customMods>* `ARRAY <type> <rank> <boundsCount=numSizes> <size1> . . . <sizeN> <loboundsCount=numLoBounds> <lobound1> . . . <loboundN>
		protected virtual TType OnTypeArray(
			int rank,
			TArraySizes sizes,
			TArrayLoBounds loBounds,
			TType elementType)
		{
			return default(TType);
		}

		/// <summary>
		/// Called with the count before any AddType call. The indexes passed to AddType then run
		/// from 0 to count - 1.
		/// </summary>
		protected virtual TTypeCollection MakeTypeCollection(
			int count)
		{
			return default(TTypeCollection);
		}

		protected virtual void AddType(
			TTypeCollection typeCollection,
			int index,
			TType type)
		{
			return;
		}

		protected virtual TParamCollection MakeParamCollection(
			int count)
		{
			return default(TParamCollection);
		}

		/// <summary>
		/// The index is the parameter's position among all parameters. A VARARG sentinel does not
		/// shift it.
		/// </summary>
		protected virtual void AddParam(
			TParamCollection paramCollection,
			int index,
			TCustomModList customMods,
			TType type)
		{
			return;
		}

		protected virtual TLocalVarCollection MakeLocalVarCollection(
			int count)
		{
			return default(TLocalVarCollection);
		}

		/// <summary>
		/// No index is passed, so locals arrive in blob order, one call per local.
		/// </summary>
		protected virtual void AddLocalVar(
			TLocalVarCollection localVarCollection,
			TCustomModList customMods,
			bool pinnedConstraint,
			TType type)
		{
			return;
		}

		/// <summary>
		/// Called once for each modifier sequence, including sequences that end up empty.
		/// Implementations should therefore handle empty lists cheaply.
		/// </summary>
		protected virtual TCustomModList MakeCustomModList()
		{
			return default(TCustomModList);
		}

		/// <summary>
		/// The optional flag is true for CMOD_OPT and false for CMOD_REQD.
		/// </summary>
		protected virtual void AddCustomMod(
			TCustomModList customModList,
			bool optional,
			mdToken typeToken)
		{
			return;
		}

		protected virtual TArraySizes MakeArraySizes(
			int count)
		{
			return default(TArraySizes);
		}

		/// <summary>
		/// Sizes and lower bounds come with their own counts. Either count may be smaller than the
		/// rank, and zero is allowed.
		/// </summary>
		protected virtual void AddArraySizes(
			TArraySizes sizes,
			int dimIndex,
			int size)
		{
			return;
		}

		protected virtual TArrayLoBounds MakeArrayLoBounds(
			int count)
		{
			return default(TArrayLoBounds);
		}

		protected virtual void AddArrayLoBounds(
			TArrayLoBounds loBounds,
			int dimIndex,
			int loBound)
		{
			return;
		}

		/// <summary>
		/// The header is the full first byte. Its flags are decoded here, and its low nibble is
		/// checked again when a sentinel shows up.
		/// </summary>
		private void ParseMethod(
			int header,
			out ThisModifier thisMod,
			out int genParamCount,
			out TType retType,
			out TParamCollection paramCollection,
			out int paramSentinel)
		{
			int paramCount, i;

			// Return/Param modifiers
			if ((header & SIG_HASTHIS) != 0)
				thisMod = ((header & SIG_EXPLICITTHIS) != 0) ? ThisModifier.ExplicitThis : ThisModifier.HasThis;
			else
			{
				// EXPLICITTHIS is only valid together with HASTHIS.
				if ((header & SIG_EXPLICITTHIS) != 0)
					throw new CorSignatureSyntaxException();

				thisMod = ThisModifier.NoThis;
			}

			// Generic Parameter Count
			genParamCount = ((header & SIG_GENERIC) != 0) ? reader.ReadCompressedInt32() : 0;

			// Param Count
			paramCount = reader.ReadCompressedInt32();

			// RetType
			retType = ParseRetType();

			// Parameter Declarations
			paramSentinel = -1;
			paramCollection = MakeParamCollection(paramCount);
			for (i = 0; i < paramCount; i++)
			{
				// The sentinel byte does not count toward paramCount. It is consumed here, and
				// parameter i is then parsed normally.
				if (reader.PeekByte() == (byte) CorElementType.Sentinel)
				{
					// Only the C and VARARG calling conventions may contain a sentinel, and at
					// most once.
					switch (header & 0x0F)
					{
						case SIG_METHOD_C:
						case SIG_METHOD_VARARG:
							if (paramSentinel >= 0)
								throw new CorSignatureSyntaxException();

							reader.ReadByte();
							paramSentinel = i;
							break;

						default:
							throw new CorSignatureSyntaxException();
					}
				}

				ParseParam(paramCollection, i);
			}
		}

		// Param
		//	<customMods>* ([BYREF] <type>)
		private void ParseParam(
			TParamCollection paramCollection,
			int index)
		{
			TCustomModList customMods = ParseOptionalCustomMods();
			TType type;

			// BYREF and TYPEDBYREF are only allowed at the top of a parameter, so they are handled
			// here and not in ParseType.
			switch ((CorElementType) reader.PeekByte())
			{
				case CorElementType.ByRef:
				{
					reader.ReadByte();
					type = ParseType();
					type = OnByRef(type);
					break;
				}

				case CorElementType.TypedByRef:
				{
					reader.ReadByte();
					type = OnTypedByRef();
					break;
				}

				default:
				{
					type = ParseType();
					break;
				}
			}

			AddParam(paramCollection, index, customMods, type);
		}

		// <customMods>* `CMOD_OPT <TypeDefOrRef>
		// <customMods>* `CMOD_REQ <TypeDefOrRef>
		private TCustomModList ParseOptionalCustomMods()
		{
			TCustomModList customModList = MakeCustomModList();
			CorElementType ct;
			mdToken typeToken;

			while (true)
			{
				ct = (CorElementType) reader.PeekByte();
				// Only peeks at the next byte, so the first byte that is not a modifier stays
				// unread for the caller.
				if (ct != CorElementType.CModReqd && ct != CorElementType.CModOpt)
					break;

				reader.ReadByte();
				typeToken = ReadTypeDefOrRefOrSpecEncoded();
				AddCustomMod(customModList, ct == CorElementType.CModOpt, typeToken);
			}

			return customModList;
		}

		// RetType
		//	<customMods>* [BYREF] <type>
		//  <customMods>* `BYREF 
		//	<customMods>* `TYPEDBYREF
		//  <customMods>* `VOID
		private TType ParseRetType()
		{
			// Modifiers are read before VOID, TYPEDBYREF and BYREF are handled. These three are
			// valid only as a return type at this level, so ParseType never sees them.
			TCustomModList customMods = ParseOptionalCustomMods();
			TType type;

			switch ((CorElementType) reader.PeekByte())
			{
				case CorElementType.Void:
				{
					reader.ReadByte();
					type = OnTypeSimple(CorElementType.Void);
					break;
				}

				case CorElementType.TypedByRef:
				{
					reader.ReadByte();
					type = OnTypedByRef();
					break;
				}

				case CorElementType.ByRef:
				{
					reader.ReadByte();
					type = ParseType();
					type = OnByRef(type);
					break;
				}

				default:
				{
					type = ParseType();
					break;
				}
			}

			return OnRetType(customMods, type);
		}

		// Type
		//	(BOOLEAN | CHAR | I1 | U1 | I2 | U2 | I4 | U4 | I8 | U8 | R4 | 
		//		R8 | STRING | I | UI | OBJECT)
		//	`| CLASS <TypeDefOrRef> | VALUETYPE <TypeDefOrRef>
		//	`| VAR <number> | MVAR <number>
		//	`| <customMods>* `PTR <Type>*
		//	`| <customMods>* `FNPTR <MethodSig>
		//	`| <customMods>* `ARRAY <type> <rank> <boundsCount=numSizes> <size1> . . . <sizeN> <loboundsCount=numLoBounds> <lobound1> . . . <loboundN>
		//	`| <customMods>* `SZARRAY <customMods>* <type>
		//	`| <customMods>* `GENERICINST (`CLASS | `VALUETYPE) <TypeDefOrRef> <genArgCount> <genArgType>* 
		private TType ParseType()
		{
			// Unlike the other entry points, this reads the element byte instead of peeking, so
			// the default branch receives a byte that has already been consumed.
			CorElementType ct = (CorElementType) reader.ReadByte();
			mdToken vc;
			mdToken vt;

			switch (ct)
			{
				case CorElementType.Boolean:
				case CorElementType.Char:
				case CorElementType.I1:
				case CorElementType.U1:
				case CorElementType.I2:
				case CorElementType.U2:
				case CorElementType.I4:
				case CorElementType.U4:
				case CorElementType.I8:
				case CorElementType.U8:
				case CorElementType.R4:
				case CorElementType.R8:
				case CorElementType.String:
				case CorElementType.I:
				case CorElementType.U:
				case CorElementType.Object:
				{
					return OnTypeSimple(ct);
				}

				case CorElementType.Class:
				{
					vc = ReadTypeDefOrRefOrSpecEncoded();
					return OnTypeClass(false, vc);
				}

				case CorElementType.ValueType:
				{
					vt = ReadTypeDefOrRefOrSpecEncoded();
					return OnTypeClass(true, vt);
				}
	
				case CorElementType.Var:
				{
					return OnTypeGenericTypeParameter(reader.ReadCompressedInt32());
				}

				case CorElementType.MVar:
				{
					return OnTypeGenericMemberParameter(reader.ReadCompressedInt32());
				}

				default:
				{
					// All composite element types (PTR, FNPTR, ARRAY, SZARRAY, GENERICINST) go to
					// the common parser. Any other byte throws there.
					return ParseTypeAndTypeSpecBlobCommon(ct);
				}
			}
		}

		// Type
		//	(BOOLEAN | CHAR | I1 | U1 | I2 | U2 | I4 | U4 | I8 | U8 | R4 | 
		//		R8 | STRING | I | UI | OBJECT)
		//	`| CLASS <TypeDefOrRef> | VALUETYPE <TypeDefOrRef>
		//	`| VAR <number> | MVAR <number>
		//	`| <customMods>* `PTR <Type>*
		//	`| <customMods>* `FNPTR <MethodSig>
		//	`| <customMods>* `ARRAY <type> <rank> <boundsCount=numSizes> <size1> . . . <sizeN> <loboundsCount=numLoBounds> <lobound1> . . . <loboundN>
		//	`| <customMods>* `SZARRAY <customMods>* <type>
		//	`| <customMods>* `GENERICINST <| `CLASS | `VALUETYPE) <TypeDefOrRef> <genArgCount> <genArgType>* 
		//
		// TypeSpecBlob
		//	<Type>
		//
		// MethodSpecBlob
		//	`GENERICINST <genArgCount> <genArgType>+
		//
		private TType ParseTypeAndTypeSpecBlobCommon(
			CorElementType corType)
		{
			TType type;

			TMethod method;
			int header;

			ThisModifier thisMod;
			int genParamCount;
			TType retType;
			TParamCollection paramCollection;
			int paramSentinel;

			TArraySizes sizes;
			TArrayLoBounds loBounds;
			int rank;

			TCustomModList customModList;
			TType szElementType;

			bool valueType;
			mdToken typeToken;
			int genArgCount;

			TTypeCollection genArgs;
			int i;
			TType genArgType;

			switch (corType)
			{
				case CorElementType.Ptr:
				{
					ParseOptionalCustomMods();
					// VOID is accepted only directly after PTR, so a pointer to void does not
					// reach ParseType, which would reject it.
					if ((CorElementType) reader.PeekByte() == CorElementType.Void)
					{
						reader.ReadByte();
						type = OnTypeSimple(CorElementType.Void);
					}
					else
						type = ParseType();

					return OnTypePointer(type);
				}

				case CorElementType.FnPtr:
				{
					header = reader.ReadByte();
					switch (header & 0x0F)
					{
						case SIG_METHOD_DEFAULT:
						case SIG_METHOD_C:
						case SIG_METHOD_STDCALL:
						case SIG_METHOD_THISCALL:
						case SIG_METHOD_FASTCALL:
						case SIG_METHOD_VARARG:
							// The function pointer signature has the same layout as a method
							// signature and goes through the same sentinel and flag checks.
							ParseMethod(header, out thisMod, out genParamCount, out retType, out paramCollection, out paramSentinel);
							method = OnMethod(thisMod, genParamCount, retType, paramCollection, paramSentinel);
							break;

						default:
							throw new CorSignatureSyntaxException();
					}

					return OnTypeFunctionPointer(method);
				}

				case CorElementType.Array:
				{
					// In an ARRAY the element type comes before the shape, which is the reverse of
					// how it reads in source.
					type = ParseType();
					rank = ParseArrayShape(out sizes, out loBounds);
					return OnTypeArray(rank, sizes, loBounds, type);
				}

				case CorElementType.SzArray:
				{
					customModList = ParseOptionalCustomMods();
					szElementType = ParseType();
					return OnTypeSzArray(customModList, szElementType);
				}

				case CorElementType.GenericInst:
				{
					// GENERICINST must be followed immediately by CLASS or VALUETYPE, with no
					// modifiers in between.
					switch ((CorElementType) reader.ReadByte())
					{
						case CorElementType.Class:
						{
							valueType = false;
							break;
						}

						case CorElementType.ValueType:
						{
							valueType = true;
							break;
						}

						default:
							throw new CorSignatureSyntaxException();
					}

					typeToken = ReadTypeDefOrRefOrSpecEncoded();
					genArgCount = reader.ReadCompressedInt32();

					genArgs = MakeTypeCollection(genArgCount);
					for (i = 0; i < genArgCount; i++)
					{
						genArgType = ParseType();
						AddType(genArgs, i, genArgType);
					}

					return OnTypeGenericInst(valueType, typeToken, genArgs);
				}

				default:
				{
					throw new CorSignatureSyntaxException();
				}
			}
		}

		// <rank> <boundsCount=numSizes> <size1> . . . <sizeN> <loboundsCount=numLoBounds> <lobound1> . . . <loboundN>
		private int ParseArrayShape(
			out TArraySizes sizes,
			out TArrayLoBounds loBounds)
		{
			// Rank, counts, sizes and lower bounds are all read as compressed unsigned integers.
			// The lower bounds are not sign-decoded here.
			int rank = reader.ReadCompressedInt32();
			int count;
			int i;

			count = reader.ReadCompressedInt32();
			sizes = MakeArraySizes(count);
			for (i = 0; i < count; i++)
				AddArraySizes(sizes, i, reader.ReadCompressedInt32());

			count = reader.ReadCompressedInt32();
			loBounds = MakeArrayLoBounds(count);
			for (i = 0; i < count; i++)
				AddArrayLoBounds(loBounds, i, reader.ReadCompressedInt32());

			return rank;
		}

		private mdToken ReadTypeDefOrRefOrSpecEncoded()
		{
			// The low 2 bits select the table and the rest is the row. For example, encoded 0x49
			// gives 0x49 & 3 = 1, which is TypeRef, and row 0x49 >> 2 = 0x12. A tag value of 3 is
			// invalid.
			int encoded = reader.ReadCompressedInt32();
			switch (encoded & 3)
			{
				case SIG_INDEX_TYPE_TYPEDEF: 
					return new mdToken(CorTokenType.mdtTypeDef, (uint) encoded >> 2);
				case SIG_INDEX_TYPE_TYPEREF: 
					return new mdToken(CorTokenType.mdtTypeRef, (uint) encoded >> 2);
				case SIG_INDEX_TYPE_TYPESPEC: 
					return new mdToken(CorTokenType.mdtTypeSpec, (uint) encoded >> 2);

				default:
					throw new CorSignatureSyntaxException();
			}
		}

		#region Constants

		/// <summary>
		/// Calling convention values are compared against header &amp; 0x0F.
		/// </summary>
		const int SIG_METHOD_DEFAULT =			0x00;
		const int SIG_METHOD_C =				0x01;
		const int SIG_METHOD_STDCALL =			0x02;
		const int SIG_METHOD_THISCALL =			0x03;
		const int SIG_METHOD_FASTCALL =			0x04;
		const int SIG_METHOD_VARARG =			0x05;

		const int SIG_FIELD =					0x06;
		const int SIG_LOCAL_SIG =				0x07;
		const int SIG_PROPERTY =				0x08;
		const int SIG_GENERICINST =				0x0A;
		/// <summary>
		/// This is a header flag bit, not a calling convention value. It also happens to equal the
		/// BYREF element type value.
		/// </summary>
		const int SIG_GENERIC =					0x10;

		const int SIG_HASTHIS =					0x20;
		const int SIG_EXPLICITTHIS =			0x40;

		const int SIG_INDEX_TYPE_TYPEDEF =		0;
		const int SIG_INDEX_TYPE_TYPEREF =		1;
		const int SIG_INDEX_TYPE_TYPESPEC =		2;

		#endregion
	}

	public class CorSignatureException : Exception
	{
		public CorSignatureException()
		{
		}

		public CorSignatureException(
			string message) : base(message)
		{
		}
	}

	public class CorSignatureLengthException : CorSignatureException
	{
		public CorSignatureLengthException()
		{
		}

		public CorSignatureLengthException(
			string message) : base(message)
		{
		}
	}

	public class CorSignatureSyntaxException : CorSignatureException
	{
		public CorSignatureSyntaxException()
		{
		}

		public CorSignatureSyntaxException(
			string message) : base(message)
		{
		}
	}
}
