/*
 * Models a user-defined operator written with a symbol, such as + or ==, as an Operator subclass
 * with an operator symbol, a binary flag, and left and right parameters. Both parameters always
 * exist, but the right one counts only while IsBinary is true: ListVariables, Count and the
 * parameter indexer all skip it for unary operators. CreateOperator yields a binary int addition,
 * and CreateDeepClone fills a placeholder through the OnCreateDeepClone chain. Together, the
 * symbol and the binary flag pick the CLR special method name that code completion shows.
 */
using System;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.Languages;

namespace MELMEREN.SourceCode.UserData
{
	/// <summary>
	/// Represents the data of an symbol operator.
	/// </summary>
	[Serializable]
	[XMLElement(11, "xmlDocumentation", "XmlDocumentation", Optional = true)]
	[XMLElement(300, "leftParameter", "LeftParameter")]
	[XMLElement(400, "rightParameter", "RightParameter")]
	[XMLAttribute("oper", "Name")]
	[XMLAttribute("isBinary", "IsBinary", Default = true)]
	public class SymbolOperator : Operator, ISymbolOperator, MELMEREN.CodeCompletion.ICodeCompletionObject, MELMEREN.CodeCompletion.IHasCodeCompletionClassification, MELMEREN.CodeCompletion.ICodeCompletionContainer, MELMEREN.CodeCompletion.ICodeCompletionParameters
	{
		/// <summary>
		/// Whether the member has documentation.
		/// </summary>
		public override bool HasXmlDocumentation
		{
			get
			{
				// True only once XmlDocumentation has been read, since that getter creates the
				// object on first access.
				return (this.xmlDocumentation) != null;
			}
		}
		/// <summary>
		/// The documentation of the type.
		/// </summary>
		public override XmlDocumentation XmlDocumentation
		{
			get
			{
				if (xmlDocumentation == null)
				{
					// Double-checked locking on this instance keeps concurrent first reads from
					// creating two documentation objects.
					lock (this)
					{
						if (xmlDocumentation == null)
						{
							xmlDocumentation = new XmlDocumentation(this);
						}
					}
				}
				return xmlDocumentation;
			}
		}
		/// <summary>
		/// The documentation of the type. Can be null, if the type has no documentation.
		/// </summary>
		protected XmlDocumentation xmlDocumentation = null;
		/// <summary>
		/// Creates a new symbol operator with the programming language of the current current.
		/// </summary>
		/// <param name="parent">The owner of the new operator.</param>
		/// <returns>The symbol operator.</returns>
		public static SymbolOperator CreateOperator(LanguageEntity parent)
		{
			// The default is a binary Plus with an int result and two int parameters named "par1"
			// and "par2"; code starts null and is replaced below by a TextCode given this
			// operator's SyncLock.
			SymbolOperator retVal = new SymbolOperator(
				parent,
				LanguageManager.CurrentLanguage.BuiltinTypes.intT,
				null,
				OperatorSymbol.Plus,
				true,
				"par1", LanguageManager.CurrentLanguage.BuiltinTypes.intT,
				"par2", LanguageManager.CurrentLanguage.BuiltinTypes.intT);
			retVal.Code.Value = new TextCode(null, retVal.SyncLock);
			return retVal;
		}
		/// <summary>
		/// Initializes a new instance of SymbolOperator.
		/// </summary>
		/// <param name="info">An object that contains the data for the new operator.</param>
		protected SymbolOperator(XmlLoaderInfo info)
			: base(info)
		{
		}
		/// <summary>
		/// Creates a deep clone of a symbol operator.
		/// </summary>
		/// <param name="symbolOperator">The symbol operator that should be cloned.</param>
		/// <returns>The symbol operator with the deep cloned data.</returns>
		public static SymbolOperator CreateDeepClone(ISymbolOperator symbolOperator)
		{
			if (symbolOperator == null) throw new ArgumentNullException("symbolOperator");
			// Placeholder arguments only; OnCreateDeepClone overwrites the symbol, the binary
			// flag, both parameters and the return type.
			SymbolOperator retVal = new SymbolOperator(null, null, null, OperatorSymbol.Plus, false, null, null, null, null);
			retVal.OnCreateDeepClone(symbolOperator);
			return retVal;
		}
		/// <summary>
		/// The method cascades a OnCreateDeepClone in a correct way.
		/// </summary>
		/// <param name="codeObject">The object who copies the data into the current code object.</param>
		protected override void OnCreateDeepClone(ICodeObject codeObject)
		{
			// The base runs first and clones the type; a codeObject that is not an ISymbolOperator
			// throws ArgumentNullException even when it is non-null.
			base.OnCreateDeepClone(codeObject);
			ISymbolOperator oper = codeObject as ISymbolOperator;
			if (oper == null) throw new ArgumentNullException("codeObject");
			// The symbol and the binary flag are copied into the existing value objects, whereas
			// both parameters are replaced by fresh clones and linked as children, including the
			// right one of a unary source.
			this.oper.Value = oper.Operator.Value;
			this.isBinary.Value = oper.IsBinary.Value;
			LinkChildObject(this.leftParameter = SimpleFormalParameter.CreateDeepClone(oper.LeftParameter));
			LinkChildObject(this.rightParameter = SimpleFormalParameter.CreateDeepClone(oper.RightParameter));
		}
		/// <summary>
		/// Creates a new instance of the SymbolOperator class.
		/// </summary>
		public SymbolOperator(
			LanguageEntity owner,
			ITypeReference type,
			Code code,
			OperatorSymbol oper,
			bool isBinary,
			string lParName,
			ITypeReference lParType,
			string rParName,
			ITypeReference rParType)
			: base(owner, type, code)
		{
			// The right parameter is created even for a unary operator, so rightParameter is never
			// null after this constructor; isBinary decides whether it is exposed.
			this.oper = new OperatorSymbolValue(this, oper);
			this.isBinary = new BooleanValue(this, isBinary);
			this.leftParameter = new SimpleFormalParameter(this, lParName, lParType);
			this.rightParameter = new SimpleFormalParameter(this, rParName, rParType);
		}

