/*
 * Maps each language's type keywords to system types for code completion. A subclass's
 * InitializeTypes runs from the base constructor and calls AddBuiltinType for each keyword. That
 * call stores the keyword in resolveTable, pointing at a resolution built from the reflected
 * declaration. It also stores the system type's full name in builtinSystemTypenameTable, pointing
 * at a BuiltinTypeReference. ResolveTypeName reads the first table, the
 * GetBuiltinTypeFromSystemType overloads read the second, and each BuiltinTypeReference calls back
 * into its owning instance to resolve its keyword. The C# and Visual Basic subclasses each hold
 * one instance, created in a static constructor.
 */
namespace MELMEREN.SourceCode.Languages
{
	using System;
	using System.Collections;
	using MELMEREN.CodeCompletion;
	
	/// <summary>
	/// Maps language type keywords to system types. Each instance keeps its own tables and type
	/// fields, so the languages' singletons do not replace each other's.
	/// </summary>
	[Serializable]
	public abstract class BuiltinTypes : IBuiltinTypes {
		/// <summary>
		/// Keyword to resolution, e.g. "int" to a resolution holding the declaration of
		/// System.Int32; keys are compared as exact strings, so lookups are case-sensitive.
		/// </summary>
		protected Hashtable resolveTable;
		/// <summary>
		/// System full name to reference, e.g. "System.Int32" to the reference whose keyword is
		/// "int"; only types registered through AddBuiltinType appear here.
		/// </summary>
		protected Hashtable builtinSystemTypenameTable;
		
		private static bool initialized = false;
		
		protected abstract void InitializeTypes ();

		/// <summary>
		/// InitializeTypes sets each of these; a field filled with FromSystemType rather than
		/// AddBuiltinType holds a reference that is in neither table.
		/// </summary>
		protected ITypeReference __voidT;
		protected ITypeReference __byteT;
		protected ITypeReference __sbyteT;
		protected ITypeReference __shortT;
		protected ITypeReference __ushortT;
		protected ITypeReference __intT;
		protected ITypeReference __uintT;
		protected ITypeReference __longT;
		protected ITypeReference __ulongT;
		protected ITypeReference __boolT;
		protected ITypeReference __charT;
		protected ITypeReference __floatT;
		protected ITypeReference __doubleT;
		protected ITypeReference __decimalT;
		protected ITypeReference __objectT;
		protected ITypeReference __stringT;
		protected ITypeReference __dateT;

		/// <summary>
		/// Both tables must exist before InitializeTypes runs, because AddBuiltinType writes into
		/// them; the override runs inside this constructor, before any derived constructor body.
		/// </summary>
		protected BuiltinTypes ()
		{
			if (!initialized) {
				resolveTable = new Hashtable();
				builtinSystemTypenameTable = new Hashtable ();
				this.InitializeTypes();
			}
		}
		
		/// <summary>
		/// Read-only reference and literal in one object: Value returns the object itself, the
		/// string view is the keyword, and every setter throws through BuildReadOnlyException.
		/// Name, ArrayDimensions and Type throw InvalidOperationException because a basic literal
		/// carries only its keyword.
		/// </summary>
		protected class BuiltinTypeReference :
			ReflectedData.DataObject, ITypeReference, ITypeLiteralValue, IStringValue, ITypeLiteral {
			private BuiltinTypes types;
			private static readonly uint[] emptyDims = new uint[0];
			private static readonly string[] emptyTypeParts = new string[0];
			private string builtinName;
			
			public bool IsAssigned { get { return true; } }
			public bool IsUnsafe { get { return false; } }
			public int References { get { return 0; } }

			public BuiltinTypeReference (BuiltinTypes types, string builtinName) : base (null) {
				this.builtinName = builtinName;
				this.types = types;
			}

			public IStringValue StringValue { get { return this; } }

			/// <summary>
			/// Looks the keyword up in the owner's resolveTable on each call, returning the
			/// resolution AddBuiltinType stored for it.
			/// </summary>
			public ICodeCompletionObjectResolution CodeCompletionResolve () {
				return this.types.ResolveTypeName (this.builtinName);
			}
			
			public ITypeLiteral Value {
				get { return this; }
				set { throw this.BuildReadOnlyException (); }
			}
			
			public object UntypedValue {
				get { return this.Value; }
				set { throw this.BuildReadOnlyException (); }
			}
			
			/// <summary>
			/// Handlers are discarded, since this value cannot be changed and no event is ever
			/// raised.
			/// </summary>
			public event ChangeEventHandler ValueChanged {
				add { /* EMPTY BODY */ }
				remove { /* EMPTY BODY */ }
			}
			
			public TypeLiteralCategory Category { get { return TypeLiteralCategory.Basic; } }
			public string Keyword { get { return this.builtinName; } }
			
			public GeneralName Name { get { throw new InvalidOperationException (); } }
			public int ArrayDimensions { get { throw new InvalidOperationException (); } }
			public ITypeLiteral Type { get { throw new InvalidOperationException (); } }
			public ICodeCompletionObjectResolution PreresolvedResolution {
				get { return this.types.ResolveTypeName (this.builtinName); }
			}
			string IStringValue.Value {
				get { return this.builtinName; }
				set { throw this.BuildReadOnlyException (); }
			}
		}
		
