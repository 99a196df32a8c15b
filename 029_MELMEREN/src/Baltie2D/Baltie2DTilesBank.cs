using System;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Security.Permissions;

namespace MELMEREN.Baltie2D
{
	#region Class Baltie2DTilesBank
	/// <summary>
	/// Provides access to the Baltie tiles.
	/// </summary>
	public sealed class Baltie2DTilesBank
	{
		#region const fields
		/// <summary>
		/// The name that is used when loading or saving tiles via <see
		/// cref="GetTilesBitmap(Int32)"/> or <see
		/// cref="SetTilesBitmap(System.Drawing.Bitmap,Int32)"/> without a <see
		/// cref="Baltie2DImageTiles"/> instance.
		/// </summary>
		public const string DefaultTilesName = "MELMEREN";

		/// <summary>
		/// The size each tile bank consists of. Also used as the offset amount
		/// between the banks.
		/// </summary>
		private const int BankSize = 1000;
		#endregion const fields

		#region Fields
		/// <summary>
		/// Holds the directories that have been added to <see
		/// cref="offsetToInfo"/>.
		/// </summary>
		private FastArray<TileDirectoryInfo> directories
			= new FastArray<TileDirectoryInfo>(8);

		/// <summary>
		/// Maps offset number to <see cref="TilesInfo"/> instance.
		/// </summary>
		private Hashtable offsetToInfo;

		/// <summary>
		/// Maps Baltie2DTiles instance to <see cref="TilesInfo"/> instance.
		/// </summary>
		private Hashtable tilesToInfo;

		/// <summary>
		/// Whether the tiles have been loaded.
		/// </summary>
		private bool loaded;

		/// <summary>
		/// The instance, lazily initialized.
		/// </summary>
		private static Baltie2DTilesBank instance;

		/// <summary>
		/// Used internally to temporarily suspend the <see
		/// cref="FileSystemWatcher"/> instances.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		private static bool suspendWatcher;

		/// <summary>
		/// Backing field used by <see cref="TrackChanges"/>.
		/// </summary>
		private static bool trackChanges;
		#endregion Fields

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="Baltie2DTilesBank"/>
		/// class.
		/// </summary>
		/// <remarks>
		/// This extremely lightweight constructor is used by <see
		/// cref="Instance"/>.
		/// </remarks>
		private Baltie2DTilesBank()
		{
			XSpace.XFileResourceLocator.ProjectFolderChanged
				+= XFileResourceLocator_ProjectFolderChanged;
			XSpace.XFileResourceLocator.ProjectNameChanged
				+= XFileResourceLocator_ProjectFolderChanged;
			XSpace.XFileResourceLocator.UserFoldersChanged
				+= XFileResourceLocator_ProjectFolderChanged;
		}
		#endregion Constructors

		#region Non-public members
		#region MapTiles(TilesInfo info)
		/// <summary>
		/// Maps the specified <see cref="TilesInfo"/> instance.
		/// </summary>
		private void MapTiles(TilesInfo info)
		{
			// Only one bank may sit at an offset, so any bank already there is unlinked first.
			// That drops its event hook and its entry in tilesToInfo before the new one takes its
			// place.
			TilesInfo oldInfo = (TilesInfo) offsetToInfo[info.Offset];
			if ( oldInfo != null )
				UnlinkTile(oldInfo);
			// This also covers the case where nothing was mapped at the offset before.
			LinkTile(info);
		} // MapTiles(TilesInfo info)
		#endregion MapTiles(TilesInfo info)

		#region info_LoadTiles(object sender, EventArgs e)
		/// <summary>
		/// Called when loading the specified tiles.
		/// </summary>
		private void info_LoadTiles(object sender, EventArgs e)
		{
			// The sender is always a TilesInfo, because only LinkTile subscribes this handler, and
			// it does so on TilesInfo.LoadTiles.
			TilesInfo info = (TilesInfo) sender;
			// Banks are loaded lazily, so the modified hook and the reverse mapping can only be
			// set up once the tiles object exists. This runs on the first access to
			// TilesInfo.Tiles.
			info.Tiles.ModifiedChanged += TilesModifiedChanged;
			tilesToInfo[info.Tiles] = info;
		} // info_LoadTiles(object sender, EventArgs e)
		#endregion info_LoadTiles(object sender, EventArgs e)

		#region LinkTile(TilesInfo info)
		/// <summary>
		/// Links the specified tiles.
		/// </summary>
		private void LinkTile(TilesInfo info)
		{
			// Subscribed before any load can happen, so a bank that is loaded later still gets
			// registered in tilesToInfo.
			info.LoadTiles += new EventHandler(info_LoadTiles);
			offsetToInfo[info.Offset] = info;

			// An info built from an already loaded tiles object never raises LoadTiles. Its hook
			// and reverse mapping have to be set up here instead.
			if ( info.Loaded ) {
				info.Tiles.ModifiedChanged
					+= new ModifiedChangedHandler(TilesModifiedChanged);
				tilesToInfo[info.Tiles] = info;
			}
		} // LinkTile(TilesInfo info)
		#endregion LinkTile(TilesInfo info)

		#region UnlinkTile(TilesInfo info)
		/// <summary>
		/// Unlinks the specified tiles.
		/// </summary>
		private void UnlinkTile(TilesInfo info)
		{
			// The handler is removed in any case, so the info stops calling back into this bank
			// even if it loads later.
			info.LoadTiles -= new EventHandler(info_LoadTiles);
			offsetToInfo.Remove(info.Offset);
			// The Loaded check mirrors LinkTile. Reading Tiles on an unloaded info would start a
			// file load just to unlink it.
			if ( info.Loaded ) {
				info.Tiles.ModifiedChanged
					-= new ModifiedChangedHandler(TilesModifiedChanged);
				tilesToInfo.Remove(info.Tiles);
			}
		} // UnlinkTile(TilesInfo info)
		#endregion UnlinkTile(TilesInfo info)

		#region UnlinkTiles()
		/// <summary>
		/// Unlinks the tiles from our offset map and releases the watched
		/// directories.
		/// </summary>
		private void UnlinkTiles()
		{
			lock ( SyncRoot ) {
				// The values are copied to an array first, because UnlinkTile removes entries from
				// offsetToInfo while the loop runs.
				foreach ( TilesInfo info in (TilesInfo[])
					XUtility.XCollectionUtility.ToArray(offsetToInfo.Values,
						typeof(TilesInfo)) )
					UnlinkTile(info);
				// Disposing each directory stops its FileSystemWatcher and clears its back
				// reference. After that, stale events can no longer reach this bank.
				for ( int i = 0; i < directories.Count; ++i )
					directories[i].Dispose();
				directories.Clear(true);
			} // lock
		} // UnlinkTiles()
		#endregion UnlinkTiles()
		#endregion Non-public members

		#region Non-static methods
		#region MapTiles(Baltie2DImageTiles tiles, int offset)
		/// <summary>
		/// Maps an already loaded <see cref="Baltie2DImageTiles"/> instance to
		/// the specified offset in the bank.
		/// </summary>
		private void MapTiles(Baltie2DImageTiles tiles, int offset)
		{
			// The info is created already loaded, so LinkTile hooks ModifiedChanged at once. It
			// has no file name, so ReportDirectoryChanged never matches it.
			TilesInfo info = new TilesInfo(tiles, offset, false);
			MapTiles(info);
		} // MapTiles(Baltie2DImageTiles tiles, int offset)
		#endregion MapTiles(Baltie2DImageTiles tiles, int offset)

		#region MapFunc(int tileNum, out int offset, out int tileIndex)
		/// <summary>
		/// Maps <paramref name="tileNum"/> to the offset and the tile index
		/// within the bank.
		/// </summary>
		/// <param name="tileNum">An integer denoting the index of the tile
		/// overall.</param>
		/// <param name="offset">The first index of the tiles bank where this
		/// tile resides within.</param>
		/// <param name="tileIndex">The tile index within the bank.</param>
		private static void MapFunc(int tileNum, out int offset,
			out int tileIndex)
		{
			// C# % keeps the sign of the dividend. For 2345 this gives tileIndex 345 and offset
			// 2000. For -1500 it gives tileIndex -500 and offset -1000.
			tileIndex = tileNum % BankSize;
			// The offset is always a multiple of BankSize, which is the key used in offsetToInfo.
			offset = tileNum - tileIndex;
		} // MapFunc(int tileNum, out int offset, out int tileIndex)
		#endregion MapFunc(int tileNum, out int offset, out int tileIndex)

		#region MapFileNameFunc(int offset, out string fileNameSuffix)
		/// <summary>
		/// Maps an offset to the standard file name format.
		/// </summary>
		/// <param name="offset">Number of the bank.</param>
		/// <param name="fileNameSuffix">Returns the file name.</param>
		private static void MapFileNameFunc(int offset, out string fileNameSuffix)
		{
			// The offset is turned back into a bank number, for example 3000 becomes 3, and then
			// formatted by Baltie2DImageTiles.
			fileNameSuffix = Baltie2DImageTiles.GetFileNameSuffix(offset / BankSize);
		} // MapFileNameFunc(int offset, out string fileNameSuffix)
		#endregion MapFileNameFunc(int offset, out string fileNameSuffix)

