/*
 * Translates between reflection types, CLR element types, metadata tokens and the code-completion
 * model of type literals and names. ToCorElementType maps a reflection Type to an element type.
 * ToDebugTypeCategory, IsPrimitive, GetPrimitiveClass and the single-argument BuildTypeLiteral
 * classify element types or map them to classes and literals. The other BuildTypeLiteral overloads
 * derive literals from a live debugger type, a local variable's signature, or a field, method or
 * property token, by passing signature blobs to CorBlobParserType. BuildTypeName and
 * BuildMemberName read names from metadata, remove the backtick arity suffix and attach generic
 * arguments, walking outward through enclosing types for nested ones.
 */
using System;
using System.Reflection;
using System.Text;

using MELMEREN.CodeCompletion;
using MELMEREN.CorDebugApi;
using MELMEREN.MetadataApi;
using MELMEREN.SymbolStoreApi;

using MELMEREN.Debugging.CorBlobParsers;

namespace MELMEREN.Debugging
{
    static class Utility
    {
        /// <summary>
        /// Arrays and pointers are checked before the exact-type tests. A rank-1 array maps to
        /// SzArray, so int[] gives SzArray while int[,] gives Array.
        /// </summary>
        public static CorElementType ToCorElementType(this Type type)
        {
            if (type.IsArray)
            {
                if (type.GetArrayRank() == 1)
                    return CorElementType.SzArray;
                else
                    return CorElementType.Array;
            }
            if (type.IsPointer)
            {
                return CorElementType.Ptr;
            }
            // These are exact Type equality tests, so an enum backed by int does not match
            // typeof(int) and falls through to the final kind check.
            if (type == typeof(bool)) return CorElementType.Boolean;
            if (type == typeof(char)) return CorElementType.Char;

            if (type == typeof(sbyte)) return CorElementType.I1;
            if (type == typeof(byte)) return CorElementType.U1;

            if (type == typeof(short)) return CorElementType.I2;
            if (type == typeof(ushort)) return CorElementType.U2;

            if (type == typeof(int)) return CorElementType.I4;
            if (type == typeof(uint)) return CorElementType.U4;

            if (type == typeof(long)) return CorElementType.I8;
            if (type == typeof(ulong)) return CorElementType.U8;

            if (type == typeof(float)) return CorElementType.R4;
            if (type == typeof(double)) return CorElementType.R8;

            if (type == typeof(IntPtr)) return CorElementType.I;
            if (type == typeof(UIntPtr)) return CorElementType.U;

            if (type == typeof(string)) return CorElementType.String;
            if (type == typeof(object)) return CorElementType.Object;

            // Any type not matched above is classified only by kind: a struct such as decimal or
            // an enum becomes ValueType, and every other reference type becomes Class.
            return type.IsValueType ? CorElementType.ValueType : CorElementType.Class;
        }
        /// <summary>
        /// Groups element types into the debugger's categories. Class, ValueType, GenericInst and
        /// Object all count as objects; anything not listed is Primitive when IsPrimitive accepts
        /// it, and None otherwise.
        /// </summary>
        public static DebugTypeCategory ToDebugTypeCategory(this CorElementType corType)
        {
            switch (corType)
            {
                case CorElementType.ValueType:
                case CorElementType.Class:
                case CorElementType.GenericInst:
                case CorElementType.Object:
                    return DebugTypeCategory.Object;

                case CorElementType.String:
                    return DebugTypeCategory.String;

                case CorElementType.Array:
                case CorElementType.SzArray:
                    return DebugTypeCategory.Array;

                default:
                    // String and Object are also accepted by IsPrimitive, but the earlier cases
                    // catch them. Only the numeric, Boolean, Char, native-size integer and Void
                    // types reach Primitive here; pointers, by-refs and generic parameters get
                    // None.
                    return IsPrimitive(corType) ? DebugTypeCategory.Primitive : DebugTypeCategory.None;
            }
        }
        /// <summary>
        /// Void, String and Object count as primitive here, alongside the numeric, Boolean, Char
        /// and native-size integer types. Arrays, pointers, generic instances and user types do
        /// not.
        /// </summary>
        public static bool IsPrimitive(CorElementType corType)
        {
            switch (corType)
            {
                case CorElementType.Void:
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
                    return true;

                default:
                    return false;
            }
        }
        /// <summary>
        /// Looks up the runtime-library class by full name for each of the 17 element types that
        /// IsPrimitive accepts. Any other element type returns null without asking the debugger.
        /// </summary>
        public static DebugClass GetPrimitiveClass(this CorElementType corType, Debugger debugger)
        {
            switch (corType)
            {
                case CorElementType.Boolean:
                    return debugger.GetClassFromRTL("System.Boolean");

                case CorElementType.Char:
                    return debugger.GetClassFromRTL("System.Char");

                case CorElementType.I1:
                    return debugger.GetClassFromRTL("System.SByte");

                case CorElementType.U1:
                    return debugger.GetClassFromRTL("System.Byte");

                case CorElementType.I2:
                    return debugger.GetClassFromRTL("System.Int16");

                case CorElementType.U2:
                    return debugger.GetClassFromRTL("System.UInt16");

                case CorElementType.I4:
                    return debugger.GetClassFromRTL("System.Int32");

                case CorElementType.U4:
                    return debugger.GetClassFromRTL("System.UInt32");

                case CorElementType.I8:
                    return debugger.GetClassFromRTL("System.Int64");

                case CorElementType.U8:
                    return debugger.GetClassFromRTL("System.UInt64");

                case CorElementType.R4:
                    return debugger.GetClassFromRTL("System.Single");

                case CorElementType.R8:
                    return debugger.GetClassFromRTL("System.Double");

                case CorElementType.I:
                    return debugger.GetClassFromRTL("System.IntPtr");

                case CorElementType.U:
                    return debugger.GetClassFromRTL("System.UIntPtr");

                case CorElementType.String:
                    return debugger.GetClassFromRTL("System.String");

                case CorElementType.Object:
                    return debugger.GetClassFromRTL("System.Object");

                case CorElementType.Void:
                    return debugger.GetClassFromRTL("System.Void");

                default:
                    return null;
            }
        }
        /// <summary>
        /// Maps the same 17 element types to code-completion literals. Most become built-in keyword
        /// literals. The native-size integers have no keyword literal here and are spelled as the
        /// qualified names System.IntPtr and System.UIntPtr. Anything else gives null, which the
        /// debugger-type overload below turns into the error literal.
        /// </summary>
        public static ITypeLiteral BuildTypeLiteral(this CorElementType corType)
        {
            switch (corType)
            {
                case CorElementType.Boolean:
                    return DefaultTypeLiteralBuiltin.Bool;

                case CorElementType.Char:
                    return DefaultTypeLiteralBuiltin.Char;

                case CorElementType.I1:
                    return DefaultTypeLiteralBuiltin.SByte;

                case CorElementType.U1:
                    return DefaultTypeLiteralBuiltin.Byte;

                case CorElementType.I2:
                    return DefaultTypeLiteralBuiltin.Short;

                case CorElementType.U2:
                    return DefaultTypeLiteralBuiltin.UShort;

                case CorElementType.I4:
                    return DefaultTypeLiteralBuiltin.Int;

                case CorElementType.U4:
                    return DefaultTypeLiteralBuiltin.UInt;

                case CorElementType.I8:
                    return DefaultTypeLiteralBuiltin.Long;

                case CorElementType.U8:
                    return DefaultTypeLiteralBuiltin.ULong;

                case CorElementType.R4:
                    return DefaultTypeLiteralBuiltin.Float;

                case CorElementType.R8:
                    return DefaultTypeLiteralBuiltin.Double;

                case CorElementType.I:
                    return new DefaultTypeLiteralName(
                        new GeneralName(
                            new SimpleName("System"),
                            new QualName(new SimpleName("IntPtr"))));

                case CorElementType.U:
                    return new DefaultTypeLiteralName(
                        new GeneralName(
                            new SimpleName("System"),
                            new QualName(new SimpleName("UIntPtr"))));

                case CorElementType.String:
                    return DefaultTypeLiteralBuiltin.String;

                case CorElementType.Object:
                    return DefaultTypeLiteralBuiltin.Object;

                case CorElementType.Void:
                    return DefaultTypeLiteralBuiltin.Void;

                default:
                    return null;
            }
        }
        /// <summary>
        /// Converts a live runtime type to a literal, recursing into element and argument types.
        /// The switch uses the element type reported by the debug interface's own GetType. Classes
        /// and value types become names with their type arguments. Pointers, arrays and by-refs
        /// wrap or unwrap their element type, and generic parameters and function pointers give the
        /// error literal.
        /// </summary>
        public static ITypeLiteral BuildTypeLiteral(Debugger debugger, ICorDebugType icdType)
        {
            switch (icdType.GetType())
            {
                case CorElementType.Class:
                case CorElementType.ValueType:
                    {
                        // All type arguments are read in one batch.
                        ICorDebugTypeEnum types = icdType.EnumerateTypeParameters();
                        uint count = types.GetCount();

                        ICorDebugType[] genericTypes = new ICorDebugType[count];
                        // Next overwrites count with the number it actually returned, so the
                        // literal array is sized by what was delivered.
                        types.Next(count, genericTypes, out count);

                        ITypeLiteral[] typeParameters = new ITypeLiteral[count];
                        // Fills from the last index down to 0, keeping the arguments in declared
                        // order; with count 2, index 1 is filled first, then index 0.
                        while (count-- > 0)
                            typeParameters[count] = BuildTypeLiteral(debugger, genericTypes[count]);

                        ICorDebugClass cls = icdType.GetClass();
                        // The class token is only meaningful inside its own module, so the
                        // debugger's wrapper for that module supplies the metadata reader used for
                        // the name.
                        DebugModule module = debugger.GetModule(cls.GetModule());

                        // BuildTypeName splits the arguments between a nested type and its
                        // enclosing types, and it throws if the count does not match what the
                        // definitions declare.
                        return new DefaultTypeLiteralName(
                            BuildTypeName(module.mdImport, cls.GetToken(), typeParameters));
                    }


                // Type and method generic parameters give the error literal instead of a name.
                case CorElementType.Var:
                case CorElementType.MVar:
                    return DefaultTypeLiteralError.Instance;


                // A pointer wraps the literal of its pointee, which is read as the first type
                // parameter.
                case CorElementType.Ptr:
                    return new DefaultTypeLiteralPointer(BuildTypeLiteral(debugger, icdType.GetFirstTypeParameter()));

                case CorElementType.FnPtr:
                    return DefaultTypeLiteralError.Instance;


                // A multi-dimensional array keeps the rank the debugger reports; SzArray is always
                // given rank 1.
                case CorElementType.Array:
                    return new DefaultTypeLiteralArray((int)icdType.GetRank(),
                        BuildTypeLiteral(debugger, icdType.GetFirstTypeParameter()));

                case CorElementType.SzArray:
                    return new DefaultTypeLiteralArray(1,
                        BuildTypeLiteral(debugger, icdType.GetFirstTypeParameter()));


                // By-ref types are unwrapped, so a by-ref int is described simply as int.
                case CorElementType.ByRef:
                    return BuildTypeLiteral(debugger, icdType.GetFirstTypeParameter());


                // Remaining element types are tried as primitives; any without a primitive literal
                // becomes the error literal.
                default:
                    {
                        ITypeLiteral typeLiteral = BuildTypeLiteral(icdType.GetType());
                        if (typeLiteral != null)
                            return typeLiteral;
                    }
                    return DefaultTypeLiteralError.Instance;
            }
        }
        /// <summary>
        /// Derives a local variable's declared type from its symbol-store signature, parsed as a
        /// local-variable signature against the metadata of the scope's module.
        /// </summary>
        public static ITypeLiteral BuildTypeLiteral(DebugMethodScope scope, ISymUnmanagedVariable variable)
        {
            uint cSig;
            // The first call passes no buffer and only reports the signature length; the second
            // call fills a buffer of exactly that length.
            variable.GetSignature(0, out cSig, null);
            byte[] sigBlob = new byte[cSig];
            variable.GetSignature(cSig, out cSig, sigBlob);

            // NOTE we are pinning the array
            unsafe
            {
                // Fixing the array keeps the reader's raw pointer valid while parsing. A
                // zero-length signature throws IndexOutOfRangeException at sigBlob[0] before any
                // parsing.
                fixed (byte* pbySig = &sigBlob[0])
                {
                    object locals;
                    bool isPinned;
                    ITypeLiteral typeLiteral;
                    // Only the type literal is returned; the locals and pinned outputs are
                    // discarded.
                    new CorBlobParserType<object, object, object, object>(
                            new CorBlobReader(pbySig, cSig),
                            scope.Method.Module.mdImport, null, null
                        ).ParseLocalVarSigBlob(out locals, out isPinned, out typeLiteral);
                    return typeLiteral;
                }
            }
        }
        /// <summary>
        /// Gets a field's declared type, a method's return type or a property's type from its
        /// metadata signature. Any other token kind throws InvalidOperationException.
        /// </summary>
        public static ITypeLiteral BuildTypeLiteral(IMetaDataImport2 mdImport, mdToken memberDef)
        {
            switch (memberDef.TokenType)
            {
                case CorTokenType.mdtFieldDef:
                    {
                        IntPtr ppvSigBlob;
                        uint pcbSigBlob;

                        FieldAttributes dwFieldFlags;
                        mdToken pdClass;
                        IntPtr ppchValue;
                        uint pcchValue;
                        uint pdwCPlusTypeFlag;
                        uint pcchName;

                        // Only the signature pointer and length are needed, so the name buffer is
                        // null with size 0 and no second call is made.
                        mdImport.GetFieldProps(
                                memberDef,                  // [IN] The field for which to get props.
                                out pdClass,                // [OUT] Put field's class token here.
                                null,                       // [OUT] Put field's name here.
                                0,                          // [IN] Size of the name buffer.
                                out pcchName,               // [OUT] Put actual size of name here.
                                out dwFieldFlags,           // [OUT] Put flags here.
                                out ppvSigBlob,             // [OUT] Put pointer to signature here.
                                out pcbSigBlob,             // [OUT] Put size of signature here.
                                out pdwCPlusTypeFlag,       // [OUT] Put CorElementType here.
                                out ppchValue,              // [OUT] Put constant value here.
                                out pcchValue               // [OUT] Put size of constant value (string) here.
                            );

                        object localMembers;
                        ITypeLiteral typeLiteral;

                        unsafe
                        {
                            // The pointer returned by GetFieldProps refers to the reader's
                            // metadata and is parsed directly, so parsing has to finish while that
                            // reader is in use.
                            new CorBlobParserType<object, object, object, object>(
                                    new CorBlobReader(ppvSigBlob, pcbSigBlob),
                                    mdImport, null, null
                                ).ParseFieldSigBlob(out localMembers, out typeLiteral);
                        }

                        return typeLiteral;
                    }


                case CorTokenType.mdtMethodDef:
                    {
                        IntPtr ppvSigBlob;
                        uint pcbSigBlob;

                        MethodAttributes pdwAttr;
                        mdToken pdClass;
                        uint pulCodeRVA;
                        uint pchName;
                        uint pdwImplFlags;

                        // As with fields, a single call with no name buffer is enough to get the
                        // signature blob.
                        mdImport.GetMethodProps(
                                memberDef,                  // [IN] The method for which to get props.
                                out pdClass,                // [OUT] Put method's class token here.
                                null,                       // [OUT] Put method's name here.
                                0,                          // [IN] Size of the name buffer.
                                out pchName,                // [OUT] Put actual size of name here.
                                out pdwAttr,                // [OUT] Put flags here.
                                out ppvSigBlob,             // [OUT] Put pointer to signature here.
                                out pcbSigBlob,             // [OUT] Put size of signature here.
                                out pulCodeRVA,             // [OUT] Put CodeRVA here.
                                out pdwImplFlags            // [OUT] Put CorMethodImplFlags here.
                            );

                        ThisModifier localMembers;
                        ITypeLiteral typeLiteral;
                        int tmp;
                        object tmp2;

                        unsafe
                        {
                            // Only the return-type literal is kept. Both integer outputs share the
                            // single discarded variable tmp.
                            new CorBlobParserType<object, object, object, object>(
                                    new CorBlobReader(ppvSigBlob, pcbSigBlob),
                                    mdImport, null, null
                                ).ParseMethodSigBlob(out localMembers,
                                    out tmp, out typeLiteral, out tmp2, out tmp);
                        }

                        return typeLiteral;
                    }


                case CorTokenType.mdtProperty:
                    {
                        IntPtr ppvSigBlob;
                        uint pcbSigBlob;

                        PropertyAttributes pdwPropFlags;
                        mdToken pdClass;

                        mdToken pmdGetter;
                        mdToken pmdSetter;
                        uint pcOtherMethod;

                        uint pcchName;
                        CorElementType pdwCPlusTypeFlag;
                        uint pcchValue;
                        IntPtr ppValue;

                        // Only the signature is used here; the accessor tokens and constant value
                        // are read but ignored.
                        mdImport.GetPropertyProps(
                                memberDef,                  // [IN] The property for which to get props.
                                out pdClass,                // [OUT] Put property's class token here.
                                null,                       // [OUT] Put property's name here.
                                0,                          // [IN] the count of char of szProperty
                                out pcchName,               // [OUT] Actual count of char in property name
                                out pdwPropFlags,           // [OUT] Put flags here.
                                out ppvSigBlob,             // [OUT] Put pointer to signature here.
                                out pcbSigBlob,             // [OUT] Put size of signature here.
                                out pdwCPlusTypeFlag,       // [OUT] Put CorElementType here.
                                out ppValue,                // [OUT] Put constant value here.
                                out pcchValue,              // [OUT] Put size of constant string in characters, 0 for non-strings.
                                out pmdSetter,              // [OUT] Put setter's method token here.
                                out pmdGetter,              // [OUT] Put getter's method token here.
                                null,                       // [OUT] Put array of other associated method tokens here.
                                0,                          // [IN] Size of array ppOtherMethod.
                                out pcOtherMethod           // [OUT] Put actual size of array ppOtherMethod here.
                            );

                        ThisModifier localMembers;
                        ITypeLiteral typeLiteral;
                        int tmp;
                        object tmp2;

                        unsafe
                        {
                            // The property signature is parsed with the method-signature parser,
                            // and its return-type output is taken as the property's type.
                            new CorBlobParserType<object, object, object, object>(
                                    new CorBlobReader(ppvSigBlob, pcbSigBlob),
                                    mdImport, null, null
                                ).ParseMethodSigBlob(out localMembers,
                                    out tmp, out typeLiteral, out tmp2, out tmp);
                        }

                        return typeLiteral;
                    }
            }

            // Reached for any token kind other than a field, method or property definition, e.g. a
            // TypeDef token.
            throw new InvalidOperationException();
        }
        /// <summary>
        /// Returns literals named after a type's or method's own generic parameters, in enumeration
        /// order, or null when it declares none. Each literal carries only the parameter name, not
        /// its constraints or flags.
        /// </summary>
        public static ITypeLiteral[] BuildTypeParameters(
            IMetaDataImport2 mdImport, mdToken typeOrMethodDef)
        {
            IntPtr ptkEnum = IntPtr.Zero;
            try
            {
                uint count;
                // This call with an empty buffer only opens the enumerator. CountEnum then gives
                // the total that sizes the token array.
                mdImport.EnumGenericParams(ref ptkEnum, typeOrMethodDef, null, 0, out count);
                mdImport.CountEnum(ptkEnum, out count);
                if (count == 0)
                    return null;

                mdToken[] mdTypeParameters = new mdToken[count];
                // The first call fetched nothing, so this call reads from the first parameter and
                // resets count to the number of tokens returned.
                mdImport.EnumGenericParams(ref ptkEnum, typeOrMethodDef, mdTypeParameters, count, out count);

                ITypeLiteral[] typeLiterals = new ITypeLiteral[count];
                StringBuilder paramName = new StringBuilder();

                // Runs from the last index down to 0, filling each slot at its own index so the
                // order is kept.
                while (count-- > 0)
                {
                    mdToken mdTypeParam = mdTypeParameters[count];

                    uint ulParamSeq;
                    GenericParameterAttributes dwParamFlags;
                    mdToken tOwner;
                    uint reserved;
                    uint pchName;

                    // Each parameter needs two calls: this one with no buffer learns the name
                    // length, and the next one fills the shared StringBuilder.
                    mdImport.GetGenericParamProps(
                            mdTypeParam,                    // [IN] The type parameter
                            out ulParamSeq,                 // [OUT] Put sequence here.
                            out dwParamFlags,               // [OUT] Put flags here.
                            out tOwner,                     // [OUT] Put owner here.
                            out reserved,                   // [OUT] Reserved.
                            null,                           // [OUT] Put name here.
                            0,                              // [IN] Size of the name buffer.
                            out pchName                     // [OUT] Put actual size of name here.
                        );

                    // The same builder is reused for every parameter; EnsureCapacity only grows it
                    // to fit the longest name seen so far.
                    paramName.EnsureCapacity((int)pchName);
                    mdImport.GetGenericParamProps(
                            mdTypeParam,                    // [IN] The type parameter
                            out ulParamSeq,                 // [OUT] Put sequence here.
                            out dwParamFlags,               // [OUT] Put flags here.
                            out tOwner,                     // [OUT] Put owner here.
                            out reserved,                   // [OUT] Reserved.
                            paramName,                      // [OUT] Put name here.
                            pchName,                        // [IN] Size of the name buffer.
                            out pchName                     // [OUT] Put actual size of name here.
                        );

                    typeLiterals[count] = new DefaultTypeLiteralName(
                        new GeneralName(new SimpleName(paramName.ToString()))
                    );
                }

                return typeLiterals;
            }
            finally
            {
                // The enumerator is closed even when a metadata call throws, but only if one was
                // actually opened.
                if (ptkEnum != IntPtr.Zero)
                    mdImport.CloseEnum(ptkEnum);
            }
        }
        /// <summary>
        /// Uses the definition's own parameter names as its arguments, so a generic type is named
        /// in its open form, e.g. with T as the argument of a one-parameter type.
        /// </summary>
        public static GeneralName BuildTypeName(IMetaDataImport2 mdImport, mdToken typeDef)
        {
            return BuildTypeName(mdImport, typeDef, BuildTypeParameters(mdImport, typeDef));
        }
        /// <summary>
        /// Builds a type name that may be nested, from the innermost type outward. Each pass reads
        /// one TypeDef name, pushes the previous name onto the qualifier chain and moves to the
        /// enclosing type, until it reaches a type that is not nested. Arguments are taken from the
        /// end of genArgs, because the enclosing types' parameters come first in a nested type's
        /// list.
        /// </summary>
        public static GeneralName BuildTypeName(IMetaDataImport2 mdImport,
            mdToken typeDef, ITypeLiteral[] genArgs)
        {
            // One builder is reused for the name at each level.
            StringBuilder typeName = new StringBuilder();

            SimpleName name = null;
            QualName qual = null;

            // genArgCount is the number of arguments not yet given to a level; it shrinks as the
            // loop walks outward.
            int genArgCount = (genArgs != null) ? genArgs.Length : 0;

            while (true)
            {
                TypeAttributes dwTypeDefFlags;
                mdToken ptkExtends;
                uint pchTypeDef;

                // A two-step read: first the name length, then the name itself into a builder
                // sized to fit it.
                mdImport.GetTypeDefProps(
                        typeDef,                        // [in] TypeDef token for inquiry.
                        null,                           // [out] Put name here.
                        0,                              // [in] size of name buffer in wide chars.
                        out pchTypeDef,                 // [out] put size of name (wide chars) here.
                        out dwTypeDefFlags,             // [out] Put flags here.
                        out ptkExtends                  // [out] Put base class TypeDef/TypeRef here.
                    );
                typeName.EnsureCapacity((int)pchTypeDef);

                mdImport.GetTypeDefProps(
                        typeDef,                        // [in] TypeDef token for inquiry.
                        typeName,                       // [out] Put name here.
                        pchTypeDef,                     // [in] size of name buffer in wide chars.
                        out pchTypeDef,                 // [out] put size of name (wide chars) here.
                        out dwTypeDefFlags,             // [out] Put flags here.
                        out ptkExtends                  // [out] Put base class TypeDef/TypeRef here.
                    );
                string name_string = typeName.ToString();
                // The name from the previous, inner pass becomes the head of the qualifier chain.
                // For A.B.C the result is name A with qualifiers B then C, ordered outer to inner.
                if (name != null)
                    qual = new QualName(name, qual);

                // The only visibility values below NestedPublic are the two top-level ones,
                // NotPublic and Public, so this is true exactly for a type that is not nested in
                // another.
                bool containedInAssembly =
                    (dwTypeDefFlags & TypeAttributes.VisibilityMask) < TypeAttributes.NestedPublic;

                uint numGenParams;
                
                // A top-level type has no enclosing type to own arguments, so every remaining
                // argument belongs to it.
                if (containedInAssembly)
                    numGenParams = 0;
                else
                {
                    // typeDef is replaced by the enclosing type here, so the parameter count below
                    // and the next pass of the loop both refer to the enclosing type.
                    mdImport.GetNestedClassProps(typeDef, out typeDef);

                    IntPtr enumeratorGenParams = IntPtr.Zero;
                    try
                    {
                        mdImport.EnumGenericParams(
                            ref enumeratorGenParams, typeDef, null, 0, out numGenParams);
                        mdImport.CountEnum(enumeratorGenParams, out numGenParams);
                    }
                    finally
                    {
                        if (enumeratorGenParams != IntPtr.Zero)
                            mdImport.CloseEnum(enumeratorGenParams);
                    }
                }

                // numGenParams is how many leading arguments the enclosing type owns; the rest
                // belong to this level. For Outer<T>.Inner<U> with arguments [A, B], Inner sees 1
                // for Outer, takes B and leaves 1; Outer, being top-level, then sees 0 and takes
                // A. An enclosing type that needs more arguments than remain is rejected with
                // ArgumentException.
                if (numGenParams == genArgCount)
                    name = new SimpleName(name_string);
                else if (numGenParams > genArgCount)
                    throw new ArgumentException(string.Empty, "genArgs");
                else
                {
                    // The backtick arity suffix is removed only when this level adds its own
                    // arguments, e.g. Inner`1 becomes Inner.
                    int pos = name_string.LastIndexOf('`');
                    if (pos >= 0)
                        name_string = name_string.Substring(0, pos);
                    name = new SimpleName(name_string,
                        genArgs, (int)numGenParams, genArgCount - (int)numGenParams);
                    // The arguments used at this level are dropped from the count before the loop
                    // moves outward.
                    genArgCount = (int)numGenParams;
                }

                if (containedInAssembly) break;
            }

            // Arguments left over after the top-level type mean genArgs had more entries than the
            // type and its enclosing types declare.
            if (genArgCount > 0)
                throw new ArgumentException(string.Empty, "genArgs");

            return new GeneralName(name, qual);
        }
        /// <summary>
        /// Only method definitions are given their own parameter names as arguments; any other
        /// member gets null, and the other overload throws if that member declares generic
        /// parameters.
        /// </summary>
        public static GeneralName BuildMemberName(IMetaDataImport2 mdImport, mdToken memberDef)
        {
            ITypeLiteral[] genArgs;
            if (memberDef.TokenType == CorTokenType.mdtMethodDef)
                genArgs = BuildTypeParameters(mdImport, memberDef);
            else
                genArgs = null;

            return BuildMemberName(mdImport, memberDef, genArgs);
        }
        /// <summary>
        /// Names a single member without qualifying it by its type. A generic method gets its
        /// arguments attached after the backtick suffix is removed, and the argument count must
        /// match the method's parameter count exactly.
        /// </summary>
        public static GeneralName BuildMemberName(IMetaDataImport2 mdImport,
            mdToken memberDef, ITypeLiteral[] genArgs)
        {
            mdToken pClass;
            IntPtr ppvSigBlob;
            uint pcbSigBlob;
            uint pulCodeRVA;
            uint pdwImplFlags;
            uint pdwCPlusTypeFlag;

            uint pcchValue;
            IntPtr ppValue;

            uint pcchMember;
            uint pdwAttr;

            mdImport.GetMemberProps(
                    memberDef,                  // [IN] The member for which to get props.
                    out pClass,                 // [OUT] Put member's class token here.
                    null,                       // [OUT] Put member's name here.
                    0,                          // [IN] Size of the name buffer.
                    out pcchMember,             // [OUT] Put actual size of name here.
                    out pdwAttr,                // [OUT] Put flags here.
                    out ppvSigBlob,             // [OUT] point to the blob value of meta data.
                    out pcbSigBlob,             // [OUT] actual size of signature blob.
                    out pulCodeRVA,             // [OUT] codeRVA.
                    out pdwImplFlags,           // [OUT] Impl. Flags.
                    out pdwCPlusTypeFlag,       // [OUT] flag for value type. selected ELEMENT_TYPE_*.
                    out ppValue,                // [OUT] constant value.
                    out pcchValue               // [OUT] size of constant string in chars, 0 for non-strings.
                );

            // The second read uses a buffer sized from the length reported by the first call.
            StringBuilder memberName = new StringBuilder((int)pcchMember);
            mdImport.GetMemberProps(memberDef, out pClass, memberName, pcchMember, out pcchMember,
                                    out pdwAttr, out ppvSigBlob, out pcbSigBlob, out pulCodeRVA,
                                    out pdwImplFlags, out pdwCPlusTypeFlag, out ppValue, out pcchValue);
            string name_string = memberName.ToString();

            uint numGenParams;

            IntPtr enumeratorGenParams = IntPtr.Zero;
            try
            {
                // The member's own generic parameters are counted here, and the enumerator is
                // closed in finally whatever happens.
                mdImport.EnumGenericParams(ref enumeratorGenParams,
                    memberDef, null, 0, out numGenParams);
                mdImport.CountEnum(enumeratorGenParams, out numGenParams);
            }
            finally
            {
                if (enumeratorGenParams != IntPtr.Zero)
                    mdImport.CloseEnum(enumeratorGenParams);
            }

            SimpleName name;
            // With zero parameters, genArgs is ignored entirely. Otherwise a null or wrong-length
            // genArgs throws ArgumentException, e.g. a two-parameter method given one argument.
            if (numGenParams == 0)
                name = new SimpleName(name_string);
            else if (genArgs == null || numGenParams != genArgs.Length)
                throw new ArgumentException(string.Empty, "genArgs");
            else
            {
                int pos = name_string.LastIndexOf('`');
                if (pos >= 0)
                    name_string = name_string.Substring(0, pos);
                name = new SimpleName(name_string, genArgs);
            }

            return new GeneralName(name);
        }
    }
}
