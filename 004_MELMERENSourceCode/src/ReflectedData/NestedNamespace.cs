namespace MELMEREN.SourceCode.ReflectedData
{
	using MELMEREN.CodeCompletion;


	/// <summary>
	/// A class representing a single namespace level within a nested namespace.
	/// </summary>
	public class NestedNamespace : Namespace, INestedNamespace, IStringValue, ICodeCompletionObject, Namespace.IMember
	{
		/// <summary>
		/// Set once by the constructor; no member of this class reassigns it.
		/// </summary>
		private string name;

		/// <summary>
		/// Initializes a new instance of the <see cref="NestedNamespace"/> class.
		/// </summary>
		/// <param name="creator">The <see cref="LanguageEntity"/> that creates this instance.</param>
		/// <param name="obfuscated"><see langword="true"/> if the data is from an obfuscated file; otherwise, <see langword="false"/>.</param>
		/// <param name="name">The name.</param>
		public NestedNamespace(LanguageEntity creator, bool obfuscated, string name) : base(creator, obfuscated)
		{
			this.name = name;
		}


		// METHODS
		#region Memorization Methods

		protected override void DemandAttributes(object attributes)
		{
			// no attributes to demand
		}

		#endregion Memorization Methods


		#region MEMBERS

		#region ICodeCompletionObjectMethods

		string ICodeCompletionObject.Name { get { return name; } }

		#endregion ICodeCompletionObjectMethods


		#region NamespaceMemberMethods

		ICodeCompletionObject Namespace.IMember.CodeCompletionObject { get { return this; } }

		/// <summary>
		/// Explicit implementation forwarding to the inherited public method, so namespace members
		/// share the base location logic.
		/// </summary>
		void Namespace.IMember.UpdateCodeCompletionLocations(ICompilationUnitSegment segment, ref TextCoordinates locationCoords)
		{
			this.UpdateCodeCompletionLocations(segment, ref locationCoords);
		}

		#endregion NamespaceMemberMethods


		#region INestedNamespaceMethods

		/// <summary>
		/// The instance serves as its own string value, so Name reflects the stored name without a
		/// separate wrapper.
		/// </summary>
		public IStringValue Name { get { return this; } }

		string IStringValue.Value 
		{ 
			get
			{ 
				return this.name; 
			} 
			set 
			{ 
				this.BuildReadOnlyException(); 
			} 
		}

		#region IGeneralValueMethods

		/// <summary>
		/// Handlers are discarded and this class never raises the event.
		/// </summary>
		event ChangeEventHandler IGeneralValue.ValueChanged
		{
			add { }
			remove { }
		}

		/// <summary>
		/// Untyped access returns the same stored name as the typed Value.
		/// </summary>
		object IGeneralValue.UntypedValue
		{
			get { return this.name; }
			set { this.BuildReadOnlyException(); }
		}

		#endregion IGeneralValueMethods

		#endregion INestedNamespaceMethods

		#endregion MEMBERS
	}
}