		#region MapFileNameInvFunc(string fileName, out int offset, out bool oldBank)
      /// <summary>
      /// Maps a file name to an offset.
      /// </summary>
      /// <param name="fileName">The name of the file.</param>
      /// <param name="offset">The resulting offset.</param>
      /// <param name="oldBank">Whether it is the old bank name format.
      /// </param>
      /// <returns>Returns whether the <paramref name="fileName"/>
      /// conforms to one of the standard tiles bank file name formats.
      /// </returns>
      private static bool MapFileNameInvFunc(
         string fileName,
         out int offset,
         out bool oldBank)
      {
         // On a null name this throws, where any other unmatched name just returns false.
         if (fileName == null)
            throw new ArgumentNullException("fileName");

         // Both outputs are set up front, because the old-format branch and several early returns
         // leave without touching them.
         oldBank = false;
         offset = 0;

         // The ".sgppng" extension is matched without regard to case. Any other extension is
         // handed to the old-bank check.
         if (String.Compare(Path.GetExtension(fileName),
            ".sgppng",
            true,
            CultureInfo.CurrentUICulture) == 0)
         {
            // New tiles bank format
            string fileSuffix = Path.GetExtension(
               Path.GetFileNameWithoutExtension(fileName));
            if (fileSuffix == null || fileSuffix.Length <= 1)
               return false;

            // -1 marks that the plain numeric parse failed, which triggers the letter-and-digit
            // fallback below. A real parse never leaves -1 behind, because negative results return
            // false first.
            offset = -1;
            try {
               offset = Convert.ToInt32(fileSuffix.Substring(1),
                  CultureInfo.InvariantCulture);
               // Negative bank numbers are rejected here, even though the offset map itself
               // accepts negative keys.
               if (offset < 0)
                  return false;
               // Example: ".12" parses to 12, and the offset becomes 12000.
               offset = offset * BankSize;
            } catch ( System.FormatException ) {
            } catch ( System.OverflowException ) {
            } catch ( System.NotFiniteNumberException ) {
            }
            // The fallback only handles three-character suffixes that are not a plain number, such
            // as ".c05".
            if ( offset == -1 && fileSuffix.Length == 4 ) {
               char c = fileSuffix[1];
               // A leading digit is moved into the letter range starting at 'b', so '0' is treated
               // like 'b' and '3' like 'e'. Such a suffix only reaches here when the numeric parse
               // failed, so the last two characters are not both digits.
               if ( c >= '0' && c <= '9' )
                  c = (char) (Convert.ToInt32('b',
                     CultureInfo.InvariantCulture) +
                     Convert.ToInt32(c, CultureInfo.InvariantCulture) -
                     Convert.ToInt32('0', CultureInfo.InvariantCulture));
               // Characters from 'b' to 'z' give hundreds from 0 to 24. Anything else is rejected.
               if ( c < 'b' || c > 'z' )
                  return false;
               // The letter gives the hundreds and the two following characters give tens and
               // units. For ".c05" that is (1*100 + 0*10 + 5) * 1000 = 105000.
               offset = ((Convert.ToInt32(c, CultureInfo.InvariantCulture) -
                  Convert.ToInt32('b', CultureInfo.InvariantCulture)) * 100 +
                  (Convert.ToInt32(fileSuffix[2], CultureInfo.InvariantCulture) -
                  Convert.ToInt32('0',CultureInfo.InvariantCulture)) * 10 +
                  Convert.ToInt32(fileSuffix[3], CultureInfo.InvariantCulture) -
                  Convert.ToInt32('0', CultureInfo.InvariantCulture)) * BankSize;
            }
            // Every name with a usable inner suffix returns true and its offset, whichever path
            // set it.
            return true;
         } else {
            // For old-style names the bank number comes from Baltie2DImageTiles and is scaled to
            // an offset only when it is recognised.
            oldBank = Baltie2DImageTiles.IsOldBankFileName(fileName, out offset);
            if ( oldBank )
               offset *= BankSize;
            return oldBank;
         }
      } // MapFileNameInvFunc(string fileName, out int offset, out bool oldBank)
		#endregion MapFileNameInvFunc(string fileName, out int offset, out bool oldBank)

		#region ReportDirectoryChanged(string fileName)
		/// <summary>
		/// Processes a change reported by the registered file system watchers.
		/// </summary>
		private void ReportDirectoryChanged(string fileName)
		{
			// When SuspendWatcher is set, file events are ignored entirely. They are not queued
			// for later.
			if ( SuspendWatcher )
				return;
			// The name is made absolute so it can be compared with the stored file names without
			// regard to case.
			fileName = Path.GetFullPath(fileName);
			string ext = Path.GetExtension(fileName);
			// Any ".sgppng" change in a watched folder triggers a reload, even for a file not yet
			// mapped, because it may add a new bank.
			if ( String.Compare(ext,
				".sgppng", true) == 0 ) {
				RequestUnload();
				return;
			}
			// Only loaded banks are checked. The values are copied because watcher events arrive
			// on other threads while the table may be changing.
			TilesInfo[] infos = (TilesInfo[])
				XUtility.XCollectionUtility.ToArray(tilesToInfo.Values,
					typeof(TilesInfo));
			// Other files only trigger a reload when they belong to a bank that has already been
			// loaded.
			foreach ( TilesInfo info in infos )
				if ( String.Compare(info.FileName, fileName, true) == 0 ) {
					RequestUnload();
					break;
				}
		} // ReportDirectoryChanged(string fileName)
		#endregion ReportDirectoryChanged(string fileName)

		#region RequestUnload()
		/// <summary>
		/// Requests auto-reload of this bank.
		/// </summary>
		private void RequestUnload()
		{
			// The unload runs on a pool thread, so the watcher callback returns at once and does
			// not take SyncRoot itself.
			ThreadPool.QueueUserWorkItem(UnloadAsync);
		} // RequestUnload()
		#endregion RequestUnload()

		#region UnloadAsync(Object obj)
		/// <summary>
		/// Invoked asynchronously.
		/// </summary>
		private void UnloadAsync(Object obj)
		{
			// Skipping early avoids the sleep when there is nothing to unload.
			if ( !loaded )
				return;
			// This waits a second so that a burst of events from one save ends in a single unload.
			// Later requests see loaded as false and return.
			Thread.Sleep(1000);
			// This is checked again, because another request or caller may have unloaded the bank
			// during the wait. The next access reloads it through Load.
			if ( loaded )
				Unload();
		} // UnloadAsync(Object obj)
		#endregion UnloadAsync(Object obj)
		#endregion Non-static methods

		#region Static methods
		#region AddTilesFromDirectory(Hashtable ofsInfoMap, string path, string basename)
		/// <summary>
		/// Maps all tile bank files from a directory into a hash table.
		/// </summary>
		/// <param name="path">Specifies the path where to find the tiles
		/// banks.</param>
		/// <param name="ofsInfoMap">The resulting hash table.</param>
		/// <param name="basename">Specifies the basename. All tiles banks that
		/// match this name are recognized.</param>
		private void AddTilesFromDirectory(Hashtable ofsInfoMap, string path,
			string basename)
		{
			// The order of the checks decides which argument is named when more than one is null.
			if ( path == null )
				throw new ArgumentNullException("path");
			if ( basename == null )
				throw new ArgumentNullException("basename");
			if ( ofsInfoMap == null )
				throw new ArgumentNullException("ofsInfoMap");

			// Missing folders are skipped quietly and get no watcher.
			if ( !Directory.Exists(path) )
				return;

			// Each folder that exists is recorded, so it can be watched and later disposed by
			// UnlinkTiles. Whether it is watched now follows TrackChanges.
			directories.Add(new TileDirectoryInfo(this, path, trackChanges));

			// older *.bXX file format
			string[] fileNames = Directory.GetFiles(path, basename + ".b??");
			// Within one folder the ".b??", then ".c??", then ".sgppng" files are added in that
			// order. A later match for the same offset replaces an earlier one.
			int tempOffset;
			bool isOldFormat;
			foreach ( string fileName in fileNames ) {
				if (MapFileNameInvFunc(fileName, out tempOffset,
					out isOldFormat))
					ofsInfoMap[tempOffset] =
						new TilesInfo(fileName, tempOffset, isOldFormat);
			}

			// The ".c??" pattern is scanned the same way as the ".b??" files. MapFileNameInvFunc
			// decides which names count as banks.
			fileNames = Directory.GetFiles(path, basename + ".c??");
			foreach ( string fileName in fileNames ) {
				if (MapFileNameInvFunc(fileName, out tempOffset,
					out isOldFormat))
					ofsInfoMap[tempOffset] =
						new TilesInfo(fileName, tempOffset, isOldFormat);
			}

			// new *.XXX.sgppng file format
			for ( int i = 0; i < 3; ++i ) {
				// The patterns cover inner suffixes of one, two and three characters, for example
				// "NAME.?.sgppng" up to "NAME.???.sgppng".
				string query = basename + "." + new String('?', i + 1) +
					".sgppng";
				fileNames = Directory.GetFiles(path, query);
				foreach ( string fileName in fileNames ) {
					if (MapFileNameInvFunc(fileName, out tempOffset,
						out isOldFormat))
						ofsInfoMap[tempOffset] =
							new TilesInfo(fileName, tempOffset, isOldFormat);
				}
			}
		} // AddTilesFromDirectory(Hashtable ofsInfoMap, string path, string basename)
		#endregion AddTilesFromDirectory(Hashtable ofsInfoMap, string path, string basename)

