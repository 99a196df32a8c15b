/*
 * Builds the glyph view for a RootNamespace as a tree of row regions: a NamespaceRowRegion per
 * namespace, a ClassRowRegion per IconCodeClass, an IconMethodRowRegion per icon method and an
 * IconCodeRowRegion for its body. Namespace members are walked depth first, and each region takes
 * its row from GetCurrentRow at creation, so rows follow the tree in preorder. Members that are
 * neither namespaces nor type declarations, types that are not IconCodeClass, and methods whose
 * code is not an IconCode produce no region. Build and teardown are bracketed by SyncObject
 * actions as in the other providers.
 */
namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	using MELMEREN.Baltie4.IconCode;
	using MELMEREN.SourceCode;

	using UD = MELMEREN.SourceCode.UserData;
	public class RootNamespaceGlyphCodeProvider: AbstractGlyphCodeProvider
	{

		private UD.RootNamespace rootNamespace;
		GlyphCollection lastRow;

		public UD.RootNamespace RootNamespace
		{
			get
			{
				return rootNamespace;
			}
		}

		public static RootNamespaceGlyphCodeProvider CreateProvider(UD.RootNamespace dataToTransform)
		{
			return new RootNamespaceGlyphCodeProvider(dataToTransform);
		}

		private RootNamespaceGlyphCodeProvider(UD.RootNamespace dataToTransform)
		{
			this.rootNamespace = dataToTransform;
		}

		public override void DisposeGlyphCode()
		{
			try
			{
				SyncObject.BeginAction(parentRegion);
				parentRegion.Dispose();
				parentRegion = new RowRegion.NullRowRegion();
				info.RowCollection.Dispose();
				info.CommandToGlyph.Clear();
				lastRow = null;
			}
			finally
			{
				SyncObject.EndAction();
			}
		}

		public override void CreateGlyphCode(BaltieEditorCodeLoaderInfo info)
		{
			base.CreateGlyphCode(info);
			try
			{
				SyncObject.BeginAction(parentRegion);
				parentRegion = new RowRegion.NullRowRegion();
				GlyphCollection lastRow = new GlyphCollection();
				info.RowCollection.Add(lastRow);
				parentRegion = CreateRootNamespaceRows(info.RowCollection, rootNamespace);
			}
			finally
			{
				SyncObject.EndAction();
			}
		}
		
		/// <summary>
		/// Walks the provider's rootNamespace field, so the root gets a NamespaceRowRegion like any
		/// nested namespace.
		/// </summary>
		private RowRegion CreateRootNamespaceRows(RowCollection rows, UD.RootNamespace rootNs)
		{
			return CreateNamespaceRows(rows, rootNamespace);
		}
		
		/// <summary>
		/// Hands out rows in creation order: the last row is reused while it is the one handed out
		/// before and still empty; otherwise the last row is ended with an EndOfLineCommand if
		/// needed and a new empty row is appended and returned.
		/// </summary>
		private GlyphCollection GetCurrentRow(RowCollection rows)
		{
			if (lastRow != null)
			{
				if (lastRow != rows[rows.Count - 1] || rows[rows.Count - 1].Count != 0)
				{
					lastRow = rows[rows.Count - 1];
					if (!(lastRow[lastRow.Count - 1] is EndOfLineGlyph))
						lastRow.Add(new EndOfLineCommand());
					rows.Add(new GlyphCollection());
				}
			}
			return lastRow = rows[rows.Count - 1];
		}

		private RowRegion CreateNamespaceRows(RowCollection rows, UD.Namespace nameNs)
		{
			// The namespace takes its row before any child, so its header row precedes its
			// members' rows.
			NamespaceRowRegion nsRow = new NamespaceRowRegion(info, GetCurrentRow(rows), nameNs, SyncObject);
			RowRegion subRow;
			foreach (UD.NamespaceMember ndm in nameNs.Members)
			{
				if (ndm is UD.Namespace)
					subRow = CreateNamespaceRows(rows, (UD.Namespace) ndm);
				else if (ndm is UD.TypeDeclaration)
					subRow = CreateTypeDeclarationRows(rows, (UD.TypeDeclaration) ndm);
				else
					continue;
				// Null sub-regions from non-class types are dropped; a namespace region is
				// returned even when it has no children.
				if (subRow != null)
					nsRow.ChildRegions.Add(subRow);
			}
			return nsRow;
		}

		private RowRegion CreateTypeDeclarationRows(RowCollection rows, UD.TypeDeclaration td)
		{
			if (td is IconCodeClass)
			{
				IconCodeClass iconClass = (IconCodeClass) td;
				// A class region is returned even when none of its members produced a method
				// region.
				RowRegion classRowRegion = new ClassRowRegion(info, GetCurrentRow(rows), iconClass, SyncObject);
				foreach (UD.TypeMember tm in iconClass.Members)
				{
					CreateTypeMemberRows(rows, tm, classRowRegion.ChildRegions);
				}
				return classRowRegion;
			}
			return null;
		}

		private void CreateTypeMemberRows(RowCollection rows, UD.TypeMember member, RowRegionCollection rowRegions)
		{
			if (member is MELMEREN.Baltie4.IconCode.IconMethod)
			{
				if (((UD.MethodBase) member).Code.Value is IconCode)
				{
					IconMethod iconMethod = (IconMethod) member;

					// The count is this class's children so far, so only the first method that
					// gets into each class has its header locked; skipped members do not count.
					if (rowRegions.Count == 0)
						iconMethod.HeaderLocked.Value = true;
					RowRegion iconMethodRow = new IconMethodRowRegion(info, GetCurrentRow(rows), iconMethod, SyncObject);
					RowRegion codeRow = CreateCodeRows(rows, iconMethod);
					// The caller already checked that the code is an IconCode, so the method is
					// added whenever CreateCodeRows builds its region.
					if (codeRow != null)
					{
						iconMethodRow.ChildRegions.Add(codeRow);
						rowRegions.Add(iconMethodRow);
					}
				}
			}
		}

		private RowRegion CreateCodeRows(RowCollection rows, UD.MethodBase methodBase)
		{
			// Returns null when the method's code is not an IconCode, which keeps the method out
			// of its class.
			if (methodBase.Code.Value is IconCode)
				return new IconCodeRowRegion(info, GetCurrentRow(rows), (IconCode) methodBase.Code.Value , (IconCode) methodBase.Code.Value, SyncObject);
			return null;
		}

	}
}
