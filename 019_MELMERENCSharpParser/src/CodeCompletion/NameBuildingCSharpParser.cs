using System.Collections;
using MELMEREN.CodeCompletion;
using MELMEREN.Localization;
using MELMEREN.Parser;
using MELMEREN.SourceCode;

namespace MELMEREN.CSharpParser.CodeCompletion
{
	/// <summary>
	/// A version of CSharpParser that creates objects representing names,
	/// each one based a corresponding fragment of the source code that it
	/// was built from.
	/// </summary>
	/// <remarks>
	/// This is a base class for use both by code completion parser and the
	/// refactoring parser since both require they way of creating name objects
	/// for the same purpose.
	/// </remarks>
	public abstract class NameBuildingCSharpParser : CSharpParser
	{
		/// <summary>
		/// Generic parts keep their type arguments on the SimpleName; a null collection means a
		/// non-generic part.
		/// </summary>
		protected override object OnTypeNamePart(string identifier, ICollection typeArgs)
		{
			if (typeArgs == null)
			{
				return new SimpleName(identifier);
			}
			else
			{
				return new SimpleName(identifier, typeArgs);
			}
		}

		#region Name building

		/// <summary>
		/// Helper class for incrementally building type name including
		/// type arguments to be used in the generic type OnTypeNameXXX
		/// family of methods. 
		/// </summary>
		private class GeneralNameBuilder
		{
			#region Data

			public readonly GeneralName Name;
			public QualName Tail;

			#endregion
			
			#region Construction

			public GeneralNameBuilder(GeneralName name)
			{
				this.Name = name;
				this.Tail = name;
			}

			#endregion
		}

		protected override object OnTypeNameAppendInit(string alias, object part)
		{
			GeneralName name = (alias != null)
				? new GeneralName(alias, (SimpleName)part)
				: new GeneralName((SimpleName)part);
			return new GeneralNameBuilder(name);
		}

		/// <summary>
		/// Links the new part after the current tail, then advances the tail, keeping parts in
		/// source order; e.g. A, B, C gives A.B.C.
		/// </summary>
		protected override void OnTypeNameAppendPart(object initHandle, object part)
		{
			GeneralNameBuilder builder = (GeneralNameBuilder)initHandle;

			QualName newPart = new QualName((SimpleName)part);
			builder.Tail.Tail = newPart;
			builder.Tail = newPart;
		}

		protected override object OnTypeNameAppendResult(object initHandle)
		{
			return ((GeneralNameBuilder)initHandle).Name;
		}

		/// <summary>
		/// Builds names right to left: the newest part becomes LastName and the earlier one is
		/// pushed onto the front of Tail.
		/// </summary>
		private class MemberNameBuilder
		{
			#region Data

			public SimpleName LastName;
			public QualName Tail;

			#endregion

			#region Construction

			public MemberNameBuilder(SimpleName lastName)
			{
				this.LastName = lastName;
			}

			#endregion
		}

		protected override object OnTypeNameInsertInit(object part)
		{
			return new MemberNameBuilder((SimpleName)part);
		}

		protected override void OnTypeNameInsertPart(object initHandle, object part)
		{
			MemberNameBuilder builder = (MemberNameBuilder)initHandle;

			// The previous LastName is prepended before being replaced; on the first call Tail is
			// null, so the chain starts with one link.
			builder.Tail = new QualName(builder.LastName, builder.Tail);
			builder.LastName = (SimpleName)part;
		}

		protected override object OnTypeNameInsertResult(string alias, object initHandle)
		{
			MemberNameBuilder builder = (MemberNameBuilder)initHandle;
			return (alias != null)
				? new GeneralName(alias, builder.LastName, builder.Tail)
				: new GeneralName(builder.LastName, builder.Tail);
		}
		#endregion
	}
}
