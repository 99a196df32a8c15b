/*
 * Extends type members with an unsafe modifier and a member scope. It exposes their XML
 * documentation through the IXmlDocInfo and IXmlDocFullInfo views, which return null when
 * HasXmlDocumentation is false. It also composes cref strings with XmlCrefComposer and feeds the
 * code-completion layer. Derived types supply the scope value, the documentation object and
 * whether one exists.
 */
using System;
using System.Xml;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.Localization;
using MELMEREN.SourceCode.XmlDoc;

namespace MELMEREN.SourceCode.UserData
{
	[Serializable]
	[XMLAttribute("unsafeModifier", "UnsafeModifier", Default=false)]
	public abstract class ProperTypeMember : TypeMemberCCObject, IProperTypeMember, ICodeCompletionObject, IXmlDocFullInfo, IXmlCref
	{
		/// <summary>
		/// The public constructor creates this with false, and a deep-clone copy overwrites it from
		/// the source.
		/// </summary>
		internal BooleanValue unsafeModifier;

		protected override void OnCreateDeepClone(ICodeObject codeObject)
		{
			base.OnCreateDeepClone(codeObject);

			// The source must implement IProperTypeMember, or ArgumentNullException is thrown.
			// Each value is copied only when the source holds it.
			IProperTypeMember typeMember = codeObject as IProperTypeMember;
			if(typeMember == null)
			{
				throw new ArgumentNullException("codeObject");
			}

			if(typeMember.IsUnsafeMember != null)
			{
				this.unsafeModifier.Value = typeMember.IsUnsafeMember.Value;
			}

			if(typeMember.Scope != null)
			{
				// Scope is written through the abstract property, so the derived type's own value
				// object receives the copy.
				this.Scope.Value = typeMember.Scope.Value;
			}
		}

		IBooleanValue IHasUnsafeMember.IsUnsafeMember
		{
			get
			{
				return this.unsafeModifier;
			}
		}

		public BooleanValue IsUnsafeMember
		{
			get
			{
				return this.unsafeModifier;
			}
		}

		protected ProperTypeMember(XmlLoaderInfo info) : base(info)
		{
		}

		public ProperTypeMember(LanguageEntity owner) : base(owner)
		{
			this.unsafeModifier = new BooleanValue(this, false);
		}

		#region IHasMemberScope Members

		IMemberScopeValue IHasMemberScope.Scope
		{
			get
			{
				return this.Scope;
			}
		}

		public abstract MemberScopeValue Scope
		{
			get;
		}

		#endregion

		#region IXmlDocFullInfo Members

		IXmlValue IXmlDocFullInfo.Example
		{
			get
			{
				if(!this.HasXmlDocumentation)
				{
					return null;
				}

				return ((IXmlDocFullInfo)this.XmlDocumentation).Example;
			}
		}

		IXmlValue IXmlDocFullInfo.Remarks
		{
			get
			{
				if(!this.HasXmlDocumentation)
				{
					return null;
				}

				return ((IXmlDocFullInfo)this.XmlDocumentation).Remarks;
			}
		}

		/// <summary>
		/// Exceptions, permissions and see-also lists are not exposed here; they return null
		/// whether or not documentation exists.
		/// </summary>
		System.Collections.IEnumerable IXmlDocFullInfo.Exceptions
		{
			get
			{
				return null;
			}
		}

		System.Collections.IEnumerable IXmlDocFullInfo.Permissions
		{
			get
			{
				return null;
			}
		}

		System.Collections.IEnumerable IXmlDocFullInfo.SeeAlsoes
		{
			get
			{
				return null;
			}
		}

		#endregion

		#region IXmlDocInfo Members

		IXmlValue IXmlDocInfo.Returns
		{
			get
			{
				if(!this.HasXmlDocumentation)
				{
					return null;
				}

				return ((IXmlDocInfo)this.XmlDocumentation).Returns;
			}
		}

		IXmlValue IXmlDocInfo.Summary
		{
			get
			{
				if(!this.HasXmlDocumentation)
				{
					return null;
				}

				return ((IXmlDocInfo)this.XmlDocumentation).Summary;
			}
		}

		IXmlValue IXmlDocInfo.Value
		{
			get
			{
				if(!this.HasXmlDocumentation)
				{
					return null;
				}

				return ((IXmlDocInfo)this.XmlDocumentation).Value;
			}
		}
		
		System.Collections.IEnumerable IXmlDocInfo.Parameters
		{
			get
			{
				if(!this.HasXmlDocumentation)
				{
					return null;
				}

				return ((IXmlDocInfo)this.XmlDocumentation).Parameters;
			}
		}

		#endregion

		#region IXmlReferable Members

		/// <summary>
		/// The member acts as its own cref object, so the IXmlCref members below answer for it.
		/// </summary>
		IXmlCref IXmlReferable.CrefID
		{
			get
			{
				return this;
			}
		}

		#endregion

		#region IXmlCref Members

		string IXmlCref.LocalName
		{
			get
			{
				ICodeCompletionObject cco = this;
				// Reads the name through the ICodeCompletionObject view, so whichever
				// implementation of that interface applies decides it.
				return cco.Name;
			}
		}

		string IXmlCref.Value
		{
			get
			{
				throw new NotImplementedException("What is this ???");
			}
		}

		string IXmlCref.FullName
		{
			get
			{
				return XmlCrefComposer.ComposeCref(this);
			}
		}

		public string XmlCrefValue
		{
			get
			{
				return XmlCrefComposer.ComposeCref(this);
			}
		}

		#endregion

		#region IHasXmlDocumentation Members

		public string GetXmlDocumentationInner()
		{
			// Both string forms return an empty string, not null, when there is no documentation.
			if(!this.HasXmlDocumentation)
			{
				return String.Empty;
			}

			return this.XmlDocumentation.GetXmlDocumentationInner();
		}

		public string GetXmlDocumentationOuter()
		{
			if(!this.HasXmlDocumentation)
			{
				return String.Empty;
			}

			return this.XmlDocumentation.GetXmlDocumentationOuter();
		}

		#endregion

		#region ICodeCompletionObject Members

		/// <summary>
		/// ProperTypeMember lists ICodeCompletionObject again, so interface calls reach this member
		/// instead of the one inherited from the base class. It prefers a reader from the member's
		/// own documentation and falls back to CodeCompletionUtilities when there is no
		/// documentation or no reader.
		/// </summary>
		XmlReader ICodeCompletionObject.XmlDocumentation
		{
			get
			{
				XmlDocumentation xml = this.XmlDocumentation;

				if(xml != null)
				{
					XmlReader reader = xml.GetReader();

					if(reader != null)
					{
						return reader;
					}
				}

				return CodeCompletionUtilities.GetXmlDocumentation(this);
			}
		}

		#endregion

		public abstract bool HasXmlDocumentation
		{
			get;
		}

		public abstract XmlDocumentation XmlDocumentation
		{
			get;
		}

		/// <summary>
		/// Instance members get the InstanceMember flag, which member access through a value
		/// looks for; a member without it is static.
		/// </summary>
		protected override CodeCompletionAdditionals CodeCompletionAdditionals
		{
			get
			{
				// Starts from TypeMemberCCObject's value, which is None; AccessTypeMember's
				// override builds on this result.
				CodeCompletionAdditionals result = base.CodeCompletionAdditionals;

				if(this.Scope.Value == MemberScope.Instance)
				{
					result |= CodeCompletionAdditionals.InstanceMember;
				}

				return result;
			}
		}
	}
}
