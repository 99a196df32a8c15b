using System;
using System.Drawing;
using System.Windows.Forms;

using MELMEREN.XUtility;
using MELMEREN.Windows.Forms;
using MELMEREN.CodeCompletion;

namespace MELMEREN.IDE.Services
{
	/// <summary>
	/// This interface describes the service that returns the image index
	/// for each icon that is used by the class browser.
	/// This is used for the flexibility and the customizability of the browser.
	/// </summary>
	public interface IClassBrowserIconService : IXService
	{
		#region Impact map
		/// <summary>
		/// A ImageMap that renders an icon from a IHasCodeCompletionClassification object.
		/// </summary>
		INameToIndexTranslator NameMap { get; }
		#endregion

		#region Icon Retriever
		/// <summary>
		/// Retrieves the image index from an object that has CodeCompletionClassification.
		/// </summary>
		int GetIcon( IHasCodeCompletionClassification ccObject );

		/// <summary>
		/// Retrieves the image from an object that has CodeCompletionClassification.
		/// </summary>
		Image GetImage( IHasCodeCompletionClassification ccObject );


		/// <summary>
		/// Retrieves the image index from an object that has CodeCompletionClassification.
		/// </summary>
		int GetIcon( ICodeCompletionObject ccObject );

		/// <summary>
		/// Retrieves the image from an object that has CodeCompletionClassification.
		/// </summary>
		Image GetImage( ICodeCompletionObject ccObject );

		/// <summary>
		/// The Image List.
		/// </summary>
		ImageList ImageList { get; }
		#endregion

		#region Index
		/// <summary>
		/// The index of the File Icon.
		/// </summary>
		int FileIndex { get; }

		/// <summary>
		/// The index of the Module Icon.
		/// </summary>
		int ModuleIndex { get; }

		/// <summary>
		/// The index of the Namespace Icon.
		/// </summary>
		int NamespaceIndex { get; }

		/// <summary>
		/// The index of the Reference Icon.
		/// </summary>
		int ReferenceIndex { get; }

		/// <summary>
		/// The index of the Project Icon.
		/// </summary>
		int ProjectIndex { get; }

		/// <summary>
		/// The index of the Assembly Icon.
		/// </summary>
		int AssemblyIndex { get; }

		/// <summary>
		/// The index of the Refernces Icon.
		/// </summary>
		int ReferencesIndex { get; }

		/// <summary>
		/// The index of the Class Icon.
		/// </summary>
		int ClassIndex { get; }

		/// <summary>
		/// The index of the Struct Icon.
		/// </summary>
		int StructIndex { get; }
	
		/// <summary>
		/// The index of the Interface Icon.
		/// </summary>
		int InterfaceIndex { get; }

		/// <summary>
		/// The index of the Enum Icon.
		/// </summary>
		int EnumIndex { get; }

		/// <summary>
		/// The index of the Method Icon.
		/// </summary>
		int MethodIndex { get; }

		/// <summary>
		/// The index of the Field Icon.
		/// </summary>
		int FieldIndex { get; }

		/// <summary>
		/// The index of the PropertyGetSet Icon.
		/// </summary>
		int PropertyGetSetIndex { get; }

		/// <summary>
		/// The index of the PropertySet Icon.
		/// </summary>
		int PropertySetIndex { get; }

		/// <summary>
		/// The index of the PropertyGet Icon.
		/// </summary>
		int PropertyGetIndex { get; }

		/// <summary>
		/// The index of the Delegate Icon.
		/// </summary>
		int DelegateIndex { get; }

		/// <summary>
		/// The index of the Event Icon.
		/// </summary>
		int EventIndex { get; }

		/// <summary>
		/// The index of the folder Icon.
		/// </summary>
		int FolderIndex { get; }

		/// <summary>
		/// The index of the openfolder Icon.
		/// </summary>
		int OpenFolderIndex { get; }

		/// <summary>
		/// The index of the errors Icon.
		/// </summary>
		int ErrorIndex { get; }

		/// <summary>
		/// The index of the indexer Icon.
		/// </summary>
		int IndexerIndex { get; }

		/// <summary>
		/// The index of the localvariable Icon.
		/// </summary>
		int LocalVariableIndex { get; }

		/// <summary>
		/// The index of the import Icon.
		/// </summary>
		int ImportIndex { get; }

		/// <summary>
		/// The index of the alias Icon.
		/// </summary>
		int AliasIndex { get; }

		/// <summary>
		/// The index of the extends Icon.
		/// </summary>
		int ExtendsIndex { get; }

		/// <summary>
		/// The index of the implements Icon.
		/// </summary>
		int ImplementsIndex { get; }

		/// <summary>
		/// The index of the parameterIn Icon.
		/// </summary>
		int ParameterInIndex { get; }

		/// <summary>
		/// The index of the parameterInOut Icon.
		/// </summary>
		int ParameterInOutIndex { get; }

		/// <summary>
		/// The index of the parameterOut Icon.
		/// </summary>
		int ParameterOutIndex { get; }

		/// <summary>
		/// The index of the enumMember Icon.
		/// </summary>
		int EnumMemberIndex { get; }

		/// <summary>
		/// The index of the symbolOperator Icon.
		/// </summary>
		int SymbolOperatorIndex { get; }

		/// <summary>
		/// The index of the castOperator Icon.
		/// </summary>
		int CastOperatorIndex { get; }
		
		/// <summary>
		/// The index of the constructor Icon.
		/// </summary>
		int ConstructorIndex { get; }

		/// <summary>
		/// The index of the destructor Icon.
		/// </summary>
		int DestructorIndex { get; }

		/// <summary>
		/// The index offset for the Internal modifier.
		/// This can be used to calculate the position of the icon 
		/// that has the modifier highlight.
		/// </summary>
		int InternalModifierOffset { get; }

		/// <summary>
		/// The index offset for the Private modifier.
		/// This can be used to calculate the position of the icon 
		/// that has the Private modifier highlight.
		/// </summary>
		int PrivateModifierOffset { get; }

		/// <summary>
		/// The index offset for the Public modifier.
		/// This can be used to calculate the position of the icon 
		/// that has the Public modifier highlight.
		/// </summary>
		int PublicModifierOffset { get; }

		/// <summary>
		/// The index for the empty icon, which is used for the 
		/// root node and for un-rendered nodes.
		/// </summary>
		int EmptyIndex { get; }

		/// <summary>
		/// The index offset for the Protected modifier.
		/// This can be used to calculate the position of the icon 
		/// that has the Protected modifier highlight.
		/// </summary>
		int ProtectedModifierOffset { get; }

		/// <summary>
		/// The index offset for the Static modifier.
		/// This can be used to calculate the position of the icon 
		/// that has the Static modifier highlight.
		/// </summary>
		int StaticOffset { get; }

		/// <summary>
		/// The index for the Generic Parameter icon
		/// </summary>
		int GenericParameterIndex { get; }

		#endregion
	}
}
