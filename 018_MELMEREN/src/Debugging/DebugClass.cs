using System;
using System.Runtime.InteropServices;
using System.Reflection;

using MELMEREN.CodeCompletion;
using MELMEREN.CorDebugApi;
using MELMEREN.MetadataApi;
using MELMEREN.SymbolStoreApi;

namespace MELMEREN.Debugging
{
	/// <summary>Indicates a debug state exception. The value of a <see cref="DebugValue"/> object cannot be accessed. Many <see cref="DebugValue"/> class
	/// read-only properties throw this exception in case the value cannot be accessed,
	/// typically due to the underlying object not being loaded or initialized yet.</summary>
	/// <remarks><para>Usually, you can obtain another instance of the failed value object by reobtaining it from the state machine; in <see cref="DebugValue"/>-based
	/// terms, this usually means querying another <see cref="DebugValueStatus"/> from the value.</para>
	/// <para>Typical reasons for a debug state exception are incomplete objects, types whose static initialization has not yet been invoked, e.t.c.</para>
	/// <para>This exception is never edirectly raised by the <see cref="MELMEREN"/> class library,
	/// rather some other exceptions are chained as inner exceptions.</para></remarks>
	public class DebugStateException : Exception
	{
		/// <summary>Initializes a new instance of the <see cref="DebugStateException"/> class
		/// with the specified message.</summary>
		/// <param name="message">A value to be returned from the <see cref="System.Exception.Message"/> property.</param>
		public DebugStateException(string message)
			: base(message)
		{
		}
		/// <summary>Initializes a new instance of the <see cref="DebugStateException"/> class.</summary>
		public DebugStateException()
		{
		}
	}

	/// <summary>Represents a class in a remote debugger. This is not a class instance but the class itself;
	/// to represent the value of a static or instance variable, see the <see cref="DebugValue">DebugValue</see>
	/// class and its derivatives.</summary>
	public sealed class DebugClass : DebugBaseObject, IComWrapper<ICorDebugClass>
	{
		private DebugModule module;
		internal ICorDebugClass icdClass;
		internal readonly mdToken token;
		internal readonly mdToken superToken;
		internal readonly mdToken nestingToken;
		private readonly int genericParameterCount;
		private readonly System.Reflection.TypeAttributes attr;
		private DebugField[] fields;
		private DebugProperty[] props;
		private DebugClass baseClass;
		private DebugClass nestingClass;
		private bool? isValueType;
		/// <summary>
		/// The name against which IsValueType compares each class up the inheritance chain.
		/// </summary>
		private static readonly MELMEREN.CodeCompletion.GeneralName SystemValueTypeName = new CodeCompletion.GeneralName(new CodeCompletion.SimpleName("System"), new CodeCompletion.QualName(new CodeCompletion.SimpleName("ValueType")));

