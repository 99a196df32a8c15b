using System;
using System.Collections;

namespace MELMEREN.ObjectBrowser.Controls
{
	/// <summary>
	/// Компаратор, предназначенный для сортировки элементов результатов поиска
	/// по имени сборки (<see cref="SearchResultListItem.SubItems"/>[2]).
	/// </summary>
	public class AssemblySearchResultItemComparer : IComparer 
	{
		#region Members implementations
		#region IComparer Members

		/// <summary>
		/// Выполняет сравнение двух элементов результатов поиска.
		/// </summary>
		/// <param name="x">Первый сравниваемый элемент результатов поиска.</param>
		/// <param name="y">Второй сравниваемый элемент результатов поиска.</param>
		/// <returns>
		/// Целое число со знаком, определяющее результат сравнения <paramref name="x"/>
		/// и <paramref name="y"/>.
		/// </returns>
		/// <exception cref="InvalidCastException">
		/// <paramref name="x"/> или <paramref name="y"/> не являются экземплярами
		/// <see cref="SearchResultListItem"/>.
		/// </exception>
		public int Compare(object x, object y)
		{
			// Index 2 is the assembly-name cell, since SearchResultListItem adds the parent name
			// first and the assembly name second. The comparison uses string.CompareTo, which is
			// culture-sensitive, and a missing subitem throws before any comparison takes place.
			return 
				((SearchResultListItem)x).SubItems[2].Text.CompareTo(
				((SearchResultListItem)y).SubItems[2].Text);
		}

		#endregion
		#endregion
	}
}
