using System;
using System.Collections;


namespace MELMEREN.IDE.HtmlHelp.Storage
{
	/// <summary>
	/// Liste aller FileObject Instanzen die seit dem letzten Aufruf noch nicht verwendet wurden.
	/// Wird beim generieren der Help Projekt Datei benötigt.
	/// </summary>
	public class FileObjectCollection :  System.Collections.CollectionBase
	{
	
		/// <summary>
		/// Fügt die übergebene Datei in diese Liste ein.
		/// </summary>
		/// <param name="fo">Instanz einen FileObjects</param>
		
		public void Add(FileObject fo)
		{
			// Duplicates and null are accepted; no checks are made.
			List.Add(fo);
		}
		
		/// <summary>
		/// Entfernt aus der Liste den FileObject am übergebenen Index.
		/// </summary>
		/// <param name="index">Index eines FileObjects</param>
		
		public void Remove(int index)
		{	
			// An index out of range is ignored without an exception.
			if (index < Count && index >= 0)
			{
				List.RemoveAt(index);
			}
		}
		
		/// <summary>
		/// Liefert den FileObject am übergebenen Index.
		/// </summary>
		/// <param name="index">Index eines FileObjects</param>
		
		public FileObject Item(int index)
		{
			// The appropriate item is retrieved from the underlying source.
			// The value of the index parameter is used as an index into the underlying source.
			return ((FileObject)(List[index]));
		}
	}
}
