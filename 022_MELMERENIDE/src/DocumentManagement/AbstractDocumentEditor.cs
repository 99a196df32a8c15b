using System;
using System.CodeDom.Compiler;
using System.Drawing;

using MELMEREN.IDE.CodeNavigator;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Project;

namespace MELMEREN.IDE.DocumentManagement
{
	/// <summary>
	///		Repräsentiert einen Editor für Dokumente, ersetzt also auch den 
	///		<see cref="IDocumentEditor"/> durch die Implementierung von allgemein 
	///		genutzte Methoden.
	/// </summary>
	public abstract class AbstractDocumentEditor : DisposableObject, IDocumentEditor, INavigatable
	{
		/// <summary>
		///		Speichert den Verweis auf das Darstellungs-Dokument.
		/// </summary>
		private IDocument document;

		#region Abstract Methods and ReadOnly Properties

		/// <summary>
		///		Gibt die Eigenschaft für den Read-Only-Modus an oder legt sie fest.
		/// </summary>
		public abstract bool ReadOnly { get; set; }

		/// <summary>
		///		Wechselt zur definierten Position.
		/// </summary>
		/// <param name="line">Die Zeilennummer.</param>
		/// <param name="column">Die Spaltennummer.</param>
		public abstract void NavigateTo (int line, int column);

		/// <summary>
		///		Konvertiert Dokumentkoordinaten in lokale Koordinaten.
		/// </summary>
		/// <param name="line">Die Zeilennummer.</param>
		/// <param name="column">Die Spaltennummer.</param>
		/// <param name="designMode">Gibt an, ob im Designmodus.</param>
		/// <param name="fileLine">Der Dateizeilenindex.</param>
		/// <param name="fileColumn">Der Dateispaltenindex.</param>
		/// <returns>Lokale Koordinaten als Point.</returns>
		public abstract Point ConvertToLocalCoordinates (int line, int column, bool designMode, out int fileLine, out int fileColumn);

		/// <summary>
		///		Konvertiert lokale Koordinaten in Dokument-Koordinaten.
		/// </summary>
		/// <param name="line">Die Zeile.</param>
		/// <param name="column">Die Spalte.</param>
		/// <param name="designMode">Gibt an, ob im Design-Modus.</param>
		/// <returns>Die Koordinaten als Punkte.</returns>
		public abstract Point[] ConvertToFileCoordinates (ref int line, ref int column, bool designMode);
		
		/// <summary>
		///		Aktiviert das Dokument.
		/// </summary>
		public abstract void Activate();

		/// <summary>
		///		Hebt den angegebenen Fehler hervor.
		/// </summary>
		/// <param name="error">Ein Array aller Compilerfehler.</param>
		public abstract void HighlightCompilerError (CompilerError[] error);

		/// <summary>
		///		Markiert den bestimmten Bereich mit einem definierten Stil.
		/// </summary>
		/// <param name="pointStart">Der Anfangspunkt.</param>
		/// <param name="pointEnd">Der Endpunkt.</param>
		/// <param name="style">Der Style, in welchem die Markierung dargestellt wird.</param>
		/// <returns>Ein eindeutiges Handle für die Markierung.</returns>
		public abstract object MarkSelection (Point pointStart, Point pointEnd, MarkSelectionStyle style);
		/// <summary>
		///		Unmarkiert die Auswahl für das gegebene Handle.
		/// </summary>
		/// <param name="uniqueHandle">Das eindeutige Handle.</param>
		public abstract void UnmarkSelection (object uniqueHandle);

		/// <summary>
		///		Gibt die Interessen-Level für die bestimmte Zeile und Position an.
		/// </summary>
		/// <param name="line">Die Zeile.</param>
		/// <param name="column">Die Position, optional.</param>
		/// <param name="designMode">Gibt an, ob im Design-Modus der Level bestimmt werden soll.</param>
		/// <returns>Der Level.</returns>
		public abstract int GetInterestingLevel (int line, int column, bool designMode);

		#endregion

		#region Dispose members
		/// <summary>
		///		Gibt nicht mehr verwendete Ressourcen inklusive
		///		der referenzierten Objekte frei.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			// Base runs first, so IsDisposed is already true while document is cleared.
			base.Dispose (disposing);

			document = null;
		}
		#endregion

		/// <summary>
		///		Instanziert ein neues <see cref="AbstractDocumentEditor"/>-Objekt.
		/// </summary>
		/// <param name="document">Das beinhaltende Dokument.</param>
		public AbstractDocumentEditor(IDocument document)
		{
			if (document == null)
				throw new ArgumentNullException ("document");

			this.document = document;
		}

		/// <summary>
		///		Wechselt zum Anfang des aktuellen Dokuments.
		/// </summary>
		public void NavigateTo()
		{
			// The position 0,0 is taken to be the document start.
			NavigateTo (0, 0);
		}