		#region Load()
		/// <summary>
		/// Preloads the tile bank information to avoid delay when accessing
		/// the tiles for the first time.
		/// </summary>
		public void Load()
		{
			// Load runs under SyncRoot and returns at once when already loaded. That is why the
			// many nested calls to Load are cheap.
			lock ( SyncRoot ) {
				if ( loaded )
					return;

				// The two tables are created once and reused. A later Load first clears what is
				// left of the previous mapping.
				if ( offsetToInfo == null ) {
					offsetToInfo = new Hashtable();
					tilesToInfo = new Hashtable();
				}
				else
					UnlinkTiles();

				//
				// Create a hash table that maps tile bank numerical offsets to
				// the tile bank file name. Negative offsets are supported.
				//
				Hashtable ofsInfoMap = new Hashtable();

				// Shared tiles come first, so user, project or application, and custom folders can
				// each override them.
				AddTilesFromDirectory(ofsInfoMap,
					XSpace.XFileResourceLocator.MELMERENTilesFolder,
					DefaultTilesName);

				AddTilesFromDirectory(ofsInfoMap,
					XSpace.XFileResourceLocator.MyMELMERENTilesFolder,
					DefaultTilesName);

				// Project tiles are used only when both the folder and the name are known.
				// Otherwise tiles next to the executable are used, named after it.
				if ( XSpace.XFileResourceLocator.ProjectFolder != null &&
					XSpace.XFileResourceLocator.ProjectName != null )
					AddTilesFromDirectory(ofsInfoMap,
						XSpace.XFileResourceLocator.ProjectFolder,
						XSpace.XFileResourceLocator.ProjectName);
				else
					AddTilesFromDirectory(ofsInfoMap,
						XSpace.XFileResourceLocator.AppFolder,
						XSpace.XFileResourceLocator.AppExeName);

				string[] folders =
					XSpace.XFileResourceLocator.GetCustomFindFolders();
				// Custom folders are searched last, so their banks take priority over all others.
				foreach ( string path in folders )
					AddTilesFromDirectory(ofsInfoMap, path, DefaultTilesName);

				//
				// Map the found tile banks to their offsets
				//
				foreach ( TilesInfo info in ofsInfoMap.Values )
					MapTiles(info);

				//
				// Check tile bank 0. If -- which should be the norm -- it doesn't
				// exist, set a default one.
				//
				if ( offsetToInfo[0] == null ) {
					// Bank 0 always exists. When no file provides it, the built-in default tiles
					// fill in, loaded lazily.
					TilesInfo info = new DefaultTilesInfo(0, false);
					MapTiles(info);
				}

				// The flag is set before BankLoaded is raised, so handlers that read tiles do not
				// start Load again.
				loaded = true;

				if ( BankLoaded != null )
					BankLoaded(this, EventArgs.Empty);
			} // lock
		} // Load()
		#endregion Load()

		#region Reload()
		/// <summary>
		/// Unloads and loads the tile bank information. Useful for refreshing
		/// after the user has added more tile banks.
		/// </summary>
		public void Reload()
		{
			// The lock covers both steps, so no other thread can see the bank between unloading
			// and loading.
			lock ( SyncRoot ) {
				Unload();
				Load();
			} // lock
		} // Reload()
		#endregion Reload()

		#region Unload()
		/// <summary>
		/// Unloads all information.
		/// </summary>
		public void Unload()
		{
			lock ( SyncRoot ) {
				if ( loaded ) {
					// The flag is cleared first, so a pending UnloadAsync that wakes up now does
					// nothing.
					loaded = false;

					// The field is written directly, so no ModifiedChanged is raised. Unsaved
					// edits in the dropped banks are discarded.
					isModified = false;
					// Banks loaded later are rebuilt from disk by the next Load.
					UnlinkTiles();

					if ( BankUnloaded != null )
						BankUnloaded(this, EventArgs.Empty);
				}
			} // lock
		} // Unload()
		#endregion Unload()
		#endregion Static methods

		#region Properties
		#region GetDefaultTilesFileName(int offset, bool local)
		/// <summary>
		/// Gets the tiles name and folder corresponding to an offset.
		/// </summary>
		public static string GetDefaultTilesFileName(int offset, bool local)
		{
			// For example, offset 3000 yields the suffix for bank 3.
			string suffix;
			MapFileNameFunc(offset, out suffix);
			// When local is false, the file goes into the user tiles folder under the default
			// name. When it is true, it goes next to the project, or next to the executable if no
			// project is set.
			if ( !local )
				return Path.Combine(
					XSpace.XFileResourceLocator.MyMELMERENTilesFolder,
					DefaultTilesName + suffix);
			else if ( XSpace.XFileResourceLocator.ProjectFolder != null &&
				XSpace.XFileResourceLocator.ProjectName != null )
				return Path.Combine(XSpace.XFileResourceLocator.ProjectFolder,
					XSpace.XFileResourceLocator.ProjectName + suffix);
			else
				return Path.Combine(XSpace.XFileResourceLocator.AppFolder,
					XSpace.XFileResourceLocator.AppExeName + suffix);
		} // GetDefaultTilesFileName(int offset, bool local)
		#endregion GetDefaultTilesFileName(int offset, bool local)

		#region this[int tile] indexed property
		/// <summary>
		/// Indexed access to tiles, specified by tile numbers.
		/// </summary>
		/// <seealso cref="Baltie2DTile"/>
		public Baltie2DTile this[int tile]
		{
			get
			{
				// This ensures the bank is loaded before the sentinel numbers are handled. Tile 0
				// and negative numbers never reach a bank.
				lock ( SyncRoot ) {
					Load();
					// -1 and -2 are the only negative numbers with their own meaning. Every other
					// negative number, like 0, maps to None.
					if ( tile == Baltie2DSpecialTiles.BorderNum )
						return Baltie2DTile.Border;
					else if ( tile == Baltie2DSpecialTiles.ImpassableNum )
						return Baltie2DTile.Impassable;
					else if ( tile == Baltie2DSpecialTiles.NoneNum )
						return Baltie2DTile.None;
					else if ( tile < 0 )
						return Baltie2DTile.None;
					int offset;
					int tileIndex;
					MapFunc(tile, out offset, out tileIndex);
					Load();
					// A number whose bank has no file and no mapping gives None rather than
					// throwing.
					TilesInfo info = (TilesInfo) offsetToInfo[offset];
					if ( info == null )
						return Baltie2DTile.None;
					// Reading Tiles here may load the bank file the first time.
					return info.Tiles[tileIndex];
				} // lock
			} // get
		} // indexed property this[int tile]
		#endregion this[int tile] indexed property

		#region SyncRoot property
		/// <summary>
		/// Gets the synchronization object. Returns <c>this</c>.
		/// </summary>
		public Object SyncRoot
		{
			get
			{
				// Callers locking SyncRoot lock the bank itself. TrackChanges does the same with
				// lock(instance), so both guard the same state.
				return this;
			} // get
		} // SyncRoot property
		#endregion SyncRoot property
		#endregion Properties

		#region Indexer methods
		#region GetTiles(int tile)
		/// <summary>
		/// Gets the tiles instance where the specified tile resides.
		/// </summary>
		/// <param name="tile">Number of tile to map.</param>
		/// <returns>The bank containing the specified tile, or
		/// <c>null</c> if there is none.</returns>
		public Baltie2DImageTiles GetTiles(int tile)
		{
			lock ( SyncRoot ) {
				int offset;
				int tileIndex;
				// Load runs before the lookup, so the first call may scan folders. Negative
				// numbers are not filtered here, so -1500 maps to the bank at offset -1000.
				Load();
				MapFunc(tile, out offset, out tileIndex);

				TilesInfo info = (TilesInfo) offsetToInfo[offset];
				// A missing bank gives null. Reading Tiles may load the bank from its file.
				return info == null? null : info.Tiles;
			} // lock
		} // GetTiles(int tile)
		#endregion GetTiles(int tile)

		#region GetTiles(Baltie2DTile tile)
		/// <summary>
		/// Gets the tiles instance where the specified tile resides.
		/// </summary>
		/// <param name="tile">Number of tile to map.</param>
		/// <returns>The bank containing the specified tile, or
		/// <c>null</c> if there is none.</returns>
		public Baltie2DImageTiles GetTiles(Baltie2DTile tile)
		{
			// The tile's BankIndex is treated as the overall tile number and goes through the same
			// mapping.
			return GetTiles(tile.BankIndex);
		} // GetTiles(Baltie2DTile tile)
		#endregion GetTiles(Baltie2DTile tile)

