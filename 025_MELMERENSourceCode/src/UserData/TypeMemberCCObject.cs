/*
 * Adapts a type member to the code-completion interface. Location comes from LocationManager,
 * Parent is the member's parent cast to ICodeCompletionObject, and Additionals comes from the
 * virtual CodeCompletionAdditionals, which derived members extend. Name is empty and
 * TypeParameters is the shared empty set. Most other members throw InvalidOperationException
 * naming the object, so callers must ask only for the members valid for a plain type member.
 */
using System;
using System.Xml;

using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.Localization;

namespace MELMEREN.SourceCode.UserData
{
	[Serializable]
	public abstract class TypeMemberCCObject : TypeMember, ICodeCompletionObject, IHasCodeCompletionLocationManager
	{
		protected TypeMemberCCObject(XmlLoaderInfo info) : base(info)
		{
		}

		public TypeMemberCCObject(LanguageEntity owner) : base(owner)
		{
		}

		#region ICodeCompletionObject Members

		ICompilationUnitSegmentRegion ICodeCompletionObject.Location
		{
			get
			{
				return LocationManager;
			}
		}

		ICodeCompletionObject ICodeCompletionObject.Parent
		{
			get
			{
				ICodeObject parent = Parent;

				// This is a hard cast: a parent that lacks the interface throws
				// InvalidCastException, and a null parent returns null.
				return (ICodeCompletionObject)parent;
			}
		}

		CodeCompletionClassification IHasCodeCompletionClassification.Classification
		{
			get
			{
				throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
			}
		}

		string ICodeCompletionObject.Name
		{
			get
			{
				// ProperTypeMember reads its cref local name through this member, so it gets this
				// empty string unless a derived type re-implements Name.
				return string.Empty;
			}
		}

		ICodeCompletionParameters ICodeCompletionObject.TypeParameters
		{
			get
			{
				return AbstractCodeCompletionParameters.EmptyParameters;
			}
		}

		GeneralName ICodeCompletionObject.ExplicitlyImplementedInterface
		{
			get
			{
				throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
			}
		}

		ICodeCompletionBaseTypes ICodeCompletionObject.BaseTypes
		{
			get
			{
				throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
			}
		}

		ICodeCompletionContainer ICodeCompletionObject.Container
		{
			get
			{
				throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
			}
		}

		GeneralName ICodeCompletionObject.NamespaceOrTypeName
		{
			get
			{
				throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
			}
		}

		ITypeLiteral ICodeCompletionObject.Type
		{
			get
			{
				throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
			}
		}

		ICodeCompletionParameters ICodeCompletionObject.FormalParameters
		{
			get
			{
				throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
			}
		}

		ICodeCompletionConstraints ICodeCompletionObject.Constraints
		{
			get
			{
				throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
			}
		}

		CodeCompletionAdditionals ICodeCompletionObject.Additionals
		{
			get
			{
				return this.CodeCompletionAdditionals;
			}
		}

		ICodeCompletionBoundary ICodeCompletionObject.VisibleTo
		{
			get
			{
				throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
			}
		}

		ICodeCompletionAttributeSet ICodeCompletionObject.Attributes
		{
			get
			{
				return this.Attributes;
			}
		}

		ICountedEnumerable<ICodeCompletionReference> ICodeCompletionObject.References
		{
			get
			{
				throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
			}
		}

		protected virtual CodeCompletionAdditionals CodeCompletionAdditionals
		{
			get
			{
				// Root of the flag chain: ProperTypeMember adds InstanceMember, and
				// AccessTypeMember adds access flags on top of this None.
				return CodeCompletionAdditionals.None;
			}
		}

		XmlReader ICodeCompletionObject.XmlDocumentation
		{
			get
			{
				// ProperTypeMember's re-implementation replaces this for its descendants and tries
				// the member's own documentation first.
				return CodeCompletionUtilities.GetXmlDocumentation(this);
			}
		}

		object ICodeCompletionObject.UnderlyingObject
		{
			get
			{
				return this;
			}
		}

		#endregion

		/// <summary>
		/// Code.ParentTextLocation finds members through this interface and reads the start of the
		/// manager's region.
		/// </summary>
		CodeCompletionLocationManager IHasCodeCompletionLocationManager.LocationManager
		{
			get
			{
				return LocationManager;
			}
		}
	}
}