		/// <summary>
		/// Registers one keyword in both tables. Hashtable.Add throws ArgumentException on a
		/// duplicate key, so reusing a keyword, or registering the same system type under a second
		/// keyword, fails.
		/// </summary>
		protected ITypeReference AddBuiltinType (string typeName, Type systemType) {
			if (systemType == null)
				throw new ArgumentNullException ("systemType");
			if (typeName == null)
				throw new ArgumentNullException ("typeName");
			
			// Generic parameters, open generic types, arrays, pointers and by-ref types are
			// refused; GetBuiltinTypeFromSystemType returns null for the same shapes, so lookups
			// and registrations agree.
			if (systemType.IsGenericParameter || systemType.ContainsGenericParameters
			    || systemType.IsArray || systemType.IsPointer || systemType.IsByRef)
			{
				throw new ArgumentException (String.Empty, "systemType");
			}
			
			ITypeReference typeRef = new BuiltinTypeReference (this, typeName);
			ReflectedData.TypeDeclaration systemDeclaration =
				ReflectedData.TypeDeclaration.DemandTypeDeclaration (systemType);
			
			DefaultCodeCompletionObjectResolution res =
				new DefaultCodeCompletionObjectResolution ();
			// The resolution holds the single reflected declaration with an empty substitution
			// map.
			res.Add (systemDeclaration, TypeSubstitutionMap.EmptyMap);
			resolveTable.Add (typeName, res);
			builtinSystemTypenameTable.Add (systemType.FullName, typeRef);
			
			return typeRef;
		}
		
		/// <summary>
		/// A missing keyword gives null rather than an exception, because the Hashtable indexer
		/// returns null; e.g. "Integer" resolves for Visual Basic but "integer" does not.
		/// </summary>
		public ICodeCompletionObjectResolution ResolveTypeName (string name) {
			if (name == null)
				throw new ArgumentNullException ("name");
			
			return (ICodeCompletionObjectResolution) resolveTable [name];
		}
		
		public ITypeReference GetBuiltinTypeFromSystemType (Type systemType)
		{
			if (systemType == null)
				throw new ArgumentNullException ("systemType");
			
			// For example, typeof(int[]) returns null even though int is registered, since these
			// shapes never have table entries.
			if (systemType.IsGenericParameter || systemType.ContainsGenericParameters) {
				return null;
			}
			
			if (systemType.IsArray || systemType.IsPointer || systemType.IsByRef) {
				return null;
			}
			
			// A registered type is found by its full name, e.g. typeof(int) looks up
			// "System.Int32"; an unregistered type gives null.
			return (ITypeReference) builtinSystemTypenameTable [systemType.FullName];

		}
		
		/// <summary>
		/// Takes a system full name such as "System.Int32", not a keyword; passing "int" gives
		/// null.
		/// </summary>
		public ITypeReference GetBuiltinTypeFromSystemType (string name)
		{
			if (name == null)
				throw new ArgumentNullException ("name");
			
			return (ITypeReference) builtinSystemTypenameTable [name];
		}

		/// <summary>
		/// Formats the reference's literal to text and looks that text up as a full name, so it
		/// succeeds only when Utility.Format yields exactly a registered full name.
		/// </summary>
		public ITypeReference GetBuiltinTypeFromSystemType (ITypeReference type)
		{
			if (type == null)
				throw new ArgumentNullException ("type");
			
			return GetBuiltinTypeFromSystemType (Utility.Format (type.Value));
		}
		
		public ITypeReference voidT { get { return __voidT; } }
		public ITypeReference byteT { get { return __byteT; } }
		public ITypeReference sbyteT { get { return __sbyteT; } }
		public ITypeReference shortT { get { return __shortT; } }
		public ITypeReference ushortT { get { return __ushortT; } }
		public ITypeReference intT { get { return __intT; } }
		public ITypeReference uintT { get { return __uintT; } }
		public ITypeReference longT { get { return __longT; } }
		public ITypeReference ulongT { get { return __ulongT; } }
		public ITypeReference boolT { get { return __boolT; } }
		public ITypeReference charT { get { return __charT; } }
		public ITypeReference floatT { get { return __floatT; } }
		public ITypeReference doubleT { get { return __doubleT; } }
		public ITypeReference decimalT { get { return __decimalT; } }
		public ITypeReference objectT { get { return __objectT; } }
		public ITypeReference stringT { get { return __stringT; } }
		public ITypeReference dateT { get { return __dateT; } }
		