		/// <summary>
		///		Wechselt zu einer bestimmten definierten Zeile.
		/// </summary>
		/// <param name="line">Die angegebene Zeile.</param>
		public void NavigateTo (int line)
		{
			NavigateTo (line, 0);
		}

		/// <summary>
		///		Wechselt zu einer bestimmten definierten Zeile.
		/// </summary>
		/// <param name="location">Der Punkt, wohin gewechselt werden soll.</param>
		public void NavigateTo (Point location)
		{
			// Point.Y is the line and Point.X is the column, so the order swaps relative to the
			// Point.
			NavigateTo (location.Y, location.X);
		}

		/// <summary>
		///		Konvertiert Dateikoordinaten in lokale Koordinaten.
		/// </summary>
		/// <param name="line">Die Zeilennummer.</param>
		/// <param name="designMode">Gibt an, ob im Designmodus.</param>
		/// <returns>Lokale Koordinaten als Point.</returns>
		public Point ConvertToLocalCoordinates (int line, bool designMode)
		{
			return ConvertToLocalCoordinates (line, 0, designMode);
		}

		/// <summary>
		///		Konvertiert Dokumentkoordinaten in lokale Koordinaten.
		/// </summary>
		/// <param name="line">Die Zeilennummer.</param>
		/// <param name="column">Die Spaltennummer.</param>
		/// <param name="designMode">Gibt an, ob im Designmodus.</param>
		/// <returns>Lokale Koordinaten als Point.</returns>
		public virtual Point ConvertToLocalCoordinates (int line, int column, bool designMode)
		{
			// Passes line and column as their own out targets, so the out values from the abstract
			// overload are discarded and only the returned Point is used.
			return ConvertToLocalCoordinates (line, column, designMode, out line, out column);
		}

		#region Dokument/Projekt-Eigenschaften
		/// <summary>
		///		Gibt die Darstellung des Dokuments an.
		/// </summary>
		public IDocument Document
		{
			get { return document; }
		}

		/// <summary>
		///		Gibt die Kompilierungsdatei des Dokuments an.
		/// </summary>
		public IBuildSourceFile BuildSourceFile
		{
			// Throws NullReferenceException after Dispose, because document is set to null there.
			// ProjectItem behaves the same way.
			get { return document.BuildSourceFile; }
		}

		/// <summary>
		///		Gibt das Projektelement des Dokuments an.
		/// </summary>
		public ProjectItem ProjectItem
		{
			get { return document.ProjectItem; }
		}

		#endregion

		#region Code-Hilfsmethoden
		/// <summary>
		///		Lokalisiert eine Codestelle anhand ihrerer Spalte und Zeile.
		/// </summary>
		/// <param name="column">Die Spalte.</param>
		/// <param name="line">Die Zeile.</param>
		/// <returns>Die Codestelle auf Position column:line.</returns>
		protected CodeLocation LocateObjectInTable (bool designMode, int column, int line)
		{
			// designMode selects the last table; otherwise the compiled table is used. All three
			// overloads follow this rule.
			if (designMode)
				return BuildSourceFile.LocateObjectInLastTable (column, line);
			else
				return BuildSourceFile.LocateObjectInCompiledTable (column, line);
		}

		/// <summary>
		///		Lokalisiert eine Codestelle anhand ihrerer Spalte und Zeile.
		/// </summary>
		/// <param name="column">Die Spalte.</param>
		/// <param name="line">Die Zeile.</param>
		/// <param name="beforeLocation">Die Codestelle davor.</param>
		/// <returns>Die Codestelle auf Position column:line.</returns>
		protected CodeLocation LocateObjectInTable (bool designMode, int column, int line, out CodeLocation beforeLocation)
		{
			if (designMode)
				return BuildSourceFile.LocateObjectInLastTable (column, line, out beforeLocation);
			else
				return BuildSourceFile.LocateObjectInCompiledTable (column, line, out beforeLocation);
		}

		/// <summary>
		///		Lokalisiert eine Codestelle anhand des verantwortlichen Objekts.
		/// </summary>
		/// <param name="responsibleObject">Das Objekt.</param>
		/// <returns>Die Codestelle des Objekts.</returns>
		protected CodeLocation LocateObjectInTable (bool designMode, object responsibleObject)
		{
			// Only this overload checks its argument; the column/line overloads pass values
			// through unchanged.
			if (responsibleObject == null)
				throw new ArgumentNullException ("responsibleObject");

			if (designMode)
				return BuildSourceFile.LocateObjectInLastTable (responsibleObject);
			else
				return BuildSourceFile.LocateObjectInCompiledTable (responsibleObject);
		}
		#endregion
	}
}
