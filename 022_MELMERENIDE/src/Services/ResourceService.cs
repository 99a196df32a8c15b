/*
 * Keeps a table that maps alias strings to bitmap entries; the AddBitmap overloads fill it and
 * GetBitmap reads it. InitializeService creates the table and Dispose clears it, so both AddBitmap
 * and GetBitmap need InitializeService to have run first. An entry either wraps a bitmap supplied
 * ready-made, or holds an assembly and a manifest resource name and decodes the bitmap on its
 * first Demand, then caches it. The path, stream and bitmap overloads all end in the Bitmap
 * overload, while the assembly overloads store a lazy entry.
 */
using System;
using System.Collections;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Threading;

using MELMEREN.Windows.Forms;
using MELMEREN.XUtility;

using MELMEREN.Localization;

namespace MELMEREN.IDE.Services
{
    /// <summary>
    /// This interface manages resources for the program.
    /// </summary>
    internal class ResourceService : AbstractXService, IResourceService
    {
        /// <summary>
        /// Maps alias to AbstractResourceEntry; it is null before InitializeService and after
        /// Dispose.
        /// </summary>
        private Hashtable resources;

        public ResourceService()
        {
        }

        #region AbstractService Implementation
        public override bool IsInitialized
        {
            // Reports true only between InitializeService and Dispose, because it tests whether
            // the table exists.
            get { return (this.resources != null); }
        }
        #endregion AbstractService Implementation

        #region ResourceService Implementation

        /// <see cref="IResourceService.AddBitmap(string alias, string path)"/>
        public void AddBitmap(string alias, string path)
        {
            // The path is checked here, but the alias is checked only by the Bitmap overload, so
            // an empty alias is caught after the file has already been loaded.
            if ((path == null) || (path.Length == 0)) throw new ArgumentNullException("path");

            AddBitmap(alias, new Bitmap(path));
        }

        /// <see cref="IResourceService.AddBitmap(string alias, Assembly assembly, string resourceName, bool forceLoad)"/>
        public void AddBitmap(string alias, Assembly assembly, string name, bool force)
        {
            if (assembly == null) throw new ArgumentNullException("assembly");
            if ((alias == null) || (alias.Length == 0)) throw new ArgumentNullException("alias");

            // Storing through the indexer replaces any entry with the same alias instead of
            // throwing, so re-adding an alias silently overwrites it.
            resources[alias] = new LoadOnDemandResourceEntry(assembly, name);

            // When force is false, the resource is not read until the first GetBitmap, so a bad
            // resource name shows up there as an ArgumentException.
            if (force)
            {
                // Cause the bitmap to be loaded from resource immediately.
                ((LoadOnDemandResourceEntry)resources[alias]).Demand();
            }
        }

        /// <see cref="IResourceService.AddBitmap(string alias, Assembly assembly, string resourceName)"/>
        public void AddBitmap(string alias, Assembly assembly, string name)
        {
            // Defaults to lazy loading.
            this.AddBitmap(alias, assembly, name, false);
        }

        /// <see cref="IResourceService.AddBitmap(string alias, Bitmap bitmap)"/>
        public void AddBitmap(string alias, Bitmap bitmap)
        {
            if ((alias == null) || (alias.Length == 0)) throw new ArgumentNullException("alias");
            if (bitmap == null) throw new ArgumentNullException("bitmap");

            // The supplied instance is stored as given and handed back unchanged by each
            // GetBitmap.
            resources[alias] = new BitmapResourceEntry(bitmap);
        }

        /// <see cref="IResourceService.AddBitmap(string alias, Stream stream)"/>
        public void AddBitmap(string alias, Stream stream)
        {
            // The stream is decoded and cast to Bitmap before the alias is validated.
            if (stream == null) throw new ArgumentNullException("stream");

            AddBitmap(alias, (Bitmap)ImageUtility.FromStreamFast(stream));
        }

        /// <see cref="IResourceService.GetBitmap(string alias)"/>
        public Bitmap GetBitmap(string alias)
        {
            // The Hashtable indexer gives null for an unknown alias, so the as-cast yields null
            // and the next line throws.
            AbstractResourceEntry entry = resources[alias] as AbstractResourceEntry;

            if (entry == null) throw new ArgumentOutOfRangeException("Cannot locate bitmap " + alias);

            return (entry.Demand());
        }

        #endregion ResourceService Implementation

        #region IDisposeable Implementation

        protected override void Dispose(bool disposing)
        {
            // Clearing and then nulling the table makes IsInitialized false; a second Dispose
            // skips this block because the table is already null.
            if (disposing && (this.resources != null))
            {
                this.resources.Clear();
                this.resources = null;
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Initialization Methods

        public override void InitializeService()
        {
            // The base service is initialized before the table is created; calling this again
            // replaces the table and drops every earlier entry.
            base.InitializeService();

            // Setup the table.
            resources = new Hashtable();
        }
        #endregion

        #region IResourceService Private Fields
        /// <summary>
        /// The common shape of a table entry: Demand returns the bitmap, loading it first if
        /// needed.
        /// </summary>
        private abstract class AbstractResourceEntry
        {
            public AbstractResourceEntry()
            {
            }

            /// <summary>Returns loaded resource inside entry.</summary>
            /// <returns>Demanded resource within entry.</returns>
            public abstract Bitmap Demand();
        }

        private class BitmapResourceEntry : AbstractResourceEntry
        {
            private Bitmap bitmap;

            public BitmapResourceEntry(Bitmap bitmap)
            {
                this.bitmap = bitmap;
            }

            /// <summary>
            /// Returns the same instance on every call.
            /// </summary>
            public override Bitmap Demand()
            {
                return bitmap;
            }
        }

        private class LoadOnDemandResourceEntry : AbstractResourceEntry
        {
            /// <summary>
            /// Stays null until the first successful load and then acts as the cache.
            /// </summary>
            private Bitmap bitmap;
            private Assembly assembly;
            private string name;

            public LoadOnDemandResourceEntry(Assembly assembly, string name)
            {
                this.assembly = assembly;
                this.name = name;
            }

            public override Bitmap Demand()
            {
                // Once a bitmap is cached, later calls return it without touching the assembly
                // again.
                if (bitmap != null) return bitmap;

                try
                {
                    bitmap = (Bitmap)ImageUtility.FromStreamFast(assembly.GetManifestResourceStream(name));
                    return bitmap;
                }
                catch (ThreadAbortException)
                {
                    // Abort and interrupt exceptions are rethrown unchanged, so they are never
                    // wrapped as load failures.
                    throw;
                }
                catch (ThreadInterruptedException)
                {
                    throw;
                }
                catch (XThreadAbortException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    // Any other failure is reported as nonfatal and rethrown as an
                    // ArgumentException that names the resource; the bitmap stays null, so the
                    // next Demand tries again.
                    ErrorReportingLogger.ReportNonfatalException(e);
                    throw new ArgumentException("Bitmap " + name + " cannot load.", e);
                }
            }
        }
        #endregion IResourceService private members

    }
}
