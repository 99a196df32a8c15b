using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Globalization;

namespace MELMEREN.GAC
{
  /// <summary>
  /// Collects the directories that hold assemblies and finds assemblies in them.
  /// </summary>
  public class AssemblyLocations : IEnumerable
  {

    /// <summary>An object instance used to track different accesses to the enumerator.</summary>
    internal object enumeratorVersionTag; // used to prevent access to an enumerator after something is added to the collection

    /// <summary>The singleton instance for accessing the frameworks locations, when it is initialized.</summary>
    private static AssemblyLocations instanceFramework;

    /// <summary>The singleton instance for accessing the compact frameworks locations, when it is initialized.</summary>
    private static AssemblyLocations instanceCompactFramework;
    
    /// <summary>Stores all assemblies in a cache indexed by simple name.
    /// Holdes only entries encountered during the current program execution. Initialized with an empty map.</summary>
    private Hashtable assemblyNameCache;
    
    /// <summary>Flags wether the full cache already has been filled with all GAC items.</summary>
    private bool fullCacheDone;

    /// <summary>Holds the simple names whose locations have already been scanned.</summary>
    private readonly Hashtable scannedNames = new Hashtable(StringComparer.InvariantCultureIgnoreCase);
    
    /// <summary>Stores all assemblies in persistant cache indexed by simple name.
    /// Holdes alll assemblies stored in the cache. Initialized with an empty map.</summary>
    private Hashtable persistantAssemblyNameCache;

    /// <summary>Flags wether the persistant chache already has been loaded.</summary>
    private bool cacheLoaded;

    /// <summary>Gets a reference to a object that can be used for sychronization.</summary>
    public object SyncRoot
    {
      get
      {
        return this;
      }
    }

    /// <summary>Contains all locations of assemblies.</summary>
    private readonly StringCollection locations = new StringCollection();