		#region GetTilesBitmap(int tile, int tileCountX, int tileCountY)

		#region Overload base
		/// <summary>
		/// Gets a bitmap of the specified tile.
		/// </summary>
		/// <param name="tile">Number of tile to retrieve.</param>
		/// <param name="tileCountX">Width of the returned <see cref="Bitmap"
		/// /> in tiles.</param>
		/// <param name="tileCountY">Height of the returned <see cref="Bitmap"
		/// /> in tiles.</param>
		/// <returns>A bitmap presenting the tiles in the specified
		/// rectangle.</returns>
		/// <remarks>
		/// <para>Overloaded.</para>
		/// <para>Calls through to <see cref="GetTilesBitmap(int,int,int,TransparencySettings)"/>
		/// implicitly passing <see cref="TransparencySettings.NoTransparency"
		/// /> as <c>transparencySettings</c>.</para>
		/// </remarks>
		public Bitmap GetTilesBitmap([DefaultValue(1)][XUtility.LiteralType("Tile")]
			int tile, [DefaultValue(1)] int tileCountX,
			[DefaultValue(1)] int tileCountY)
		{
			// No transparency is the default, so these overloads return the bank's pixels
			// unchanged.
			return GetTilesBitmap(tile, tileCountX, tileCountY,
				TransparencySettings.NoTransparency);
		} // GetTilesBitmap(int tile, int tileCountX, int tileCountY)
		#endregion Overload base

		#region Overload full
		/// <summary>
		/// Gets a bitmap of the specified tile with selected transparency
		/// settings.
		/// </summary>
		/// <param name="tile">Number of tile to retrieve.</param>
		/// <param name="tileCountX">Width of the returned <see cref="Bitmap"
		/// /> in tiles.</param>
		/// <param name="tileCountY">Height of the returned <see cref="Bitmap"
		/// /> in tiles.</param>
		/// <param name="transparencySettings">Specifies the type of
		/// transparency.</param>
		/// <returns>A bitmap presenting the tiles in the specified
		/// rectangle. If no bank holds the tile, a black bitmap is
		/// returned.</returns>
		/// <remarks>
		/// <para>This is an overloaded version.</para>
		/// <para>If the transparent color of <paramref
		/// name="transparencySettings"/> is not empty, the bitmap is made
		/// transparent with that color, unless the tile is itself transparent
		/// and the override mode is off.</para>
		/// </remarks>
		public Bitmap GetTilesBitmap([DefaultValue(1)]
			[XUtility.LiteralType("Tile")] int tile, [DefaultValue(1)] int tileCountX,
			[DefaultValue(1)] int tileCountY, TransparencySettings
			transparencySettings)
		{
			// Counts of zero or less are raised to 1, so the result is always at least one tile in
			// size.
			if ( tileCountX <= 0 )
				tileCountX = 1;
			if ( tileCountY <= 0 )
				tileCountY = 1;

			lock ( SyncRoot ) {
				int offset;
				int tileIndex;
				Load();
				MapFunc(tile, out offset, out tileIndex);
				Load();

				// A tile number with no bank gives a black placeholder rather than null, so
				// callers can always use the result.
				TilesInfo info = (TilesInfo) offsetToInfo[offset];
				if ( info == null ) {
					// The placeholder uses a fixed size of 39 by 29 pixels per tile. For a 2 by 3
					// request that is 78 by 87 pixels.
					Bitmap retVal = new Bitmap(
                        39 * tileCountX,
                        29 * tileCountY);
					// A new Bitmap starts transparent, so it is cleared to give a solid black
					// image.
					using ( Graphics g = Graphics.FromImage(retVal) )
                        g.Clear(Color.Black);
					return retVal;
				}
				// The block starts at tileIndex inside the one bank found. Tiles in neighbouring
				// banks are not reached.
				Bitmap bitmap = info.Tiles.GetTilesBitmap(tileIndex,
					tileCountX, tileCountY);

				Color transColor =
					transparencySettings.TransparentColor;
				// An empty colour means no transparency is applied.
				if ( !transColor.IsEmpty ) {
					// The tile itself is looked up to learn whether it is already transparent.
					// Numbers 0 and below give the sentinel tiles.
					Baltie2DTile t = this[tile];
					// A tile that is already transparent keeps its own transparency, unless
					// OverrideMode forces the colour.
					if ( transparencySettings.OverrideMode || t == null ||
						!t.IsTransparent )
						bitmap.MakeTransparent(transColor);
				}

				return bitmap;
			} // lock
		} // GetTilesBitmap(int tile, int tileCountX, int tileCountY,...
		#endregion Overload full
		#endregion GetTilesBitmap(int tile, int tileCountX, int tileCountY)

		#region GetTilesBitmap(int tile)

		#region Overload base
		/// <summary>
		/// Gets a bitmap of the specified tile.
		/// </summary>
		/// <param name="tile">Number of tile to retrieve.</param>
		/// <returns>A bitmap presenting the tile.</returns>
		/// <remarks>
		/// <para>Overloaded.</para>
		/// <para>Calls through to <see cref="GetTilesBitmap(int,int,int)"
		/// /> as if calling <c>GetTilesBitmap(<paramref name="tile"/>, 1,
		/// 1)</c>.</para>
		/// </remarks>
		public Bitmap GetTilesBitmap([DefaultValue(1)]
			[XUtility.LiteralType("Tile")] int tile)
		{
			// A single tile with no transparency, the same as the call with counts of 1 and 1.
			return GetTilesBitmap(tile, 1, 1);
		} // GetTilesBitmap(int tile)
		#endregion Overload base

		#region Overload xtra
		/// <summary>
		/// Gets a bitmap of the specified tile with the specified transparency
		/// settings.
		/// </summary>
		/// <param name="tile">Number of tile to retrieve.</param>
		/// <param name="transparencySettings">Determines the transparency
		/// color.</param>
		/// <returns>A bitmap presenting the tile.</returns>
		/// <remarks>
		/// <para>This is an overloaded version.</para>
		/// <para>Calls through to <see
		/// cref="GetTilesBitmap(int,int,int,TransparencySettings)"/> with a
		/// single tile.</para>
		/// </remarks>
		public Bitmap GetTilesBitmap([DefaultValue(1)]
			[XUtility.LiteralType("Tile")] int tile,
			TransparencySettings transparencySettings)
		{
			// Count values are fixed at one tile each way.
			return GetTilesBitmap(tile, 1, 1, transparencySettings);
		} // GetTilesBitmap(int tile, TransparencySettings transparencySettings)
		#endregion Overload xtra
		#endregion GetTilesBitmap(int tile)

		#region GetTilesBitmap(Baltie2DTile tile, int tileCountX, int tileCountY)

		#region Overload base
		/// <summary>
		/// Gets a bitmap of the tile where the specified tile resides.
		/// </summary>
		/// <param name="tile">The tile to retrieve.</param>
		/// <param name="tileCountX">Width of the tile image in tiles.</param>
		/// <param name="tileCountY">Height of the tile image in tiles.</param>
		/// <returns>A bitmap presenting the tiles.</returns>
		/// <remarks>
		/// <para>This is an overloaded version.</para>
		/// <para>Maps <paramref name="tile"/> to its <see
		/// cref="Baltie2DTile.BankIndex"/> and calls through to <see
		/// cref="GetTilesBitmap(int,int,int)"/>.</para>
		/// </remarks>
		public Bitmap GetTilesBitmap(Baltie2DTile tile,
			[DefaultValue(1)] int tileCountX,
			[DefaultValue(1)] int tileCountY)
		{
			// This overload reads tile.BankIndex, so a null tile throws NullReferenceException,
			// not ArgumentNullException.
			return GetTilesBitmap(tile.BankIndex, tileCountX, tileCountY);
		} // GetTilesBitmap(Baltie2DTile tile, int tileCountX, int tileCountY)
		#endregion Overload base

		#region Overload full
		/// <summary>
		/// Gets a bitmap of the specified tile with selected transparency
		/// settings.
		/// </summary>
		/// <param name="tile">The tile to retrieve.</param>
		/// <param name="tileCountX">Width of the returned <see cref="Bitmap"
		/// /> in tiles.</param>
		/// <param name="tileCountY">Height of the returned <see cref="Bitmap"
		/// /> in tiles.</param>
		/// <param name="transparencySettings">Specifies the type of
		/// transparency.</param>
		/// <returns>A bitmap presenting the tiles in the specified
		/// rectangle.</returns>
		/// <remarks>
		/// <para>This is an overloaded version.</para>
		/// <para>Maps <paramref name="tile"/> to its <see
		/// cref="Baltie2DTile.BankIndex"/> and calls through to <see
		/// cref="GetTilesBitmap(int,int,int,TransparencySettings)"/>.</para>
		/// </remarks>
		public Bitmap GetTilesBitmap(Baltie2DTile tile,
			[DefaultValue(1)] int tileCountX,
			[DefaultValue(1)] int tileCountY,
			TransparencySettings transparencySettings)
		{
			// As above, the tile must not be null.
			return GetTilesBitmap(tile.BankIndex, tileCountX, tileCountY,
				transparencySettings);
		} // GetTilesBitmap(Baltie2DTile tile, int tileCountX, int tileCountY,...
		#endregion Overload full
		#endregion GetTilesBitmap(Baltie2DTile tile, int tileCountX, int tileCountY)