		/// <summary>
		/// Null when the type is unregistered or has a refused shape; for a registered type, Value
		/// is the BuiltinTypeReference itself.
		/// </summary>
		ITypeLiteral MELMEREN.CodeCompletion.IBuiltinTypes.GetBuiltinType(Type type) {
			ITypeReference btype = this.GetBuiltinTypeFromSystemType(type);
			if (btype == null)
				return null;
			
			return btype.Value;
		}
	}

	[Serializable]
	internal sealed class CSharpBuiltinTypes : BuiltinTypes {
		/// <summary>
		/// Created once by the static constructor on first use of the class; Instance returns it.
		/// </summary>
		private static CSharpBuiltinTypes instance;
		
		protected override void InitializeTypes () {
			this.__voidT = this.AddBuiltinType ("void", typeof(void));
			this.__byteT = this.AddBuiltinType ("byte", typeof(byte));
			this.__sbyteT = this.AddBuiltinType ("sbyte", typeof(sbyte));
			this.__shortT = this.AddBuiltinType ("short", typeof(short));
			this.__ushortT = this.AddBuiltinType ("ushort", typeof(ushort));
			this.__intT = this.AddBuiltinType ("int", typeof(int));
			this.__uintT = this.AddBuiltinType ("uint", typeof(uint));
			this.__longT = this.AddBuiltinType ("long", typeof(long));
			this.__ulongT = this.AddBuiltinType ("ulong", typeof(ulong));
			this.__boolT = this.AddBuiltinType ("bool", typeof(bool));
			this.__charT = this.AddBuiltinType ("char", typeof(char));
			this.__floatT = this.AddBuiltinType ("float", typeof(float));
			this.__doubleT = this.AddBuiltinType ("double", typeof(double));
			this.__decimalT = this.AddBuiltinType ("decimal", typeof(decimal));
			this.__objectT = this.AddBuiltinType ("object", typeof(object));
			this.__stringT = this.AddBuiltinType ("string", typeof(string));
			// DateTime gets a plain reflected reference, so C# has no date keyword here:
			// ResolveTypeName("DateTime") and GetBuiltinTypeFromSystemType(typeof(DateTime)) both
			// give null.
			this.__dateT = ReflectedData.TypeReference.FromSystemType (typeof(DateTime));
		}
		
		static CSharpBuiltinTypes () {
			instance = new CSharpBuiltinTypes ();
		}
		
		public static IBuiltinTypes Instance { get { return instance; } }
	}
	
	[Serializable]
	internal sealed class VisualBasicBuiltinTypes : BuiltinTypes {
		private static VisualBasicBuiltinTypes instance;
		
		protected override void InitializeTypes () {
			// Visual Basic spellings map to the same system types, e.g. "Integer" to System.Int32
			// and "Single" to System.Single, and lookups are case-sensitive.
			this.__byteT = this.AddBuiltinType ("Byte", typeof(byte));
            this.__shortT = this.AddBuiltinType ("Short", typeof(short));
            this.__intT = this.AddBuiltinType ("Integer", typeof(int));
            this.__longT = this.AddBuiltinType ("Long", typeof(long));
            this.__boolT = this.AddBuiltinType ("Boolean", typeof(bool));
            this.__charT = this.AddBuiltinType ("Char", typeof(char));
            this.__floatT = this.AddBuiltinType ("Single", typeof(float));
            this.__doubleT = this.AddBuiltinType ("Double", typeof(double));
            this.__decimalT = this.AddBuiltinType ("Decimal", typeof(decimal));
            this.__stringT = this.AddBuiltinType ("String", typeof(string));
            this.__dateT = this.AddBuiltinType ("Date", typeof(DateTime));
            // These types get plain reflected references with no keyword, so looking up
            // typeof(object) or typeof(uint) in this instance gives null.
            this.__voidT = ReflectedData.TypeReference.FromSystemType (typeof(void));
            this.__sbyteT = ReflectedData.TypeReference.FromSystemType (typeof(sbyte));
            this.__ushortT = ReflectedData.TypeReference.FromSystemType (typeof(ushort));
            this.__uintT = ReflectedData.TypeReference.FromSystemType (typeof(uint));
            this.__ulongT = ReflectedData.TypeReference.FromSystemType (typeof(ulong));
            this.__objectT = ReflectedData.TypeReference.FromSystemType (typeof(object));
		}
		
		static VisualBasicBuiltinTypes () {
			instance = new VisualBasicBuiltinTypes ();
		}
		
		public static IBuiltinTypes Instance { get { return instance; } }
	}
}
