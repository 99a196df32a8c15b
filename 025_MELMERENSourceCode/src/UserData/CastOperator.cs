/*
 * Models a user-defined conversion operator as an Operator subclass that adds one source parameter
 * and an implicit/explicit flag, and exposes itself to code completion. New instances come from
 * CreateOperator, which fills in int defaults, or from CreateDeepClone, which builds a placeholder
 * and lets the OnCreateDeepClone chain overwrite it. For completion, the operator serves as its
 * own container and parameter list, and the source parameter is the only variable and parameter it
 * reports.
 */
using System;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.Languages;

namespace MELMEREN.SourceCode.UserData
{
	/// <summary>
	/// Represents the data of an cast operator.
	/// </summary>
	[Serializable]
	[XMLElement(11, "xmlDocumentation", "XmlDocumentation", Optional = true)]
	[XMLElement(300, "sourceParameter", "Parameter")]
	[XMLAttribute("imp", "Implicit")]
	public class CastOperator : Operator, ICastOperator, MELMEREN.CodeCompletion.ICodeCompletionObject, MELMEREN.CodeCompletion.IHasCodeCompletionClassification, MELMEREN.CodeCompletion.ICodeCompletionContainer, MELMEREN.CodeCompletion.ICodeCompletionParameters
	{
		/// <summary>
		/// Whether the member has documentation.
		/// </summary>
		public override bool HasXmlDocumentation
		{
			// Reports only whether the documentation object has been created; reading
			// XmlDocumentation creates it, so after that first read this returns true.
			get
			{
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
				// Double-checked lock on this instance: the outer test skips locking once the
				// object exists, and the inner test stops two threads that both saw null from each
				// creating an XmlDocumentation.
				if (xmlDocumentation == null)
				{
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
                /// Creates a new cast operator with the programming language of the current current.
                /// </summary>
                /// <param name="parent">The owner of the new operator.</param>
                /// <returns>The cast operator.</returns>
                public static CastOperator CreateOperator(LanguageEntity parent)
                {
                // Defaults: the return type and source parameter type are both the current
                // language's int, code starts null, the operator is explicit (imp false), and the
                // parameter is named "source".
                CastOperator retVal = new CastOperator(
                        parent,
                        LanguageManager.CurrentLanguage.BuiltinTypes.intT,
                        null,
                        false,
                        "source", LanguageManager.CurrentLanguage.BuiltinTypes.intT);
                    // The code value is set only after construction because the TextCode is given
                    // the new operator's SyncLock.
                    retVal.Code.Value = new TextCode(null, retVal.SyncLock);
                    return retVal;
                }

		/// <summary>
		/// Creates a deep clone of a cast operator.
		/// </summary>
		/// <param name="castOperator">The cast operator that should be cloned.</param>
		/// <returns>The cast with the deep cloned data of the cast operator.</returns>
		public static CastOperator CreateDeepClone(ICastOperator castOperator)
		{
			if (castOperator == null) throw new ArgumentNullException("castOperator");
			// All arguments are placeholders; OnCreateDeepClone then replaces the type and source
			// parameter with clones and copies the implicit flag.
			CastOperator retVal = new CastOperator(null, null, null, false, null, null );
			retVal.OnCreateDeepClone(castOperator);
			return retVal;
		}
		/// <summary>
		/// The method cascades a OnCreateDeepClone in a correct way.
		/// </summary>
		/// <param name="codeObject">The object who copies the data into the current code object.</param>
		protected override void OnCreateDeepClone(ICodeObject codeObject)
		{
			// The base runs first, so the type is cloned before the cast-specific data; any
			// codeObject that is not an ICastOperator, not only null, throws
			// ArgumentNullException.
			base.OnCreateDeepClone(codeObject);
			ICastOperator castOperator = codeObject as ICastOperator;
			if (castOperator == null) throw new ArgumentNullException("codeObject");
			// A fresh clone replaces the placeholder parameter and is linked as a child, while the
			// flag below is written into the existing BooleanValue that was created with this
			// operator.
			LinkChildObject(this.sourceParameter = SimpleFormalParameter.CreateDeepClone(castOperator.SourceParameter));
			this.imp.Value = castOperator.Implicit.Value;
		}
		/// <summary>
		/// Loader constructor: it sets neither imp nor sourceParameter, which are the fields named
		/// in the class's XMLAttribute and XMLElement entries.
		/// </summary>
		protected CastOperator(XmlLoaderInfo info)
			: base(info)
		{
		}

                /// <summary>
                /// Creates a new instance of the CastOperator class.
                /// </summary>
                public CastOperator(
                        LanguageEntity owner,
                        ITypeReference type,
                        Code code,
                        bool imp,
                        string srcParName,
			ITypeReference srcParType)
			: base(owner, type, code)
		{
			this.imp = new BooleanValue(this, imp);
			this.sourceParameter = new SimpleFormalParameter(this,
                                srcParName, srcParType);
		}

		IBooleanValue ICastOperator.Implicit
		{
			get
			{
				return this.imp;
			}
		}

		ISimpleFormalParameter ICastOperator.SourceParameter
		{
			get
			{
				return this.SourceParameter;
			}
		}

		internal BooleanValue imp;
		public BooleanValue Implicit
		{
			get
			{
				return this.imp;
			}
		}

		internal SimpleFormalParameter sourceParameter;
		public SimpleFormalParameter SourceParameter
		{
			get
			{
				return this.sourceParameter;
			}
		}


		#region ICodeCompletionObject Members

		MELMEREN.CodeCompletion.CodeCompletionClassification MELMEREN.CodeCompletion.IHasCodeCompletionClassification.Classification
		{
			get
			{
				return MELMEREN.CodeCompletion.CodeCompletionClassification.ExplicitOperator;
			}
		}

		string MELMEREN.CodeCompletion.ICodeCompletionObject.Name
		{
			get
			{
				// Uses the CLR special names for conversion operators: op_Implicit when imp is
				// true, op_Explicit otherwise; the classification above is ExplicitOperator in
				// both cases.
				return this.imp.Value ? "op_Implicit" : "op_Explicit";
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
				return this;
			}
		}

		protected override MELMEREN.CodeCompletion.CodeCompletionAdditionals CodeCompletionAdditionals
		{
			get
			{
				MELMEREN.CodeCompletion.CodeCompletionAdditionals retVal = base.CodeCompletionAdditionals;
				// Whatever the base reports, Generic and Sealed are cleared and Static is set,
				// matching the class scope that Operator.Scope returns.
				retVal &= ~(MELMEREN.CodeCompletion.CodeCompletionAdditionals.Generic | MELMEREN.CodeCompletion.CodeCompletionAdditionals.Sealed);
				retVal |= MELMEREN.CodeCompletion.CodeCompletionAdditionals.Static;
				return retVal;
			}
		}

		#region ICodeCompletionContainer Members

		/// <summary>
		/// These List methods add nothing, so ListVariables is the only one that contributes
		/// completion entries from this operator.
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
			// A null filter adds the parameter unconditionally; otherwise the match is exact and
			// case-sensitive, e.g. "source" matches the CreateOperator default but "Source" does
			// not.
			if ((nameFilter == null) || nameFilter == this.sourceParameter.Name.Value)
			{
				result.Add(this.sourceParameter);
			}	
		}

		#endregion

		#region ICodeCompletionParameters Members

		int MELMEREN.CodeCompletion.ICodeCompletionParameters.Count
		{
			get
			{
				return 1;
			}
		}

		MELMEREN.CodeCompletion.ICodeCompletionObject MELMEREN.CodeCompletion.ICodeCompletionParameters.this[int index]
		{
			get
			{
				// Index 0 is the only valid index; any other value, including negatives, throws
				// ArgumentOutOfRangeException.
				switch (index)
				{
					case 0:
						return this.SourceParameter;

					default:
						throw new ArgumentOutOfRangeException("index");
				}
			}
		}

		#endregion
		#endregion
	}
}