		#region GetTilesBitmap(Baltie2DTile tile)

		#region Overload base
		/// <summary>
		/// Gets a bitmap of the tile where the specified tile resides.
		/// </summary>
		/// <param name="tile">The tile to retrieve.</param>
		/// <returns>A bitmap presenting the tile.</returns>
		/// <remarks>
		/// <para>Overloaded.</para>
		/// <para>Calls through to <see cref="GetTilesBitmap(Baltie2DTile,int,int)"
		/// /> as if calling <c>GetTilesBitmap(<paramref name="tile"/>, 1,
		/// 1)</c>.</para>
		/// </remarks>
		[XUtility.DefaultMethod]
		public Bitmap GetTilesBitmap([XUtility.LiteralType("Tile")]
			[DefaultValue(1)] Baltie2DTile tile)
		{
			// This is marked as the default method and forwards with one tile each way.
			return GetTilesBitmap(tile, 1, 1);
		} // GetTilesBitmap(Baltie2DTile tile)
		#endregion Overload base

		#region Overload xtra
		/// <summary>
		/// Gets a bitmap of the specified tile with the specified transparency
		/// settings.
		/// </summary>
		/// <param name="tile">The tile to retrieve.</param>
		/// <param name="transparencySettings">Determines the transparency
		/// color.</param>
		/// <returns>A bitmap presenting the tile.</returns>
		/// <remarks>
		/// <para>This is an overloaded version.</para>
		/// <para>Calls through to <see
		/// cref="GetTilesBitmap(Baltie2DTile,int,int,TransparencySettings)"/>
		/// with a single tile.</para>
		/// </remarks>
		public Bitmap GetTilesBitmap([XUtility.LiteralType("Tile")]
			[DefaultValue(1)] Baltie2DTile tile,
			TransparencySettings transparencySettings)
		{
			// The transparency settings are forwarded unchanged.
			return GetTilesBitmap(tile, 1, 1, transparencySettings);
		} // GetTilesBitmap(Baltie2DTile tile, TransparencySettings transparencySettings)
		#endregion Overload xtra
		#endregion GetTilesBitmap(Baltie2DTile tile)

		#region SetTilesBitmap(Bitmap bitmap, int tile, int tileCountX, int tileCountY)