		IOperatorSymbolValue ISymbolOperator.Operator
		{
			get
			{
				return this.oper;
			}
		}

		IBooleanValue ISymbolOperator.IsBinary
		{
			get
			{
				return this.isBinary;
			}
		}

		ISimpleFormalParameter ISymbolOperator.LeftParameter
		{
			get
			{
				return this.LeftParameter;
			}
		}

		ISimpleFormalParameter ISymbolOperator.RightParameter
		{
			get
			{
				return this.RightParameter;
			}
		}

		internal OperatorSymbolValue oper;
		public OperatorSymbolValue Operator
		{
			get
			{
				return this.oper;
			}
		}

		internal BooleanValue isBinary;
		public BooleanValue IsBinary
		{
			get
			{
				return this.isBinary;
			}
		}

		internal SimpleFormalParameter leftParameter;
		public SimpleFormalParameter LeftParameter
		{
			get
			{
				return this.leftParameter;
			}
		}

		internal SimpleFormalParameter rightParameter;
		public SimpleFormalParameter RightParameter
		{
			get
			{
				return this.rightParameter;
			}
		}

		#region ICodeCompletionObject Members

		MELMEREN.CodeCompletion.CodeCompletionClassification MELMEREN.CodeCompletion.IHasCodeCompletionClassification.Classification
		{
			get
			{
				return MELMEREN.CodeCompletion.CodeCompletionClassification.SymbolOperator;
			}
		}

		string MELMEREN.CodeCompletion.ICodeCompletionObject.Name
		{
			get
			{
				// Maps the symbol to the CLR special operator name. Only Plus and Minus depend on
				// isBinary: binary Plus gives op_Addition and unary Plus op_UnaryPlus, and Minus
				// likewise gives op_Subtraction or op_UnaryNegation; every other symbol has one
				// name regardless of the flag.
				switch (this.oper.Value)
				{
					case OperatorSymbol.Plus:
						return this.isBinary.Value ? "op_Addition" : "op_UnaryPlus";
					case OperatorSymbol.And:
						return "op_BitwiseAnd";
					case OperatorSymbol.Or:
						return "op_BitwiseOr";
					case OperatorSymbol.Decrement:
						return "op_Decrement";
					case OperatorSymbol.Divide:
						return "op_Division";
					case OperatorSymbol.Equal:
						return "op_Equality";
					case OperatorSymbol.Xor:
						return "op_ExclusiveOr";
					case OperatorSymbol.Falsecheck:
						return "op_False";
					case OperatorSymbol.GreaterThan:
						return "op_GreaterThan";
					case OperatorSymbol.GreaterEqualThan:
						return "op_GreaterThanOrEqual";
					case OperatorSymbol.Increment:
						return "op_Increment";
					case OperatorSymbol.NotEqual:
						return "op_Inequality";
					case OperatorSymbol.ShiftLeft:
						return "op_LeftShift";
					case OperatorSymbol.LessThan:
						return "op_LessThan";
					case OperatorSymbol.LessEqualThan:
						return "op_LessThanOrEqual";
					case OperatorSymbol.Not:
						return "op_LogicalNot";
					case OperatorSymbol.Modulo:
						return "op_Modulus";
					case OperatorSymbol.Product:
						return "op_Multiply";
					case OperatorSymbol.BitNot:
						return "op_OnesComplement";
					case OperatorSymbol.ShiftRight:
						return "op_RightShift";
					case OperatorSymbol.Minus:
						return this.isBinary.Value ? "op_Subtraction" : "op_UnaryNegation";
					case OperatorSymbol.Truecheck:
						return "op_True";
					// Any OperatorSymbol value not listed above throws InvalidOperationException,
					// so a symbol needs a case here before completion can name it.
					default:
						throw new InvalidOperationException();
				}
			}
		}