		/// <summary>
		/// Returns an empty string, not throwing, when any step of the debugger or metadata query
		/// fails.
		/// </summary>
		internal static string GetFriendlyName(ICorDebugClass cls)
		{
			mdToken token;
			try
			{
				token = cls.GetToken();
			}
			catch(COMException)
			{ return String.Empty; }
			ICorDebugModule icdModule;
			try
			{
				icdModule = cls.GetModule();
			}
			catch(COMException)
			{ return String.Empty; }
			object scope;
			try
			{
				Guid iid = Guids.IID_IMetaDataImport2;
				scope = icdModule.GetMetaDataInterface(ref iid);
			}
			catch(COMException)
			{ return String.Empty; }
			try
			{
				IMetaDataImport2 icdMDImport = (IMetaDataImport2)scope;
				return Utility.BuildTypeName(icdMDImport, token).Format();
			}
			finally
			{ Marshal.ReleaseComObject(scope); }
		}
		internal DebugClass(DebugModule module, ICorDebugClass icdClass)
		{
			if(module == null)
				throw new ArgumentNullException("module");
			if(icdClass == null)
				throw new ArgumentNullException("icdClass");
			if(module.IsDisposed)
				throw new ObjectDisposedException("module");
			this.module = module;
			this.icdClass = icdClass;

			this.token = this.icdClass.GetToken();
			// Only the attributes and the super token are needed, so a null name buffer skips the
			// name copy.
			this.module.mdImport.GetTypeDefProps(this.token, null, 0, out uint pchTypeDef, out this.attr, out this.superToken);
			// Visibility values from NestedPublic upward mark nested types, and only those have a
			// NestedClass row.
			if((this.attr & System.Reflection.TypeAttributes.VisibilityMask) >= System.Reflection.TypeAttributes.NestedPublic)
				this.module.mdImport.GetNestedClassProps(this.token, out this.nestingToken);
			else
				this.nestingToken = mdToken.mdTypeDefNil;
			IntPtr scope = IntPtr.Zero;
			try
			{
				// The first call opens the enumerator with no buffer; CountEnum then gives the
				// total number of generic parameters.
				this.module.mdImport.EnumGenericParams(ref scope, this.token, null, 0, out uint genCount);
				this.module.mdImport.CountEnum(scope, out genCount);
				this.genericParameterCount = (int)genCount;
			}
			finally
			{
				if(scope != IntPtr.Zero)
					this.module.mdImport.CloseEnum(scope);
			}
		}
		/// <summary>Releases the resources used by the <see cref="DebugClass">DebugClass</see>, indicating
		/// whether the Dispose method was invoked by user code.</summary>
		/// <param name="disposing">true if the Dispose method was invoked by user code; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if(this.icdClass != null)
			{
				// The COM reference is released on both the dispose and the finalize paths. The
				// managed children are disposed only when disposing is true.
				Marshal.ReleaseComObject(this.icdClass);
				this.icdClass = null;
			}
			if(disposing)
			{
				if(this.fields != null)
				{
					for(int i = 0, c = this.fields.Length; i < c; i++)
						this.fields[i].Dispose();
					this.fields = null;
				}
				if(this.props != null)
				{
					for(int i = 0, c = this.props.Length; i < c; i++)
						this.props[i].Dispose();
					this.props = null;
				}
			}
			this.module = null;
			base.Dispose(disposing);
		}
		/// <summary>Gets the module that contains the class represented by this instance.</summary>
		/// <value>A <see cref="DebugModule">DebugModule</see> instance that
		/// contains the class represented by this <see cref="DebugClass">DebugClass</see> instance.</value>
		/// <exception cref="System.ObjectDisposedException">The object is disposed.</exception>
		public DebugModule Module
		{
			get
			{
				if(this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
				return this.module;
			}
		}
		/// <summary>Gets the number of generic parameters the class has.</summary>
		/// <value>The number of generic type parameters this class specifies.</value>
		/// <exception cref="System.ObjectDisposedException">The object is disposed.</exception>
		/// <remarks>This property returns 0 for a non-generic class; for a generic class it's 1 or more.</remarks>
		public int GenericParameterCount
		{
			get
			{
				if(this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
				return this.genericParameterCount;
			}
		}
		/// <summary>Gets the value indicating whether the class represented by this instance is a value type.</summary>
		/// <value><see langword="true"/> if the class represented by this instance is a value type; otherwise, <see langword="false"/>.</value>
		/// <exception cref="System.ObjectDisposedException">The object is disposed.</exception>
		/// <remarks>The property value is obtained by checking the inheritance chain of this object down until <see cref="System"/>.<see cref="System.ValueType"/> is found.</remarks>
		public bool IsValueType
		{
			get
			{
				if(this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
				if(this.isValueType == null)
				{
					// Walks base classes until System.ValueType is found. Both outcomes are
					// cached, so the walk runs once.
					this.module.Debugger.safeDispatcher.Invoke(delegate()
					{
						for(var cur = this; cur != null; cur = cur.BaseClass)
						{
							if(CodeCompletion.Utility.LexicallyEquals(cur.GetTypeName(), SystemValueTypeName))
							{
								this.isValueType = true;
								return;
							}
						}
						this.isValueType = false;
					});
				}
				return this.isValueType == true;
			}
		}
		/// <summary>Gets the value indicating whether the class is the System.Object type.</summary>
		/// <value><see langword="true"/> if the class is System.Object type; otherwise, <see langword="false"/>.</value>
		/// <exception cref="System.ObjectDisposedException">The object is disposed.</exception>
		public bool IsSystemObject
		{
			get
			{
				if(this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
				// System.Object has a nil super token. A type listing itself as its parent is
				// treated the same way, so the walk does not loop.
				return this.superToken.IsNil || this.token == this.superToken;
			}
		}
		/// <summary>Gets the value indicating whether the class is nested inside another class.</summary>
		/// <value><see langword="true"/> if the class is nested; otherwise, <see langword="false"/>.</value>
		/// <exception cref="System.ObjectDisposedException">The object is disposed.</exception>
		public bool IsNested
		{
			get
			{
				if(this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
				return !this.nestingToken.IsNil;
			}
		}
		/// <summary>Gets the type attributes providing various information about the type.</summary>
		/// <value>A <see cref="System.Reflection.TypeAttributes">TypeAttributes</see> value
		/// indicating various information about the class.</value>
		/// <exception cref="System.ObjectDisposedException">The object is disposed.</exception>
		public System.Reflection.TypeAttributes Attributes
		{
			get
			{
				if(this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
				return this.attr;
			}
		}
		/// <summary>Gets the parent class this instance inherits from.</summary>
		/// <value>The parent class this instance inherits from.</value>
		/// <exception cref="System.ObjectDisposedException">The object is disposed.</exception>
		/// <remarks>If the current class is System.Object type but not System.ValueType (i.e. <see cref="IsSystemObject"/> is true and <see cref="IsValueType"/> is false),
		/// the property returns <see langword="null"/> as it does not inherit from anything.
		/// Note, that value types elsewhere through the entire MELMEREN Library are treated as "classes", although emulated through <see cref="ICorDebugGenericValue"/>.
		/// More over, other value types do not inherit from System.ValueType; remember also that some debugger API returns System.Object in place of System.ValueType,
		/// yet also treated as references.</remarks>
		public DebugClass BaseClass
		{
			get
			{
				if(this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
				// Loaded lazily. A root class never loads, so it returns null each time.
				if(this.baseClass == null && ! (this.superToken.IsNil || this.superToken == this.token))
				{
					this.module.Debugger.safeDispatcher.Invoke(delegate()
					{
						// Checked again inside the dispatcher, because the object may be disposed
						// before the delegate runs.
						if(!this.IsDisposed)
							this.baseClass = this.module.GetClass(this.superToken);
					});
				}
				return this.baseClass;
			}
		}
		/// <summary>Gets the class this class is nested inside.</summary>
		/// <value>The class this instance is nested inside.</value>
		/// <exception cref="System.ObjectDisposedException">The object is disposed.</exception>
		/// <remarks>If the class is not nested inside another class (i.e. <see cref="IsNested">IsNested</see> is false) the property returns <see langword="null"/> as it is not nested inside anything.
		/// Although a nested class usually is nested inside another class, it may be nested inside a global-level function or variable  initializer and thus not exposed in metadata.
		/// Those cases are not currently supported, even though a CompilerGenerated attribute is used to allow distinguishing them from other unexposed types.</remarks>
		public DebugClass EnclosingClass
		{
			get
			{
				if(this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
				if(this.nestingClass == null && !this.nestingToken.IsNil)
				{
					this.module.Debugger.safeDispatcher.Invoke(delegate()
					{
						if(!this.IsDisposed)
							this.nestingClass = this.module.GetClass(this.nestingToken);
					});
				}
				return this.nestingClass;
			}
		}
		/// <summary>Gets the name of this class, considering generic parameters to be unknown.</summary>
		/// <returns>The name of this class, ignoring any generic parameters.</returns>
		/// <exception cref="System.ObjectDisposedException">The object is disposed.</exception>
		public GeneralName GetTypeName()
		{
			if(this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
			// Generic parameters are filled in with their declared placeholders. The call returns
			// null if the object is disposed before the delegate runs.
			return this.module.Debugger.safeDispatcher.Invoke(delegate() { if(this.IsDisposed) return null; return Utility.BuildTypeName(this.module.mdImport, this.token, Utility.BuildTypeParameters(this.module.mdImport, this.token)); });
		}
		/// <summary>Gets the name of this class with the specified generic parameters.</summary>
		/// <returns>The name of this class with the given generic parameters filled in.</returns>
		/// <exception cref="System.ArgumentNullException"><paramref name="genArgs"/> is <see langword="null"/>.</exception>
		/// <exception cref="System.ObjectDisposedException">The object is disposed.</exception>
		public GeneralName GetTypeName(ITypeLiteral[] genArgs)
		{
			if(this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
			return this.module.Debugger.safeDispatcher.Invoke(delegate() { if(this.IsDisposed) return null; return Utility.BuildTypeName(this.module.mdImport, this.token, genArgs); });
		}
		/// <summary>Gets the total number of fields associated with this class.</summary>
		/// <value>The number of fields this class consists of.</value>
		/// <exception cref="System.ObjectDisposedException">The object is disposed.</exception>
		public int FieldCount
		{
			get
			{
				if(this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
				this.LoadFields();
				// If disposal happens between the checks, LoadFields leaves fields null, and this
				// line throws NullReferenceException.
				return this.fields.Length;
			}
		}
		/// <summary>Retrieves a <see cref="DebugField">DebugField</see> object representing a various debugger information about a field specified by it's zero-based index.</summary>
		/// <param name="i">The zero-based index of the needed field.</param>
		/// <returns>A <see cref="DebugField">DebugField</see> object representing a various debugger information about a field specified by <paramref name="i"/>.</returns>
		/// <exception cref="System.IndexOutOfRangeException"><paramref name="i"/> is greater than or equal to <see cref="DebugClass.FieldCount">FieldCount</see> or negative.</exception>
		/// <exception cref="System.ObjectDisposedException">The object is disposed.</exception>
		public DebugField GetField(int i)
		{
			if(this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
			this.LoadFields();
			return this.fields[i];
		}
		/// <summary>Searches this class for a field with the specified name.</summary>
		/// <param name="name">The case-sensitive name of a <see cref="DebugField">field</see> to search for.</param>
		/// <returns>A <see cref="DebugField">DebugField</see> representing debugger information
		/// about the field with the specified <paramref name="name"/> or <see langword="null"/> if there's no such field.</returns>
		/// <exception cref="System.ArgumentNullException"><paramref name="name"/> is <see langword="null"/>.</exception>
		/// <exception cref="System.ObjectDisposedException">The object is disposed.</exception>
		public DebugField FindField(string name, bool inherited)
		{
			if(this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
			if(name == null) throw new ArgumentNullException("name");
			this.LoadFields();
			for(int i = 0, c = this.fields.Length; i < c; i++)
			{
				var field = this.fields[i];
				// Ordinal, case-sensitive match. The first field in metadata order wins, and this
				// class is searched before its bases.
				if(field.Name == name)
					return field;
			}
			if(inherited)
			{
				var baseClass = this.BaseClass;
				if(baseClass != null)
					return baseClass.FindField(name, inherited);
			}
			return null;
		}
		/// <summary>Gets the total number of properties associated with this class.</summary>
		/// <value>The number of properties this class consists of.</value>
		/// <exception cref="System.ObjectDisposedException">The object is disposed.</exception>
		public int PropertyCount
		{
			get
			{
				if(this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
				this.LoadProperties();
				return this.props.Length;
			}
		}
		/// <summary>Retrieves a <see cref="DebugProperty">DebugProperty</see> object representing a various debugger information about a property specified by it's zero-based index.</summary>
		/// <param name="i">The zero-based index of the needed property.</param>
		/// <returns>A <see cref="DebugProperty">DebugProperty</see> object representing a various debugger information about a property specified by <paramref name="i"/>.</returns>
		/// <exception cref="System.IndexOutOfRangeException"><paramref name="i"/> is greater than or equal to <see cref="DebugClass.PropertyCount">PropertyCount</see> or negative.</exception>
		/// <exception cref="System.ObjectDisposedException">The object is disposed.</exception>
		public DebugProperty GetProperty(int i)
		{
			if(this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
			this.LoadProperties();
			return this.props[i];
		}
		/// <summary>Searches this class for a property with the specified name.</summary>
		/// <param name="name">The case-sensitive name of a <see cref="DebugProperty">property</see> to search for.</param>
		/// <returns>A <see cref="DebugProperty">DebugProperty</see> representing debugger information
		/// about the property with the specified <paramref name="name"/> or <see langword="null"/> if there's no such property.</returns>
		/// <exception cref="System.ArgumentNullException"><paramref name="name"/> is <see langword="null"/>.</exception>
		/// <exception cref="System.ObjectDisposedException">The object is disposed.</exception>
		public DebugProperty FindProperty(string name, bool inherited)
		{
			if(this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
			if(name == null) throw new ArgumentNullException("name");
			this.LoadProperties();
			for(int i = 0, c = props.Length; i < c; i++)
			{
				var prop = this.props[i];
				if(prop.Name == name)
					return prop;
			}
			if(inherited)
			{
				var baseClass = this.BaseClass;
				if(baseClass != null)
					return baseClass.FindProperty(name, inherited);
			}
			return null;
		}

		private void LoadFields()
		{
			if(this.fields == null)
			{
				this.module.Debugger.safeDispatcher.Invoke(delegate()
				{
					if(this.IsDisposed) return;
					IMetaDataImport2 mdImport = this.Module.mdImport;

					IntPtr mdEnum = IntPtr.Zero;
					try
					{
						mdImport.EnumFields(ref mdEnum, this.token, null, 0, out uint count);
						mdImport.CountEnum(mdEnum, out count);

						var fieldTokens = new mdToken[count];
						var fields = new DebugField[count];
						// The second call fills the buffer from the same enumerator and updates
						// count to the number actually returned.
						mdImport.EnumFields(ref mdEnum, this.token, fieldTokens, count, out count);
						for(int i = 0; i < count; i++)
							fields[i] = new DebugField(this, fieldTokens[i], (uint)i);
						this.fields = fields;
					}
					finally
					{
						if(mdEnum != IntPtr.Zero)
							mdImport.CloseEnum(mdEnum);
					}
				});
			}
		}
		private void LoadProperties()
		{
			if(this.props == null)
			{
				this.module.Debugger.safeDispatcher.Invoke(delegate()
				{
					if(this.IsDisposed) return;
					IMetaDataImport2 mdImport = this.Module.mdImport;

					IntPtr mdEnum = IntPtr.Zero;
					try
					{
						mdImport.EnumProperties(ref mdEnum, this.token, null, 0, out uint count);
						mdImport.CountEnum(mdEnum, out count);

						// These names come from fields, but the arrays hold property tokens and
						// property objects.
						var fieldTokens = new mdToken[count];
						var fields = new DebugProperty[count];
						mdImport.EnumProperties(ref mdEnum, this.token, fieldTokens, count, out count);
						for(int i = 0; i < count; i++)
							fields[i] = new DebugProperty(this, fieldTokens[i], (uint)i);
						this.props = fields;
					}
					finally
					{
						if(mdEnum != IntPtr.Zero)
							mdImport.CloseEnum(mdEnum);
					}
				});
			}
		}
		ICorDebugClass IComWrapper<ICorDebugClass>.ComObject { get { return this.icdClass; } }
	}	//class DebugClass

	/// <summary>Corresponds to a single local variable slot in a method.</summary>
	public sealed class DebugVariableLocal : DebugVariable
	{
		private readonly DebugMethodScope scope;
		private readonly uint index;
		private readonly uint startOfs;
		private readonly uint endOfs;
		internal DebugVariableLocal(DebugMethodScope scope, ISymUnmanagedVariable var)
			: base(Debugger.GetName(CheckForNull(var, "var")))
		{
			if(scope == null)
				throw new ArgumentNullException("scope");
			if(scope.IsDisposed)
				throw new ObjectDisposedException("scope");

			this.scope = scope;
			// A sentinel index, set before the symbol reader is asked; it is overwritten just
			// below.
			index = unchecked((uint)-1);
			this.startOfs = 0;
			this.endOfs = 0;
			// Called only so that a bad symbol variable throws here, before any state is used.
			var.GetAddressKind();   // it is often useful to check for exceptions
			// For IL locals, address field 1 is the local slot number passed to GetLocalVariable.
			this.index = var.GetAddressField1();
			try
			{
				this.startOfs = var.GetStartOffset();
			}
			catch(COMException)
			{ }
			catch(NotImplementedException)
			{
				// A reader without per-variable ranges falls back to the enclosing scope's range.
				this.startOfs = this.scope.StartOffset;
			}
			try
			{
				this.endOfs = var.GetEndOffset();
			}
			catch(COMException)
			{ }
			catch(NotImplementedException)
			{
				this.endOfs = this.scope.EndOffset;
			}
		}
		/// <summary>Gets the <see cref="DebugMethodScope">scope</see> the variable is declared in.</summary>
		public DebugMethodScope Scope
		{
			get
			{
				if(this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
				return this.scope;
			}
		}
		/// <summary>Gets the zero-based index of the variable in the local variable stack region of the stack frame.</summary>
		public uint Index
		{
			get
			{
				if(this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
				return this.index;
			}
		}
		/// <summary>Returns the availability of the value of this variable for the specified frame.</summary>
		/// <param name="frame">The <see cref="DebugFrame">DebugFrame</see> object defining the execution context for this operation.</param>
		/// <returns>A <see cref="DebugValueStatus">DebugValueStatus</see> value indicating the accessibility of <see cref="DebugVariable.GetValue(DebugFrame)">GetValue</see>.
		/// It's usually either <see cref="DebugValueStatus">DebugValueStatus</see>.<see cref="DebugValueStatus.OK">OK</see>,
		/// or <see cref="DebugValueStatus">DebugValueStatus</see>.<see cref="DebugValueStatus.NotApplicable">NotApplicable</see>, or
		/// some <see cref="DebugValueStatus">DebugValueStatus</see>.<see cref="DebugValueStatus.Error">Error</see> value.</returns>
		/// <exception cref="System.ArgumentNullException"><paramref name="frame"/> is <see langword="null"/>.</exception>
		/// <exception cref="System.ObjectDisposedException">The object or one of its components is disposed.</exception>
		/// <remarks>This method does not throw an exception in the event of an unusual value status occurs;
		/// rather, it's return value should be checked for possible exceptional values.</remarks>
		public override DebugValueStatus HasValue(DebugFrame frame)
		{
			if(this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
			if(frame == null) throw new ArgumentNullException("frame");
			if(frame.IsDisposed) throw new ObjectDisposedException("frame");
			var framepos = frame.IPPos;
			if(framepos.Method == this.scope.Method)
			{
				// Both ends are inclusive. For a range of 0x10 to 0x20, offsets 0x10 and 0x20 are
				// both in scope.
				if(framepos.Offset >= this.startOfs && framepos.Offset <= this.endOfs)
					return DebugValueStatus.OK;
				else
					return DebugValueStatus.OutOfScope;
			}
			else
				return DebugValueStatus.NotApplicable;
		}
		/// <summary>Returns the value for the specified frame.</summary>
		/// <param name="frame">The <see cref="DebugFrame">DebugFrame</see> object defining the execution context for this operation.</param>
		/// <returns>A <see cref="DebugVariableValue">DebugVariableValue</see> value,
		/// representing the value of this variable along with the execution context.</returns>
		/// <exception cref="System.ArgumentNullException"><paramref name="frame"/> is <see langword="null"/>.</exception>
		/// <exception cref="System.ObjectDisposedException">The object or one of its components is disposed.</exception>
		/// <remarks>This method does not throw an exception in case the value cannot be accessed. Instead,
		/// either returns a <see cref="DebugVariableValue">DebugVariableValue</see> instance in
		/// which the actual <see cref="DebugValue">DebugValue</see> property is unavailable, or a <see cref="DebugVariableValue">DebugVariableValue</see> instance
		/// in which the actual <see cref="DebugValue">DebugValue</see> property is an erroneous value.</remarks>
		public override DebugVariableValue GetValue(DebugFrame frame)
		{
			if(this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
			if(frame == null) throw new ArgumentNullException("frame");
			if(frame.IsDisposed) throw new ObjectDisposedException("frame");
			// Returns at once with a lazy value; the local is read only when the provider is
			// queried.
			return frame.debugger.safeDispatcher.Invoke(delegate()
			{
				return new DebugVariableValue(this, new DebugValueResult(new DebugValueDynamic(frame.debugger, new ValueObjectProvider(this, frame))));
			});
		}
		/// <summary>
		/// Reads the local again on each request, so each fetch uses the frame's current IP and
		/// scope.
		/// </summary>
		private class ValueObjectProvider : DebugDynamicObject<ICorDebugValue, DebugValueStatus>.IDynamicObjectProvider
		{
			private readonly DebugVariableLocal local;
			private readonly DebugFrame frame;
			public ValueObjectProvider(DebugVariableLocal local, DebugFrame frame)
			{
				this.local = local;
				this.frame = frame;
			}
			/// <summary>
			/// The owning thread's accuracy root decides when a value read earlier is stale.
			/// </summary>
			public AccuracyRoot AccuracyRoot { get { return frame.thread.accuracyRoot; } }
			public ICorDebugValue GetObject(out DebugValueStatus status)
			{
				status = this.local.HasValue(this.frame);
				if(status == DebugValueStatus.OK)
				{
					ICorDebugValue result;
					try
					{
						// A frame that is not an IL frame has no local slots, and this is reported
						// as a plain error.
						var ilframe = this.frame.ICDFrame;
						if(ilframe == null)
						{
							status = DebugValueStatus.Error;
							return null;
						}
						result = ilframe.GetLocalVariable(this.local.index);
					}
					catch(COMException e)
					{
						uint hr = unchecked((uint)e.ErrorCode);
						// This HRESULT is singled out as "IL variable not available", so callers
						// can tell it apart from other failures.
						if(hr == 0x80131304)
						{
							status = DebugValueStatus.ErrorILVarNotAvail;
							return null;
						}
						else
						{
							status = DebugValueStatus.Error;
							return null;
						}
					}
					return result;
				}
				else
					return null;
			}
		}
	}	//class DebugVariableLocal
}
