using System;
using System.Windows.Forms;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Languages;

namespace MELMEREN.ObjectBrowser.Controls
{
	/// <summary>
	/// Элемент списка результатов поиска.
	/// </summary>
	/// <remarks>
	/// Содержит имя объекта, полное имя его родителя и имя сборки.
	/// </remarks>
	public class SearchResultListItem : ListViewItem
	{
		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="SearchResultListItem"/>.
		/// </summary>
		/// <param name="ccObject">Найденный CC-объект.</param>
		/// <param name="language">Язык, используемый для составления полного имени.</param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="ccObject"/> имеет значение <c>null</c>.
		/// </exception>
		public SearchResultListItem(ICodeCompletionObject ccObject, ILanguage language)
		{
			if (ccObject == null)
			{
				throw new ArgumentNullException("ccObject");
			}
			Tag = ccObject;
			Text = ccObject.Name;
			// полное имя родителя
			ICodeCompletionObject parent = ccObject.Parent;
			// Language is dereferenced only when a parent exists, so a null language fails only
			// for objects that have a parent.
			SubItems.Add(parent != null ? language.ComposeFullName(parent) : string.Empty);
			// имя сборки
			ICodeCompletionObject compilationUnit = Utility.GetCompilationUnit(ccObject);
			// The assembly cell is always added, even for an object outside any compilation unit.
			// This keeps SubItems[2] present for AssemblySearchResultItemComparer.
			if (compilationUnit == null)
			{
				SubItems.Add("<none>");
				return;
			}
			object underlyingObject = compilationUnit.UnderlyingObject;
			// Reflected root namespaces show their assembly name. User-code roots show a fixed
			// marker, and any other root shows "<unknown>".
			if (underlyingObject is MELMEREN.SourceCode.ReflectedData.RootNamespace)
			{
				SubItems.Add(((SourceCode.ReflectedData.RootNamespace)
					underlyingObject).Assembly.Name.Value);
			}
			else if (underlyingObject is MELMEREN.SourceCode.UserData.RootNamespace)
			{
				SubItems.Add("<project>");
			}
			else
			{
				SubItems.Add("<unknown>");
			}
		}
	}
}