		#region Overload default
		/// <summary>
		/// Sets a bitmap for the specified tile indicated by offset.
		/// </summary>
		/// <param name="tile">Number of tile to update.</param>
		/// <param name="tileCountX">Width of the tile in tiles.</param>
		/// <param name="tileCountY">Height of the tile in tiles.</param>
		/// <param name="bitmap">The <see cref="Bitmap"/> to set.</param>
		/// <exception cref="ArgumentNullException">If the
		/// <paramref name="bitmap"/> is <see langword="null"/>.
		/// </exception>
		/// <remarks>
		/// <para>Overloaded.</para>
		/// <para>If no bank exists for the tile, a new local bank is
		/// created.</para>
		/// </remarks>
		public void SetTilesBitmap(Bitmap bitmap, [XUtility.LiteralType("Tile")]
			[DefaultValue(1)] int tile, [DefaultValue(1)] int tileCountX,
			[DefaultValue(1)] int tileCountY)
		{
			// The bitmap is checked before locking, so a null argument never takes the lock or
			// loads the bank.
			if ( bitmap == null )
				throw new ArgumentNullException("bitmap");

			// Counts are adjusted the same way as in GetTilesBitmap.
			if ( tileCountX <= 0 )
				tileCountX = 1;
			if ( tileCountY <= 0 )
				tileCountY = 1;

			lock ( SyncRoot ) {
				int offset;
				int tileIndex;
				Load();
				MapFunc(tile, out offset, out tileIndex);
				Load();

				// Writing to a number whose bank has no mapping creates a new local bank at that
				// offset. For tile 4321 that bank starts at 4000.
				TilesInfo info = (TilesInfo) offsetToInfo[offset];
				Baltie2DImageTiles tiles;
				if ( info == null )
					tiles = CreateNewTiles(offset, true);
				else
					tiles = info.Tiles;

				// The pixels are written into the bank's in-memory image. No file is saved here.
				tiles.SetTilesBitmap(bitmap, tileIndex, tileCountX, tileCountY);

				// Only the target folder is created here, so a later save can write the file. A
				// failure shows a message box, but the bitmap change is kept.
				try {
					string fileName =
						tiles.GetBankDefaultFileName(true);
					string dir = Path.GetDirectoryName(fileName);
					if ( dir != null && dir.Length != 0 )
						Directory.CreateDirectory(dir);
				} catch ( MELMEREN.XUtility.XThreadAbortException ) {
					throw;
				} catch ( ThreadAbortException ) {
					throw;
				} catch ( ThreadInterruptedException ) {
					throw;
				} catch ( Exception ex ) {
					// The full error goes to the trace output and only the message is shown to the
					// user. This runs on the calling thread while SyncRoot is held.
					System.Diagnostics.Trace.WriteLine(ex.ToString());
					System.Windows.Forms.MessageBox.Show(ex.Message, "Error",
						System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
				}
			} // lock
		} // SetTilesBitmap(Bitmap bitmap, int tile, int tileCountX, int tileCountY)
		#endregion Overload default

		#region Overload alt
		/// <summary>
		/// Sets a bitmap for the specified tile indicated by offset.
		/// </summary>
		/// <param name="tile">Number of tile to update.</param>
		/// <param name="bitmap">The <see cref="Bitmap"/> to set.</param>
		/// <remarks>
		/// <para>Overloaded.</para>
		/// <para>Calls through to <see cref="SetTilesBitmap(Bitmap,int,int,int)"
		/// /> as if calling <c>SetTilesBitmap(<paramref name="bitmap"/>,
		/// <paramref name="tile"/>,#, #)</c>, where <c>#</c> is one tile wide
		/// and one tile high.</para>
		/// </remarks>
		/// <exception cref="ArgumentNullException">If the
		/// <paramref name="bitmap"/> is <see langword="null"/>.
		/// </exception>
		public void SetTilesBitmap(Bitmap bitmap,
			[XUtility.LiteralType("Tile")] [DefaultValue(1)] int tile)
		{
			// The null check is repeated here, so the error names this overload's argument.
			if ( bitmap == null )
				throw new ArgumentNullException("bitmap");
			// A single tile is written.
			SetTilesBitmap(bitmap, tile, 1, 1);
		} // SetTilesBitmap(Bitmap bitmap, int tile)
		#endregion Overload alt
		#endregion SetTilesBitmap(Bitmap bitmap, int tile, int tileCountX, int tileCountY)

		#region SetTilesBitmap(Bitmap bitmap, Baltie2DTile tile, int tileCountX, int tileCountY)

		#region Overload default
		/// <summary>
		/// Sets a bitmap for the specified tile indicated by offset.
		/// </summary>
		/// <param name="tile">Number of tile to update.</param>
		/// <param name="tileCountX">Width of the tile in tiles.</param>
		/// <param name="tileCountY">Height of the tile in tiles.</param>
		/// <param name="bitmap">The <see cref="Bitmap"/> to set.</param>
		/// <exception cref="ArgumentNullException">If the
		/// <paramref name="bitmap"/> is <see langword="null"/>.
		/// </exception>
		/// <remarks>
		/// <para>Overloaded.</para>
		/// <para>Maps <paramref name="tile"/> to its <see
		/// cref="Baltie2DTile.BankIndex"/> integer representative and maps
		/// <paramref name="bitmap"/> and that on through to the <see
		/// cref="Bitmap"/>, <see cref="Int32"/>, <see cref="Int32"/>, <see
		/// cref="Int32"/> overload implementation of <see
		/// cref="SetTilesBitmap(Bitmap,int,int,int)"/>.</para>
		/// </remarks>
		public void SetTilesBitmap(Bitmap bitmap, Baltie2DTile tile,
			[DefaultValue(1)] int tileCountX, [DefaultValue(1)] int tileCountY)
		{
			// The bitmap is checked before reading tile.BankIndex, so a null bitmap is reported
			// first.
			if ( bitmap == null )
				throw new ArgumentNullException("bitmap");
			// The tile's BankIndex serves as the tile number.
			SetTilesBitmap(bitmap, tile.BankIndex, tileCountX, tileCountY);
		} // SetTilesBitmap(Bitmap bitmap, Baltie2DTile tile, int tileCountX, int tileCountY)
		#endregion Overload default

		#region Overload base
		/// <summary>
		/// Sets a bitmap for the specified tile.
		/// </summary>
		/// <param name="tile">Specifies the tile to set.</param>
		/// <param name="bitmap">The <see cref="Bitmap"/> to set.</param>
		/// <remarks>
		/// <para>Overloaded.</para>
		/// <para>Calls through to <see cref="SetTilesBitmap(Bitmap,Baltie2DTile,int,int)"
		/// /> as if calling <c>SetTilesBitmap(<paramref name="bitmap"/>,
		/// <paramref name="tile"/>,#, #)</c>, where <c>#</c> is one tile wide
		/// and one tile high.</para>
		/// </remarks>
		/// <exception cref="ArgumentNullException">If the
		/// <paramref name="bitmap"/> is <see langword="null"/>.
		/// </exception>
		public void SetTilesBitmap(Bitmap bitmap, Baltie2DTile tile)
		{
			// Checked before the tile is used.
			if ( bitmap == null )
				throw new ArgumentNullException("bitmap");
			// A single tile is written.
			SetTilesBitmap(bitmap, tile, 1, 1);
		} // SetTilesBitmap(Bitmap bitmap, Baltie2DTile tile)
		#endregion Overload base
		#endregion SetTilesBitmap(Bitmap bitmap, Baltie2DTile tile, int tileCountX, int tileCountY)

		#region GetTilesOffset(Baltie2DTiles tiles)
		/// <summary>
		/// Gets the offset of the specified tile.
		/// </summary>
		/// <param name="tiles">The tiles.</param>
		/// <returns>The associated offset, or <c>-1</c> if unknown.</returns>
		/// <remarks>
		/// <para>This method modifies the state of the bank by loading its
		/// details if it wasn't loaded already.</para>
		/// </remarks>
		public int GetTilesOffset(Baltie2DTiles tiles)
		{
			lock ( SyncRoot ) {
				// This triggers a full load if the bank is not yet loaded.
				Load();
				// Only image tiles can be keys in tilesToInfo. Any other kind, or null, gives -1.
				if ( !(tiles is Baltie2DImageTiles) )
					return -1;

				// Only banks that have been loaded are in tilesToInfo. A bank that was never
				// loaded gives -1.
				TilesInfo info = (TilesInfo) tilesToInfo[tiles];
				return info == null? -1 : info.Offset;
			} // lock
		} // GetTilesOffset(Baltie2DTiles tiles)
		#endregion GetTilesOffset(Baltie2DTiles tiles)
		#endregion Indexer methods

		#region Static properties
		#region Instance property
		/// <summary>
		/// Gets the instance, lazily initialized.
		/// </summary>
		public static Baltie2DTilesBank Instance
		{
			get
			{
				// The type lock makes creating the instance happen once. The first Load runs
				// inside the type lock and then takes SyncRoot.
				lock ( typeof(Baltie2DTilesBank) ) {
					if ( instance == null ) {
						// Creating the instance subscribes to the locator events, which unload the
						// bank when the project or user folders change.
						instance = new Baltie2DTilesBank();
						instance.Load();
					}
					return instance;
				} // lock
			} // get
		} // Instance property
		#endregion Instance property

		#region IsBankLoaded property
		/// <summary>
		/// Gets whether the instance is loaded.
		/// </summary>
		/// <seealso cref="Load()"/>
		public static bool IsBankLoaded
		{
			get
			{
				// This is read under the type lock without creating the instance. The answer is
				// false before the first access to Instance.
				lock ( typeof(Baltie2DTilesBank) ) {
					if ( instance == null )
						return false;
					return instance.loaded;
				} // lock
			} // get
		} // IsBankLoaded property
		#endregion IsBankLoaded property

		#region SuspendWatcher property
		/// <summary>
		/// Used internally to temporarily suspend the <see
		/// cref="FileSystemWatcher"/> instances.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static bool SuspendWatcher
		{
			// These accessors take no lock. The flag is read by watcher callbacks on other
			// threads.
			get { return suspendWatcher; }
			set { suspendWatcher = value; }
		} // SuspendWatcher property
		#endregion SuspendWatcher property

		#region TrackChanges property
		/// <summary>
		/// Gets or sets whether to automatically reload the bank when any
		/// underlying tiles file changes.
		/// </summary>
		/// <seealso cref="Load()"/>
		public static bool TrackChanges
		{
			get
			{
				lock ( typeof(Baltie2DTilesBank) ) {
					return trackChanges;
				} // lock
			} // get

			set
			{
				// Locks are taken type first and then the instance, the same order Instance uses
				// when it calls Load.
				lock ( typeof(Baltie2DTilesBank) ) {
					if ( trackChanges != value ) {
						// The new value also applies to folders that future loads add.
						trackChanges = value;
						if ( IsBankLoaded ) {
							lock ( instance ) {
								// This is checked again under the instance lock, because an unload
								// may have disposed the directories in between.
								if ( IsBankLoaded ) {
									for ( int i = 0; i <
										instance.directories.Count; ++i )
										instance.directories[i].Watch
											= trackChanges;
								}
							} // lock
						}
					}
				} // lock
			} // set
		} // TrackChanges property
		#endregion TrackChanges property
		#endregion Static properties

		#region Static methods
		#region GetInstance()
		/// <summary>
		/// Gets the instance.
		/// </summary>
		[Obsolete("Use MELMEREN.Baltie2D.Baltie2DTilesBank.Instance.")]
		public static Baltie2DTilesBank GetInstance()
		{
			// This returns the same lazily created instance.
			return Instance;
		} // GetInstance()
		#endregion GetInstance()
		#endregion Static methods

		#region Instance methods
		#region GetTiles()
		/// <summary>
		/// Gets the <see cref="Baltie2DImageTiles"/> instances currently
		/// installed.
		/// </summary>
		/// <returns>The <see cref="Baltie2DImageTiles"/> instances currently
		/// installed.</returns>
		/// <remarks>
		/// <para>The returned array is sorted by bank offset.</para>
		/// </remarks>
		public Baltie2DImageTiles[] GetTiles()
		{
			lock ( SyncRoot ) {
				Load();

				// All mapped banks are included, and reading Tiles here loads each one not yet
				// loaded.
				ICollection infos = offsetToInfo.Values;
				Baltie2DImageTiles[] retVal = new
					Baltie2DImageTiles[infos.Count];

				int index = 0;
				foreach ( TilesInfo info in infos )
					retVal[index++] = info.Tiles;

				// The comparer calls GetTilesOffset, which locks SyncRoot again. That is allowed
				// because the lock is re-entrant on the same thread.
				Array.Sort(retVal, new TilesOffsetComparer(this));
				return retVal;
			} // lock
		} // GetTiles()
		#endregion GetTiles()
		#endregion Instance methods

		#region Events
		#region ModifiedChanged event
		/// <summary>
		/// Called when the tiles have been modified.
		/// </summary>
		public event ModifiedChangedHandler ModifiedChanged;

		#region OnModifiedChanged(EventArgs e)
		/// <summary>
		/// Invokes the <see cref="ModifiedChanged"/> event.
		/// </summary>
		/// <param name="e">See <see cref="EventArgs"/>.</param>
		private void OnModifiedChanged(EventArgs e)
		{
			// The event is raised by the thread that changed IsModified, while SyncRoot is held.
			if ( ModifiedChanged != null )
				ModifiedChanged(this, e);
		} // OnModifiedChanged(EventArgs e)
		#endregion OnModifiedChanged(EventArgs e)
		#endregion ModifiedChanged event

		#region BankLoaded event
		/// <summary>
		/// Occurs when the tiles bank is loaded.
		/// </summary>
		public event EventHandler BankLoaded;
		#endregion BankLoaded event

		#region BankUnloaded event
		/// <summary>
		/// Occurs when the tiles bank is unloaded.
		/// </summary>
		public event EventHandler BankUnloaded;
		#endregion BankUnloaded event
		#endregion Events

		#region IsModified property
		/// <summary>
		/// Determines whether any tile has been modified.
		/// </summary>
		/// <remarks>
		/// <para>Setting this property does not change the modification state
		/// of any tiles; if the value changes, it triggers the notification
		/// event that this bank has been modified.</para>
		/// <para>Only already loaded tiles are reported as modified. Tiles
		/// whose information is not yet loaded are not reported as modified,
		/// even if the tiles file is.</para>
		/// </remarks>
		public bool IsModified
		{
			get
			{
				// This is read without a lock.
				return isModified;
			} // get

			set
			{
				lock ( SyncRoot ) {
					// The event is raised only when the value changes, so repeated edits notify
					// once.
					if ( isModified != value ) {
						isModified = value;
						OnModifiedChanged(EventArgs.Empty);
					} // if isModified
				} // lock
			} // set
		} // IsModified property

		/// <summary>
		/// Whether any of the underlying tiles is modified.
		/// </summary>
		private bool isModified;
		#endregion IsModified property

		#region TilesModifiedChanged(object sender, EventArgs e)
		/// <summary>
		/// Triggered when any underlying tiles are modified.
		/// </summary>
		private void TilesModifiedChanged(object sender, EventArgs e)
		{
			// One modified bank is enough to mark the whole bank modified, with no scan needed.
			if ( ((Baltie2DTiles) sender).IsModified ) {
				IsModified = true;
				return;
			}
			// When a bank becomes clean, all loaded banks are scanned. The flag clears only if
			// none is still modified.
			bool isMod = false;
			// Only loaded banks are checked, so this scan never loads a file.
			foreach ( TilesInfo info in offsetToInfo.Values )
				if ( info.Loaded && info.Tiles.IsModified ) {
					isMod = true;
					break;
				}
			IsModified = isMod;
		} // TilesModifiedChanged()
		#endregion TilesModifiedChanged(object sender, EventArgs e)

		#region AddTiles(int offset, bool local, Baltie2DImageTiles tiles)
		/// <summary>
		/// Adds a custom tile bitmap as a tile bank at the specified offset.
		/// </summary>
		/// <param name="offset">The new bank's starting number (inclusive).
		/// </param>
		/// <param name="local">Whether to locate tiles file near to application
		/// executable or project file.</param>
		/// <param name="tiles">The custom tile bitmap to add.</param>
		/// <exception cref="ArgumentNullException">If <paramref name="tiles"/>
		/// is <c>null</c>.</exception>
		public void AddTiles(int offset, bool local, Baltie2DImageTiles tiles)
		{
			if ( tiles == null )
				throw new ArgumentNullException("tiles");

			// The file name follows the offset. For offset 7000 it uses bank 7's suffix, in the
			// user or local folder.
			tiles.FileName = GetDefaultTilesFileName(offset, local);
			// Any bank already at this offset is replaced. This does not take SyncRoot itself.
			MapTiles(tiles, offset);
		} // AddTiles(int offset, bool local, Baltie2DImageTiles tiles)
		#endregion AddTiles(int offset, bool local, Baltie2DImageTiles tiles)

		#region CreateNewTiles(int offset, bool local, int countX, int countY, int tileWidth, int tileHeight, bool tileSpacing)
		/// <summary>
		/// Creates a new tile bank and adds it to this bank at the specified
		/// offset. Ensures that <see cref="Load"/> has been called.
		/// </summary>
		/// <param name="offset">The new bank's starting number (inclusive).
		/// </param>
		/// <param name="local">Whether to locate tiles file near to application
		/// executable or project file.</param>
		/// <param name="countX">The width of the new image in tiles.</param>
		/// <param name="countY">The height of the new image in tiles.</param>
		/// <param name="tileWidth">The width of tiles in pixels.</param>
		/// <param name="tileHeight">The height of tiles in pixels.</param>
		/// <param name="tileSpacing">Specifies the tile spacing.</param>
		/// <returns>A new tile bank.</returns>
		/// <remarks>
		/// <para>The new tile bank is seated at the given offset, which means
		/// that the file name is updated to match.</para>
		/// </remarks>
		public Baltie2DImageTiles CreateNewTiles(int offset, bool local,
			int countX, int countY, int tileWidth, int tileHeight,
			bool tileSpacing)
		{
			// Load must come first. If it ran after the new bank was mapped, a first Load would
			// rebuild the map and drop the new bank.
			Load();
			Baltie2DImageTiles retVal = new Baltie2DImageTiles(countX, countY,
				tileWidth, tileHeight, tileSpacing);
			// The new bank becomes the one mapped at this offset, replacing any existing one.
			AddTiles(offset, local, retVal);
			return retVal;
		} // CreateNewTiles(int offset, bool local, int countX, int countY, int tileWidth, int tileHeight, bool tileSpacing)
		#endregion CreateNewTiles(int offset, bool local, int countX, int countY, int tileWidth, int tileHeight, bool tileSpacing)

		#region CreateNewTiles(int offset, bool local)
		/// <summary>
		/// Creates a new tile bank with default settings and adds it to this
		/// bank at the specified offset. Ensures that <see cref="Load"/> has
		/// been called.
		/// </summary>
		/// <param name="offset">The new bank's starting number (inclusive).
		/// </param>
		/// <param name="local">Whether to locate tiles file near to application
		/// executable or project file.</param>
		/// <returns>A new tile bank.</returns>
		/// <remarks>
		/// <para>The new tile bank is seated at the given offset, which means
		/// that the file name is updated to match.</para>
		/// </remarks>
		public Baltie2DImageTiles CreateNewTiles(int offset, bool local)
		{
			// Load runs first here for the same reason as in the other overload.
			Load();
			Baltie2DImageTiles retVal = new Baltie2DImageTiles();
			AddTiles(offset, local, retVal);
			return retVal;
		} // CreateNewTiles(int offset, bool local)
		#endregion CreateNewTiles(int offset, bool local)

		#region XFileResourceLocator_ProjectFolderChanged(object sender, EventArgs e)
		/// <summary>
		/// Triggered when the project folder, project name or user folders
		/// change.
		/// </summary>
		private void XFileResourceLocator_ProjectFolderChanged(object sender,
			EventArgs e)
		{
			// Changing the project or user folders changes which folders are searched. Unloading
			// makes the next access search again.
			Unload();
		} // XFileResourceLocator_ProjectFolderChanged(object sender, EventArgs e)
		#endregion XFileResourceLocator_ProjectFolderChanged(object sender, EventArgs e)

		#region TilesInfo private inner class
		/// <summary>
		/// Holds information about a tiles bank file.
		/// </summary>
		private class TilesInfo
		{
			#region Events
			#region LoadTiles event
			/// <summary>
			/// Called when loading the tiles.
			/// </summary>
			public event EventHandler LoadTiles;

			#region DoLoadTiles()
			/// <summary>
			/// Called when loading the tiles.
			/// </summary>
			protected virtual void DoLoadTiles()
			{
				//
				// Make sure we return something.
				//
				try {
					// If the file cannot be read, an empty bank is used instead, so Tiles never
					// returns null.
					tiles = new Baltie2DImageTiles(fileName);
				} catch ( Exception ex ) {
					// The error is only reported, so a corrupt tile file does not stop the caller.
					XUtility.ErrorReportingLogger.ReportNonfatalException(ex);
					tiles = new Baltie2DImageTiles();
				}
			} // DoLoadTiles()
			#endregion DoLoadTiles()
			#endregion LoadTiles event
			#endregion Events

			#region Constructor
			/// <summary>
			/// Initializes a new <see cref="TilesInfo"/> instance which
			/// is already loaded.
			/// </summary>
			/// <param name="tiles">Already loaded tiles.</param>
			/// <param name="offset">The offset of the tiles.</param>
			/// <param name="old">Whether it is an old format file.</param>
			public TilesInfo(Baltie2DImageTiles tiles, int offset,
				bool old)
			{
				// An info built this way has no file name, so watcher events never match it.
				this.fileName = null;
				this.tiles = tiles;
				this.offset = offset;
				this.oldFormat = old;
				// The info counts as loaded, so DoLoadTiles and LoadTiles are never run for it.
				this.loaded = true;
			} // TilesInfo(tiles)

			/// <summary>
			/// Initializes a new <see cref="TilesInfo"/> instance which will
			/// load <see cref="Baltie2DImageTiles"/> from the specified
			/// file.
			/// </summary>
			/// <param name="fileName">The tiles file to load.</param>
			/// <param name="offset">The offset of the tiles.</param>
			/// <param name="old">Whether it is an old format file.</param>
			public TilesInfo(String fileName, int offset, bool old)
			{
				this.fileName = fileName;
				this.offset = offset;
				this.oldFormat = old;
				// The file is read the first time Tiles is accessed.
				this.loaded = false;
			} // TilesInfo(fileName)
			#endregion Constructor

			#region Properties
			#region FileName property
			/// <summary>
			/// The tile file name.
			/// </summary>
			public String FileName
			{
				get { return fileName; }
			} // FileName property

			/// <summary>
			/// The tiles file name, or <see langword="null"/> if the tiles
			/// were not loaded from a file by this instance.
			/// </summary>
			protected string fileName;
			#endregion FileName property

			#region Offset property
			/// <summary>
			/// The associated offset.
			/// </summary>
			public int Offset
			{
				get { return offset; }
			} // Offset property

			/// <summary>
			/// The associated offset.
			/// </summary>
			protected int offset;
			#endregion Offset property

			#region OldFormat property
			/// <summary>
			/// Whether the tiles file is in the old bank format.
			/// </summary>
			public bool OldFormat
			{
				get { return oldFormat; }
			} // OldFormat property

			/// <summary>
			/// Give this field a value to specify whether <see cref="fileName"
			/// /> denotes an old format file.
			/// </summary>
			protected bool oldFormat;
			#endregion OldFormat property

			#region Loaded property
			/// <summary>
			/// Whether <see cref="Tiles"/> has been initialized yet.
			/// </summary>
			public bool Loaded
			{
				get { return loaded; }
			} // Loaded property

			/// <summary>
			/// <c>True</c> if the tiles have been loaded/set.
			/// </summary>
			protected bool loaded;
			#endregion Loaded property

			#region Tiles property
			/// <summary>
			/// Gets the tiles, loading it as necessary.
			/// </summary>
			public Baltie2DImageTiles Tiles
			{
				get
				{
					if ( !loaded ) {
						try {
							// The flag is set before loading, so if loading fails or comes back
							// through Tiles, no second load is started.
							loaded = true;
							DoLoadTiles();
						} catch ( MELMEREN.XUtility.XThreadAbortException ) {
							// Thread aborts and interrupts are passed on rather than turned into
							// an empty bank.
							throw;
						} catch ( ThreadAbortException ) {
							throw;
						} catch ( ThreadInterruptedException ) {
							throw;
						} catch ( Exception ex ) {
							//
							// We're stuck in the middle of something else,
							// so outputting MessageBox instances is bad!!
							//
							XUtility.ErrorReportingLogger.
								ReportNonfatalException(ex);
							// create some tiles for error purposes
							tiles = new Baltie2DImageTiles();
						}
						// LoadTiles is raised even after a failed load, so the bank still
						// registers the empty replacement tiles.
						if ( LoadTiles != null )
							LoadTiles(this, EventArgs.Empty);
					}
					return tiles;
				} // get
			} // Tiles property

			/// <summary>
			/// The tiles.
			/// </summary>
			protected Baltie2DImageTiles tiles;
			#endregion Tiles property
			#endregion Properties
		} // TilesInfo class
		#endregion TilesInfo private inner class

		#region DefaultTilesInfo private inner class
		/// <summary>
		/// Loads default tiles from resource area.
		/// </summary>
		private class DefaultTilesInfo : TilesInfo
		{
			#region Non-public methods
			/// <summary>
			/// Loads default tiles from resource area.
			/// </summary>
			protected override void DoLoadTiles()
			{
				// The built-in tiles are marked as a system bank, read-only and default.
				tiles = Baltie2DTiles.GetDefaultTiles();
				tiles.IsSystemBank = true;
				tiles.readOnly = true;
				tiles.isDefaultBank = true;
			} // DoLoadTiles()
			#endregion Non-public methods

			#region Contructor
			/// <summary>
			/// Initializes a new <see cref="DefaultTilesInfo"/> instance, which
			/// will lazily initialize its tiles.
			/// </summary>
			public DefaultTilesInfo(int offset, bool old)
				: base((string) null, offset, old)
			{
			}
			#endregion Contructor
		} // DefaultTilesInfo class
		#endregion DefaultTilesInfo private inner class

		#region TileDirectoryInfo internal class
		/// <summary>
		/// Links one tile folder to the bank and optionally watches it, so file changes can trigger
		/// a reload.
		/// </summary>
		internal class TileDirectoryInfo : IDisposable
		{
			#region FileSystemWatcher-based
			#region HandleEvent(string fileName)
			/// <summary>
			/// Handles the <see cref="FileSystemWatcher"/> event.
			/// </summary>
			private void HandleEvent(string fileName)
			{
				// The bank reference is cleared on Dispose, so late watcher events are dropped.
				if ( bank != null )
					bank.ReportDirectoryChanged(fileName);
			} // HandleEvent(...)
			#endregion HandleEvent(string fileName)

			#region watcher_Renamed(object sender, RenamedEventArgs e)
			/// <summary>
			/// Called when a file is renamed.
			/// </summary>
			private void watcher_Renamed(object sender, RenamedEventArgs e)
			{
				// A rename reports both names, so that renaming a bank file to or from a watched
				// name each triggers a reload.
				HandleEvent(e.OldFullPath);
				HandleEvent(e.FullPath);
			} // watcher_Renamed(object sender, RenamedEventArgs e)
			#endregion watcher_Renamed(object sender, RenamedEventArgs e)

			#region watcher_Changed(object sender, FileSystemEventArgs e)
			/// <summary>
			/// Called when a file is modified.
			/// </summary>
			private void watcher_Changed(object sender, FileSystemEventArgs e)
			{
				HandleEvent(e.FullPath);
			} // watcher_Changed(object sender, FileSystemEventArgs e)
			#endregion watcher_Changed(object sender, FileSystemEventArgs e)

			#region watcher_Created(object sender, FileSystemEventArgs e)
			/// <summary>
			/// Called when a file is created.
			/// </summary>
			private void watcher_Created(object sender, FileSystemEventArgs e)
			{
				HandleEvent(e.FullPath);
			} // watcher_Created(object sender, FileSystemEventArgs e)
			#endregion watcher_Created(object sender, FileSystemEventArgs e)

			#region watcher_Deleted(object sender, FileSystemEventArgs e)
			/// <summary>
			/// Called when a file is deleted.
			/// </summary>
			private void watcher_Deleted(object sender, FileSystemEventArgs e)
			{
				HandleEvent(e.FullPath);
			} // watcher_Deleted(object sender, FileSystemEventArgs e)
			#endregion watcher_Deleted(object sender, FileSystemEventArgs e)
			#endregion FileSystemWatcher-based

			#region Fields
			private FileSystemWatcher watcher;
			private string path;
			private Baltie2DTilesBank bank;
			#endregion Fields

			#region Properties
			#region Path property
			public string Path
			{
				get { return path; }
			} // Path property
			#endregion Path property
			#endregion Properties

			#region Constructor
			/// <summary>
			/// This stores the path and bank, then starts watching when asked. A null path throws
			/// at once.
			/// </summary>
			public TileDirectoryInfo(Baltie2DTilesBank bank, string path, bool watch)
			{
				if ( path == null )
					throw new ArgumentNullException("path");

				this.path = path;
				this.bank = bank;
				// Setting Watch here creates the watcher when watch is true.
				Watch = watch;
			} // TileDirectoryInfo(Baltie2DTilesBank bank, string path, bool watch)
			#endregion Constructor

			#region Dispose()
			public void Dispose()
			{
				// The watcher is stopped before the bank link is cleared.
				Watch = false;
				bank = null;
			} // Dispose()
			#endregion Dispose()

			#region Watch property
			public bool Watch
			{
				get
				{
					// Watching is on exactly when a watcher object exists.
					return (watcher != null);
				} // get

				set
				{
					// Setting the same value again does nothing, so watchers are never doubled or
					// disposed twice.
					if ( value != Watch ) {
						if ( value ) {
							watcher = new FileSystemWatcher(path);
							// All files are watched, and ReportDirectoryChanged decides which ones
							// matter.
							watcher.Filter = "*.*";
							watcher.IncludeSubdirectories = false;
							watcher.Created +=
								new FileSystemEventHandler(watcher_Created);
							watcher.Changed +=
								new FileSystemEventHandler(watcher_Changed);
							watcher.Renamed +=
								new RenamedEventHandler(watcher_Renamed);
							watcher.Deleted +=
								new FileSystemEventHandler(watcher_Deleted);
							// Events are enabled only after all handlers are attached.
							watcher.EnableRaisingEvents = true;
						} else {
							// Events are disabled before the handlers are detached, so none arrive
							// halfway through.
							watcher.EnableRaisingEvents = false;

							watcher.Created -=
								new FileSystemEventHandler(watcher_Created);
							watcher.Changed -=
								new FileSystemEventHandler(watcher_Changed);
							watcher.Renamed -=
								new RenamedEventHandler(watcher_Renamed);
							watcher.Deleted -=
								new FileSystemEventHandler(watcher_Deleted);

							watcher.Dispose();
							watcher = null;
						}
					}
				} // set
			} // Watch property
			#endregion Watch property
		} // TileDirectoryInfo class
		#endregion TileDirectoryInfo internal class

		#region TilesOffsetComparer private nested class
		/// <summary>
		/// Orders banks by their offset in the bank, for GetTiles.
		/// </summary>
		private class TilesOffsetComparer : IComparer
		{
			#region Fields
			private Baltie2DTilesBank bank;
			#endregion Fields

			#region Constructors
			public TilesOffsetComparer(Baltie2DTilesBank bank)
			{
				this.bank = bank;
			}
			#endregion Constructors

			#region IComparer implementation
			int IComparer.Compare(object x, object y)
			{
				return Compare((Baltie2DTiles) x, (Baltie2DTiles) y);
			} // IComparer.Compare(object x, object y)
			#endregion IComparer implementation

			#region Compare(Baltie2DTiles x, Baltie2DTiles y)
			public int Compare(Baltie2DTiles x, Baltie2DTiles y)
            {
                // A bank with an unknown offset sorts as -1.
                return bank.GetTilesOffset(x) - bank.GetTilesOffset(y);
			} // Compare(Baltie2DTiles x, Baltie2DTiles y)
			#endregion Compare(Baltie2DTiles x, Baltie2DTiles y)
		} // TilesOffsetComparer private nested class
		#endregion TilesOffsetComparer private nested class
	} // Baltie2DTilesBank class
	#endregion Class Baltie2DTilesBank
} // MELMEREN.Baltie2D namespace