		MELMEREN.CodeCompletion.ICodeCompletionContainer MELMEREN.CodeCompletion.ICodeCompletionObject.Container
		{
			get
			{
				return this;
			}
		}

		MELMEREN.CodeCompletion.ITypeLiteral MELMEREN.CodeCompletion.ICodeCompletionObject.Type
		{
			get
			{
				return this.type.Value;
			}
		}

		MELMEREN.CodeCompletion.ICodeCompletionParameters MELMEREN.CodeCompletion.ICodeCompletionObject.FormalParameters
		{
			get
			{
				// The operator serves as its own parameter list through Count and the indexer
				// below.
				return this;
			}
		}

		protected override MELMEREN.CodeCompletion.CodeCompletionAdditionals CodeCompletionAdditionals
		{
			get
			{
				MELMEREN.CodeCompletion.CodeCompletionAdditionals retVal = base.CodeCompletionAdditionals;
				// Generic and Sealed are always cleared and Static is always set, whatever the
				// base reports, in line with the class scope from Operator.
				retVal &= ~(MELMEREN.CodeCompletion.CodeCompletionAdditionals.Generic | MELMEREN.CodeCompletion.CodeCompletionAdditionals.Sealed);
				retVal |= MELMEREN.CodeCompletion.CodeCompletionAdditionals.Static;
				return retVal;
			}
		}

		#region ICodeCompletionContainer Members

		/// <summary>
		/// These container lists are empty, so ListVariables is the only source of entries this
		/// operator adds.
		/// </summary>
		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListUsingNamespaces(MELMEREN.CodeCompletion.ICodeCompletionResult result)
		{
		}

		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListAliases(string nameFilter, MELMEREN.CodeCompletion.ICodeCompletionResult result)
		{
		}

		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListTypeParameters(string nameFilter, MELMEREN.CodeCompletion.ICodeCompletionResult result)
		{
		}

		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListNamespaces(string nameFilter, MELMEREN.CodeCompletion.ICodeCompletionResult result)
		{
		}

		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListTypes(string nameFilter, MELMEREN.CodeCompletion.ICodeCompletionResult result)
		{
		}

		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListNontypeMembers(string nameFilter, MELMEREN.CodeCompletion.ICodeCompletionResult result)
		{
		}

		#endregion

		#region ICodeCompletionContainer Members

		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListVariables(string nameFilter, MELMEREN.CodeCompletion.ICodeCompletionResult result)
		{
			// The left parameter is checked for every operator: a null filter adds it, otherwise
			// the filter must equal its name exactly and case-sensitively, e.g. "par1" matches the
			// CreateOperator default.
			if ((nameFilter == null) || nameFilter == this.leftParameter.Name.Value)
			{
				result.Add(this.leftParameter);
			}
			// The right parameter is offered only for binary operators, so a unary operator never
			// lists it, even when the filter matches its name.
			if (this.isBinary.Value)
			{
				if ((nameFilter == null) || nameFilter == this.rightParameter.Name.Value)
				{
					result.Add(this.rightParameter);
				}
			}
		}

		#endregion

		#region ICodeCompletionParameters Members

		int MELMEREN.CodeCompletion.ICodeCompletionParameters.Count
		{
			get
			{
				// Two parameters for a binary operator and one for a unary operator; this must
				// agree with the indexer below.
				return this.isBinary.Value ? 2 : 1;
			}
		}

		MELMEREN.CodeCompletion.ICodeCompletionObject MELMEREN.CodeCompletion.ICodeCompletionParameters.this[int index]
		{
			get
			{
				switch (index)
				{
					case 0:
						return this.LeftParameter;
					// Index 1 is valid only when the operator is binary; for a unary operator the
					// break falls through to the throw, as does any index other than 0 or 1.
					case 1:
						if (this.isBinary.Value)
						{
							return this.RightParameter;
						}
						break;
				}
				throw new ArgumentOutOfRangeException("index");
			}
		}

		#endregion
		#endregion
	}
}