    /// <summary>Constructs a default instance and searches the default locations for
    /// .NET framework assemblies.</summary>
    private AssemblyLocations(bool compactFramework)
    {
      // Timestamp for performance meassurement.
      long before = DateTime.Now.Ticks;

      if (compactFramework)
      {
        // Assambly locations of the Compact Framework.

        AddRegistryPath(                        // Last resort! If nothing else works use SDK dir.
          Registry.LocalMachine,
          @"SOFTWARE\Microsoft\.NETCompactFramework",
          "sdkInstallRoot", 3);
      }
      else
      {
        // Assambly locations of the Framework.

        AddRegistryPath(                        // Framework root installation path.
          Registry.LocalMachine,
          @"SOFTWARE\Microsoft\.NETFramework",
          "InstallRoot", 2);
      
        AddRegistryAssemblyFolders(             // Add known assamblies directories.
          Registry.LocalMachine,
          @"SOFTWARE\Microsoft\.NETFramework\AssemblyFolders", 1);
      
        try
        {
          using (RegistryKey visualStudio = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\VisualStudio"))
          {
            if (visualStudio != null)
            {
              // A subkey that cannot be read ends this loop, so Visual Studio subkeys that come
              // after it are skipped.
              try
              {
                // Read the paths from the assembly subkeys. (VS is the standard dir)
                foreach (string sub in visualStudio.GetSubKeyNames())
                AddRegistryAssemblyFolders (visualStudio, string.Format (CultureInfo.InvariantCulture, @"{0}\AssemblyFolders", sub), 1);
              }
              catch
              {
              }
            }
          }
        }
        catch (System.Security.SecurityException)
        {
        }

        // Mono has no registry entries: its framework folder (where mscorlib lives) and its GAC
        // (gac\Name\Version__Token\Name.dll) are added instead, the framework folder searched first.
        if (Type.GetType("Mono.Runtime") != null)
        {
          string frameworkDir = Path.GetDirectoryName(typeof(object).Assembly.Location);
          AddAssemblyLocation(Path.Combine(Path.GetDirectoryName(frameworkDir), "gac"), 3);
          AddAssemblyLocation(frameworkDir, 1);
        }

        // Added last with unlimited depth, so the program folder and all of its subfolders are
        // searched before any framework folder.
        AddAssemblyLocation(Application.StartupPath, Int32.MaxValue);
      }

      long after = DateTime.Now.Ticks;
    }

    /// <summary>Tests wether the <see cref="InstanceFramework"/> already has been initialized.</summary>
    public static bool InstanceFrameworkInitialized
    {
      get {return instanceFramework != null;}
    }

    /// <summary>Gets the singleton instance for access to the frameworks assembly locations.
    /// Will be created if it is not already there. </summary>
    public static AssemblyLocations InstanceFramework
    {
      get
      {
        // Locking on the type means both singletons are created under one shared lock. The
        // Initialized properties read their fields without that lock.
        lock (typeof (AssemblyLocations))
        {
          if (instanceFramework == null)
          {
            instanceFramework = new AssemblyLocations(false);
          }

          return instanceFramework;
        }
      }
    }

    /// <summary>Tests wether the <see cref="InstanceCompactFramework"/> already has been initialized.</summary>
    public static bool InstanceCompactFrameworkInitialized
    {
      get {return instanceCompactFramework != null;}
    }

    /// <summary>Gets the singleton instance for access to the .NET Compact Frameworks assembly locations.
    /// Will be created if it is not already there. </summary>
    public static AssemblyLocations InstanceCompactFramework
    {
      get
      {
        lock (typeof (AssemblyLocations))
        {
          if (instanceCompactFramework == null)
          {
            instanceCompactFramework = new AssemblyLocations(true);
          }

          return instanceCompactFramework;
        }
      }
    }

    /// <summary>Add a registry path to the locations, as far as it exists.
    /// Subdirectories up to the given <paramref name="depth"/> will be searched also.</summary>
    /// <param name="root">Specifies the root key.</param>
    /// <param name="key">Specifies the access path under the specified <paramref name="root"/>.</param>
    /// <param name="valueName">Specifies the value under <paramref name="key"/> with the actual path.</param>
    /// <param name="depth">Specifies the search depth for subdirectories.</param>
    /// <returns>True if the <paramref name="root"/>/<paramref name="key"/>/<paramref name="valueName"/> exists
    /// as a path that I could read.</returns>
    /// <exception cref="System.ArgumentNullException">If <paramref name="root"/> is a null reference.</exception>
    protected bool AddRegistryPath(RegistryKey root, string key, string valueName, int depth)
    {
      if (root == null)
      {
        throw new ArgumentNullException("root");
      }


      RegistryKey regKey = null;

      try
      {
        regKey = root.OpenSubKey(key);
      }
      catch (System.Security.SecurityException)
      {        
      }

      if (regKey != null)
      {
        try
        {
          object val = regKey.GetValue(valueName);

          if (val == null)
            return false;

          AddAssemblyLocation(val.ToString(), depth);
        }
        catch
        {
          return false;
        }
        finally
        {
          // Closing happens before the return in both the success and the failure case.
          regKey.Close();
        }
        return true;
      }
      else
        return false;
    }

    /// <summary>Adds all existing subkeys of <paramref name="root"/> as assembly locations
    /// to this assembly locations object. Last resolved assembly location will be the most important.</summary>   
    /// <param name="root">Specifies the root key.</param>
    /// <param name="depth">Specifies the search depth for subdirectories.</param>
    /// <returns>True if the current AssemblyLocations was changed otherwise false.</returns>
    /// <exception cref="System.ArgumentNullException">If <paramref name="root"/> is a null reference.</exception>
    protected bool AddRegistryAssemblyFolders (RegistryKey root, int depth)
    {
      if (root == null)
      {
        throw new ArgumentNullException ("root");
      }

      try
      {
        string [] subkeys = null;
        
        try
        {
          subkeys = root.GetSubKeyNames ();      
        }
        catch (System.Security.SecurityException)
        {
          return false;
        }

        foreach (string name in subkeys)
        {
          RegistryKey node = null;
          try
          {
            node = root.OpenSubKey (name);        
          }
          catch (System.Security.SecurityException)
          {
            // A denied subkey stops the remaining subkeys as well. Subkeys that were already added
            // stay added.
            return false;
          }
          
          try
          {            
            // The folder path is taken from the key's unnamed default value.
            object val = node.GetValue (null);

            if (val == null)
              continue;

            AddAssemblyLocation (val.ToString(), depth);
          }
          finally
          {
            // OpenSubKey returns null for a subkey that has vanished; Close then throws, and the
            // outer catch returns false.
            node.Close ();
          }
        }

        return true;
      }
      catch
      {
        return false;
      }
    }

    /// <summary>Adds all subkeys of <paramref name="key"/> in <paramref name="root"/>, as far as it exists,
    /// as an assembly location to this assembly locations object. Last resolved assembly location wil be the most
    /// important.</summary>   
    /// <param name="root">Specifies the root key.</param>
    /// <param name="key">Specifies the access path under the specified <paramref name="root"/>.</param>
    /// <param name="depth">Specifies the search depth for subdirectories.</param>
    /// <returns>True if the current <see cref="AssemblyLocations"/> object was changed
    /// otherwise false.</returns>
    /// <exception cref="System.ArgumentNullException">If <paramref name="root"/> is a null reference.</exception>
    protected bool AddRegistryAssemblyFolders (RegistryKey root, string key, int depth)
    {
      if (root == null)
        throw new ArgumentNullException ("root");

      RegistryKey regKey = null;
      try
      {
        regKey = root.OpenSubKey (key);
      }
      catch (System.Security.SecurityException)
      {
        return false;
      }

      if (regKey != null)
      {
        try
        {
          return AddRegistryAssemblyFolders(regKey, depth);
        }
        catch
        {
          return false;
        }
        finally
        {
          regKey.Close();
        }
      }
      else
        return false;
    }

    /// <summary>Adds a single assembly location to the <see cref="Locations"/>.</summary>
    /// <param name="value">Specifies the assembly location.</param>
    protected void AddLocation(string value)
    {
      // Locations that do not exist are dropped silently, so registry values that point to removed
      // folders do no harm.
      if (Directory.Exists(value) == false)
      {
        return;
      }
      lock (this.SyncRoot)
      {
        if (this.locations.Contains(value) == false)
        {
          // New locations go to the front, so a location added later is searched before earlier
          // ones. This is what makes the last added location the most important.
          this.locations.Insert(0, value);
          // Cached lookups could otherwise miss assemblies in the new location or return one that
          // is now shadowed by it.
          this.ResetCache();
          // Clearing the tag invalidates every enumerator created earlier, because its stored tag
          // no longer matches. The next enumerator that is created sets a new tag.
          this.enumeratorVersionTag = null;
        }
      }
    }

    /// <summary>Adds each subdirectory of a given assambly location path to the
    /// <see cref="Locations"/>.</summary>
    /// <param name="path">Specifies the assembly location path.</param>
    /// <param name="depth">Specifies the depth of the search for subdirectories.</param>
    protected void AddSubdirectories(string path, int depth)
    {
      if (depth <= 0)
      {
        return;
      }
      if (Directory.Exists(path) == false)
      {
        return;
      }
      lock (this.SyncRoot)
      {
        try
        {
          string[] paths = Directory.GetDirectories(path);

          foreach (string sub in paths)
          {
            this.AddLocation(sub);
          }

          // All direct subfolders are added before any deeper ones. Because each add goes to the
          // front, deeper folders end up ahead of their parents in the search order.
          if (depth > 1)
          {
            foreach (string sub in paths)
            {
              this.AddSubdirectories(sub, depth - 1);
            }
          }

        }
        catch (UnauthorizedAccessException)
        {
        }
      }
    }

    /// <summary>Adds a single assembly lcoation path to the
    /// <see cref="Locations"/>. Given subdirectories will be added also from
    /// <see cref="AddLocation(string)"/> and <see cref="AddSubdirectories(string, int)"/>. 
    /// </summary>
    /// <param name="path">Specifies the path, must not be null.</param>
    /// <param name="depth">Specifies the search depth for subdirectories, if below 1 it will return immediatly.</param>
    public void AddAssemblyLocation(string path, int depth)
    {
      if (path == null)
      {
        throw new ArgumentNullException("path");
      }
      if (depth <= 0)
      {
        return;
      }

      // Normalising the path makes the duplicate check in AddLocation treat different spellings of
      // the same folder as one entry.
      path = System.IO.Path.GetFullPath(path);

      lock (this.SyncRoot)
      {
        this.AddLocation(path);
        // A depth of 1 adds only the path itself. A depth of 2 also adds its direct subfolders,
        // and so on.
        this.AddSubdirectories(path, depth - 1);
      }
    }

    /// <summary>Adds a collection of locations.</summary>
    /// <param name="paths">Specifies the collection containing the locations, must not be null.</param>
    /// <param name="depth">Specifies the serach depth for subdirectories, if below 1 wil be returned immediatly.</param>
    /// <exception cref="System.ArgumentNullException">If <paramref name="paths"/> is null.</exception>
    public void AddAssemblyLocation(StringCollection paths, int depth)
    {
      if (paths == null)
      {
        throw new ArgumentNullException("paths");
      }

      // Goes backwards because each add inserts at the front; this way the final order matches the
      // order of paths.
      for (int i = paths.Count - 1; i >= 0; i--)
      {
        this.AddAssemblyLocation(paths[i], depth);
      }
    }

    /// <summary>Adds a collection of locations, without their subdirectories, at the given
    /// position of the search order.</summary>
    /// <param name="paths">Specifies the collection containing the locations, must not be null.</param>
    /// <param name="position">Specifies wether the locations are searched before or after the present ones.</param>
    /// <exception cref="System.ArgumentNullException">If <paramref name="paths"/> is null.</exception>
    public void AddAssemblyLocation(StringCollection paths, PosType position)
    {
      if (paths == null)
      {
        throw new ArgumentNullException("paths");
      }
      if (position == PosType.First)
      {
        this.AddAssemblyLocation(paths, 1);
        return;
      }

      lock (this.SyncRoot)
      {
        // Appended in the order of paths, each behind all locations already known.
        foreach (string path in paths)
        {
          string fullPath = System.IO.Path.GetFullPath(path);

          if (Directory.Exists(fullPath) && this.locations.Contains(fullPath) == false)
          {
            this.locations.Add(fullPath);
            this.ResetCache();
            this.enumeratorVersionTag = null;
          }
        }
      }
    }

    /// <summary>Gets a enumerator to the assemblies in the Locations.</summary>
    /// <returns>An enumerator.</returns>
    public AssemblyLocationsEnumerator GetEnumerator()
    {
      return new AssemblyLocationsEnumerator(this);
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    /// <summary>Gets all locations of assemblies.</summary>
    public StringCollection Locations
    {
      get
      {
        return this.locations;
      }
    }
    #region AssemblyName cache

    /// <summary>Resets the name cache, when an asemblylocation is added/deleted.</summary>
    protected void ResetCache()
    {
      lock (this.SyncRoot)
      {
        if (this.assemblyNameCache != null)
        {
          this.assemblyNameCache.Clear();
          this.fullCacheDone = false;
        }
        this.scannedNames.Clear();
      }
    }

    /// <summary>Gets the persistent caches adress.</summary>
    protected Hashtable PersistantAssemblyNameCache
    {
      get
      {
        lock (this.SyncRoot)
        {
          // Each instance has its own persistent table and loads only its own cache file into it.
          if (persistantAssemblyNameCache == null)
          {
            persistantAssemblyNameCache = new Hashtable(512, StringComparer.InvariantCultureIgnoreCase);

            this.LoadCache();
          }

          return persistantAssemblyNameCache;
        }
      }
    }
    /// <summary>Gets the runtime caches adress.</summary>
    protected Hashtable AssemblyNameCache
    {
      get
      {
        lock (this.SyncRoot)
        {
          if (this.assemblyNameCache == null)
          {
            this.assemblyNameCache = new Hashtable(512, StringComparer.InvariantCultureIgnoreCase);
          }

          return assemblyNameCache;
        }
      }
    }

    /// <summary>Puts an assemblyname into the cache.</summary>
    /// <param name="an">The AssemblyName to add.</param>
    /// <exception cref="System.ArgumentNullException">If <paramref name="an"/> is null.</exception>
    protected void CacheUp(AssemblyName an)
    {
      if (an == null) {throw new ArgumentNullException("an");}

      lock (this.SyncRoot)
      {
        Hashtable cache = this.AssemblyNameCache;

        List<AssemblyName> list = (List<AssemblyName>) cache[an.Name];

        if (list == null)
        {
          list = new List<AssemblyName>();

          cache.Add(an.Name, list);

          list.Add(an);
        }
        else
        {
          list.Add(an);
        }
      }
    }

    /// <summary>Cache up everything.</summary>
    protected void CacheUp()
    {
      lock (this.SyncRoot)
      {
        if (this.fullCacheDone == false)
        {
          // Resolve and save all entries.
          foreach (AssemblyName an in this) // getting down the complete path can take a while
          {
            if (!this.IsCached(an))
            {
              CacheUp(an);
            }
          }
          this.fullCacheDone = true;
        }
      }
    }


    /// <summary>Puts several assemblies to the cache.</summary>
    /// <param name="assemblyName">specifies the name of the assembly.</param>
    protected void CacheUp(string assemblyName)
    {
      lock (this.SyncRoot)
      {

        // A name is scanned only once per cache lifetime. Entries added singly by
        // CacheUp(AssemblyName) do not count as a scan.
        if (this.scannedNames[assemblyName] != null)
        {
          return;
        }
        this.scannedNames[assemblyName] = assemblyName;

        long t1d = DateTime.Now.Ticks;

        AssemblyLocationsAssemblyEnumerator cacheEnumerator = new AssemblyLocationsAssemblyEnumerator(this, assemblyName);
        while (cacheEnumerator.MoveNext())
        {
          if (!this.IsCached(cacheEnumerator.Current))
          {
            CacheUp(cacheEnumerator.Current);
          }
        }

        long t2d = DateTime.Now.Ticks;
      }
    }

    /// <summary>Tests wether an assembly from the same file is already in the runtime cache.</summary>
    private bool IsCached(AssemblyName an)
    {
      List<AssemblyName> list = (List<AssemblyName>) this.AssemblyNameCache[an.Name];
      if (list == null)
      {
        return false;
      }
      foreach (AssemblyName cached in list)
      {
        if (string.Equals(cached.CodeBase, an.CodeBase, StringComparison.OrdinalIgnoreCase))
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>Flushes the caches. Looks into all existing <see cref="AssemblyLocations"/>.</summary>
    public static void FlushCaches()
    {
      // Each instance writes its own file. An instance that was never created leaves its file
      // untouched.
      if (instanceCompactFramework != null)
      {
        instanceCompactFramework.FlushCache();
      }
      if (instanceFramework != null)
      {
        instanceFramework.FlushCache();
      }
    }
    #endregion


    private void LoadCache()
    {
      // Locks the same object that SyncRoot returns, so the load cannot overlap other cache work
      // on this instance.
      lock (this)
      {

        try
        {
          // The flag is set before the file is read, so a load that throws part way through is not
          // retried, and only the entries read up to that point stay in the persistent cache.
          if (this.cacheLoaded)
          {
            return;
          }
          this.cacheLoaded = true;

          string fileName = this.CacheFileName;
          if (File.Exists(fileName))
          {
            using (StreamReader sr = new StreamReader(fileName, System.Text.Encoding.UTF8))
            {
              while (true)
              {
                string line = sr.ReadLine();
                // An empty line ends the load, so anything written after a blank line is never
                // read back.
                if (line == null || line.Length == 0)
                {
                  break;
                }
                string[] tok = line.Split(new char[] { '|' });
                AssemblyName an = new AssemblyName();
                an.Name = tok[0];
                // The cache file holds one assembly per line as name|path|version|, so tok[3] is
                // the empty text after the trailing bar. A line with fewer than three fields or a
                // bad version throws, and the catch below then drops that line and every line
                // after it.
                an.CodeBase = tok[1];
                an.Version = new Version(tok[2]);
                
                // Re-enters PersistantAssemblyNameCache while it is still being built; the field is
                // already assigned at that point, so this returns the same table and does not load
                // again.
                List<AssemblyName> al = (List<AssemblyName>) this.PersistantAssemblyNameCache[an.Name];
                if (al == null)
                {
                  this.PersistantAssemblyNameCache[an.Name] = al = new List<AssemblyName>();
                }
                al.Add(an);
              }
            }
          }
        }
        catch (Exception)
        {
        }
      }
    }

    /// <summary>Gets the Filename for the Cache.</summary>
    private string CacheFileName
    {
      get
      {

        string fileName = MELMEREN.XUtility.XUserSettings.FilePath;

        fileName = Path.Combine(fileName, "AssemblyCache");

        // Creates the folder on every read of the property, so FlushCache can open the file for
        // writing even on the first run.
        Directory.CreateDirectory(fileName);

        // Only the framework singleton writes to FrameworkAssemblies.bin; any other instance,
        // including one whose singleton field is still null, uses the compact framework file.
        if (this == instanceFramework)
        {
          fileName = Path.Combine(fileName, "FrameworkAssemblies.bin");
        }
        else
        {
          fileName = Path.Combine(fileName, "CompactFrameworkAssemblies.bin");
        }

        return fileName;
      }
    }

    /// <summary>Stores the cache to file.</summary>
    public void FlushCache()
    {

      lock (this)
      {
        try
        {
          // The file is rewritten from the runtime cache alone, so assemblies that were only known
          // from the persistent cache and not looked up during this run are missing from the new
          // file.
          string fileName = this.CacheFileName;

          using (StreamWriter sw = new StreamWriter(fileName, false, System.Text.Encoding.UTF8))
          {
            foreach (List<AssemblyName> al in this.AssemblyNameCache.Values)
            {
              for (int i = 0; i < al.Count; i++)
              {
                AssemblyName an = al[i];
                sw.Write(an.Name);
                sw.Write("|");
                // Writes the local path rather than the codebase URI. LoadCache stores that path
                // back into CodeBase, and FindAssembly then passes it to
                // AssemblyName.GetAssemblyName.
                sw.Write(XAssemblyUtility.GetAssemblyPath(an));
                sw.Write("|");
                sw.Write (an.Version.ToString ());
                sw.Write("|");
                sw.WriteLine();
              }
            }
          }

        }
        catch (Exception)
        {
        }
      }
    }

    /// <summary>Finds an AssemblyName by string.</summary>
    /// <param name="name">the name of the AssemblyName to find.</param>
    /// <param name="majorVersion">The major version number to look for; or -1.</param>
    /// <param name="minorVersion">The minor version number to look for; or -1.</param>
    public AssemblyName FindAssembly(string name, int majorVersion, int minorVersion)
    {
      if (name == null) {throw new ArgumentNullException("name");}

      lock (this.SyncRoot)
      {
        // The persistent cache is consulted only when both major and minor versions are given;
        // name-only and major-only lookups always go through the scan.
        if (majorVersion >= 0 && minorVersion >= 0)
        {
          // See wether it's already there.

          List<AssemblyName> cacheList = (List<AssemblyName>) PersistantAssemblyNameCache[name];

          if (cacheList != null)
          {
            for (int i = 0; i < cacheList.Count; i++)
            {
              AssemblyName an = cacheList[i];
              if (    an.Version.Major == majorVersion
                  &&  an.Version.Minor == minorVersion)
              {
                  try
                  {

                    // The cached entry only points to a file. The file is read again so that a
                    // deleted, replaced or renamed assembly is not returned, and the fresh name
                    // also goes into the runtime cache for the next flush.
                    AssemblyName an2 = AssemblyName.GetAssemblyName(an.CodeBase);

                    if (an2 != null)
                    {
                      this.CacheUp(an2);
                      // An entry is accepted only if the file on disk still has the requested
                      // major and minor version. If not, the loop goes on and then falls back to
                      // the directory scan below.
                      if (an2.Version.Major == majorVersion && an2.Version.Minor == minorVersion)
                      {
                        return an2;
                      }
                    }
                  }
                  catch (Exception)
                  {
                  }
                }
              }
            }
        }

        // Scans the locations only when this name has not been scanned yet; after that the list
        // is reused until a new location is added.
        this.CacheUp(name);

        List<AssemblyName> list = (List<AssemblyName>) AssemblyNameCache[name];

        if (list == null)
        {
          return null;
        }

        AssemblyName best = null;

        // When only a major version is given, the highest version with that major wins. For
        // example 2.0.5 and 2.3.1 give 2.3.1. When both numbers are given, the first entry in the
        // list with that major and minor is returned, which comes from the most recently added
        // location that holds it.
        foreach (AssemblyName version in list)
        {
          if (majorVersion < 0)
          {
            // Highest version first.
            if (best == null || best.Version < version.Version)
            {
              best = version;
            }
          }
          else
          {
            if (version.Version.Major == majorVersion)
            {
              if (minorVersion < 0)
              {
                // Highest version first.
                if (best == null || best.Version < version.Version)
                {
                  best = version;
                }
              }
              else
              {
                if (version.Version.Minor == minorVersion)
                {
                  return version;
                }
              }
            }
          }
        }
        return best;
      }
    }

    /// <summary>Finds an AssemblyName in the current AssemblyLocations.</summary>
    /// <param name="name">the name of the AssemblyName to find.</param>
    /// <param name="majorVersion">The major version number to look for; or -1.</param>
    /// <returns>The assemblyname for the request. If no adequate assembly can be found returns null</returns>
    /// <exception cref="System.ArgumentNullException">If <paramref name="name"/> is a null reference.</exception>
    public AssemblyName FindAssembly(string name, int majorVersion)
    {
      if (name == null) {throw new ArgumentNullException("name");}

      return this.FindAssembly(name, majorVersion, -1);
    }

    /// <summary>Finds an AssemblyName in the current AssemblyLocations.</summary>
    /// <param name="name">the name of the AssemblyName to find.</param>
    /// <returns>The assemblyname for the request. If no adequate assembly can be found returns null</returns>
    /// <exception cref="System.ArgumentNullException">If <paramref name="name"/> is a null reference.</exception>
    public AssemblyName FindAssembly(string name)
    {
      if (name == null) {throw new ArgumentNullException("name");}
      return this.FindAssembly(name, -1);
    }
  }

  /// <summary>Enumerates the assemblies from an AssemblyLocations object.</summary>
  public class AssemblyLocationsEnumerator : IEnumerator
  {
    /// <summary>The assembly locations, that holds the assemblies to enumerate.</summary>
    private AssemblyLocations locations;

    /// <summary>A version marker of the locations.</summary>
    private object locationsVersionTag;

    /// <summary>The enumerator that iterates the locations.</summary>
    private StringEnumerator locEnum;

    /// <summary>The enumerator that iterates the files in the current location.</summary>
    private IEnumerator fileEnum;

    /// <summary>The current location.</summary>
    private AssemblyName cur;

    /// <summary>Init an instance of this assembly locations enumerator.</summary>
    protected internal AssemblyLocationsEnumerator(AssemblyLocations locations)
    {
      if (locations == null) {throw new System.ArgumentNullException("locations");}

      this.locations = locations;
      lock (locations.SyncRoot)
      {
        if (locations.enumeratorVersionTag == null)        
        {
          locations.enumeratorVersionTag = new object();
        }
        this.locationsVersionTag = locations.enumeratorVersionTag;
        this.locEnum = locations.Locations.GetEnumerator();
      }
    }

    /// <summary>Resets the enumerator.</summary>
    public void Reset()
    {
      lock (locations.SyncRoot)
      {
        // The enumerator becomes unusable once a location has been added after it was created.
        if (locations.enumeratorVersionTag != locationsVersionTag)
          throw new InvalidOperationException();


        this.locEnum.Reset();
        this.fileEnum = null;
      }
    }

    /// <summary>Advances the enumerator to the next entry.</summary>
    /// <returns>True if the <see cref="Current"/> is a valid entry.</returns>
    /// <exception cref="System.InvalidOperationException">If the enumerator is invalidated.</exception>
    public bool MoveNext()
    {

      lock (locations.SyncRoot)
      {
        if (locations.enumeratorVersionTag != locationsVersionTag)
          throw new InvalidOperationException();

        bool success = false;

        while (true)
        {
          // When there are no locations any more the very first one is getting importand. return false.
          success = false;

          if (this.fileEnum == null)
          {
            success = locEnum.MoveNext();
            if (success == true)
            {
              // A folder that is removed or denied after it was added throws here out of MoveNext,
              // because this call is not inside a try.
              string[] dir = Directory.GetFiles(locEnum.Current, "*.dll");

              this.fileEnum = dir.GetEnumerator();

              success = false;
            }
            else
            {
              return false;
            }
          }

          // Moves past files that fail to load as assemblies until one loads or this folder runs
          // out; then the outer loop goes on to the next folder.
          while (success == false && (success = this.fileEnum.MoveNext()) == true)
          {
            try
            {
              this.cur = null;
              this.cur = AssemblyName.GetAssemblyName((string) this.fileEnum.Current);
              success = true;
            }
            catch (Exception)
            {
              success = false;
            }
          }

          if (success == true)
          {
            break;
          }
          this.fileEnum = null;
        }

        return success;
      }
    }

    /// <summary>Gets the current assembly.</summary>
    public AssemblyName Current
    {
      get
      {
        return this.cur;
      }
    }

    object IEnumerator.Current
    {
      get
      {
        return this.Current;
      }
    }
  }

  /// <summary>Enumerates the assemblies from an AssemblyLocations object. Enumerates
  /// only signle assembly name elements, not versions etc.</summary>
  public class AssemblyLocationsAssemblyEnumerator : IEnumerator
  {
    /// <summary>The assembly locations, that holds the assemblies to enumerate.</summary>
    private AssemblyLocations locations;

    /// <summary>A version marker of the locations.</summary>
    private object locationsVersionTag;

    /// <summary>The file name of the assembly to scan for.</summary>
    private string asmName;

    /// <summary>The enumerator that iterates the locations.</summary>
    private StringEnumerator locEnum;
    private AssemblyName cur;

    /// <summary>Init an instance of this assembly locations enumerator.</summary>
    public AssemblyLocationsAssemblyEnumerator(AssemblyLocations locations, string assemblyName)
    {
      if (locations == null) {throw new System.ArgumentNullException("locations");}

      this.locations = locations;
      asmName = assemblyName;
      lock (locations.SyncRoot)
      {
        if (locations.enumeratorVersionTag == null)        
        {
          locations.enumeratorVersionTag = new object();
        }
        this.locationsVersionTag = locations.enumeratorVersionTag;
        this.locEnum = locations.Locations.GetEnumerator();
      }
    }

    /// <summary>Resets the enumerator.</summary>
    public void Reset()
    {
      lock (locations.SyncRoot)
      {
        if (locations.enumeratorVersionTag != locationsVersionTag)
          throw new InvalidOperationException();

        this.locEnum.Reset();
      }
    }

    /// <summary>Advances the enumerator to the next entry.</summary>
    /// <returns>True if the <see cref="Current"/> is a valid entry.</returns>
    /// <exception cref="System.InvalidOperationException">If the enumerator is invalidated.</exception>
    public bool MoveNext()
    {

      lock (locations.SyncRoot)
      {
        if (locations.enumeratorVersionTag != locationsVersionTag)
          throw new InvalidOperationException();

        bool success = false;

        while (success == false)
        {
          success = locEnum.MoveNext();


          if (success == false)
          {
            break;
          }
 
          try
          {
            // Only the file named after the simple name with .dll is probed in each folder. An
            // assembly whose file name differs from its name is not found here.
            string file = Path.Combine(this.locEnum.Current, this.asmName + ".dll");

            if (File.Exists(file))
            {
              try
              {
                this.cur = null;
                // Files that are not managed assemblies throw, and they are skipped as no match.
                this.cur = AssemblyName.GetAssemblyName(file);
                success = true;
              }
              catch (Exception)
              {
                success = false;
              }
            }
            else
            {
              success = false;
            }
          }
          catch (UnauthorizedAccessException)
          {
            success = false;
          }
          catch (Exception)
          {
            success = false;
          }
        }

        return success;
      }
    }

    /// <summary>Gets the current assembly.</summary>
    public AssemblyName Current
    {
      get
      {
        return this.cur;
      }
    }

    object IEnumerator.Current
    {
      get
      {
        return this.Current;
      }
    }
  }
  
  /// <summary>Provides methods for utilities operations on assemblies.</summary>
  public sealed class XAssemblyUtility
  {
    /// <summary>Gets the full path from this assemblie's name, will be possibly retrieved out of the codebase.</summary>
    public static string GetAssemblyPath(AssemblyName name)
    {
      // Returns an empty string rather than null, so callers can write the result directly.
      if (name==null || name.CodeBase==null || name.CodeBase.Length==0)
        return string.Empty;            

      string path;
      try 
      {
        // A file URI codebase is turned into a local path. Text that is not a valid URI is taken
        // as a path already.
        Uri uri = new Uri(name.CodeBase);
        path = uri.LocalPath;
      }
      catch (System.UriFormatException)
      {
        path = name.CodeBase;
      }

      return path;
    }
  }
}
