using System;
using System.Collections;

namespace MELMEREN.ObjectBrowser.Controls
{
	/// <summary>
	/// Компаратор, предназначенный для сортировки элементов результатов поиска
	/// по полному имени типа (<see cref="SearchResultListItem.SubItems"/>[1]).
	/// </summary>
	public class FullNameSearchResultItemComparer : IComparer 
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
			// Index 1 is the parent full-name cell, which is empty for an object with no parent.
			// Those items therefore sort before all others, because string.CompareTo puts the
			// empty string first.
			return 
				((SearchResultListItem)x).SubItems[1].Text.CompareTo(
				((SearchResultListItem)y).SubItems[1].Text);
		}

		#endregion
		#endregion
	}
}
