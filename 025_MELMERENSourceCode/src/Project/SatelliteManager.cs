/*
 * Keeps a project's satellite objects in a table keyed by each satellite's Guid string, and writes
 * and reads their state inside the project XML. RegisterSatellite adds types to a static list
 * shared by every manager. CreateManager builds one instance of each registered type, passing the
 * project as the single constructor argument, and adds it to a new manager. Satellites can be
 * looked up by Guid directly, or by type through a scan whose first hit is cached. LoadParticipant
 * only fills satellites already in the table, matched by their Guid attribute, so satellites must
 * be added before a project is loaded.
 */
using System;
using System.Collections;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.SourceCode.Project
{
	public sealed class SatelliteManager : IDisposable
	{
		#region initialization
        /// <summary>
        /// Nothing is checked for duplicates here. A type registered twice is instantiated twice by
        /// CreateManager, and AddSatellite then throws if both instances report the same Guid.
        /// Registration only affects managers created afterwards.
        /// </summary>
        public static void RegisterSatellite(Type type)
        {
            registredSatellite.Add(type);
        }

        internal static SatelliteManager CreateManager(SourceCode.Project.Project project)
        {
            if (project == null)
            {
                throw new ArgumentNullException("project");
            }
            SatelliteManager result = new SatelliteManager();
            object[] args = new object[] { project };
            // Each registered type needs a public constructor that takes the project, or Activator
            // throws. It must also implement ISatellite, or the cast throws.
            foreach (Type type in registredSatellite)
            {
                result.AddSatellite((ISatellite)Activator.CreateInstance(type, args));
            }
            return result;
        }

		public SatelliteManager()
		{
            this.satellites = new Hashtable();
        }
        
        /// <summary>
        /// Only satellites that implement IDisposable are disposed. The tables themselves are left
        /// filled.
        /// </summary>
        public void Dispose()
        {
            foreach (ISatellite satellite in this.satellites.Values)
            {
                IDisposable disposable = satellite as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns null for an unknown Guid, because a Hashtable gives null for a missing key.
        /// </summary>
        public ISatellite this[string guid]
        {
            get
            {
                return (ISatellite)this.satellites[guid];
            }
        }

        public void RemoveSatellite(ISatellite satellite)
        {
            if (satellite == null)
            {
                throw new ArgumentNullException();
            }
            // Hashtable.Remove ignores a missing key silently, so this check turns that case into
            // an error for the caller.
            if (!this.satellites.Contains(satellite.Guid))
            {
                throw new ArgumentException("Satellite is not already in the collection.");
            }
            this.satellites.Remove(satellite.Guid);
        }

        /// <summary>
        /// Shared by all managers; 4 is only the initial capacity and the list grows as types are
        /// registered.
        /// </summary>
        private static ArrayList registredSatellite = new ArrayList(4);
        
        /// <summary>
        /// Returns the first satellite that is an instance of the type, so a base class or
        /// interface also matches. Because Hashtable enumeration order is unspecified, which match
        /// wins among several is not the order of adding. A miss is not cached, so it rescans the
        /// table every time.
        /// </summary>
        public ISatellite this[Type satelliteType]
        {
            get
            {
                if (satelliteType == null)
                {
                    throw new ArgumentNullException("satelliteType");
                }
                if (this.satellitesHash == null)
                {
                    this.satellitesHash = new Hashtable();
                }
                ISatellite satellite = (ISatellite)this.satellitesHash[satelliteType];
                if (satellite != null)
                {
                    return satellite;
                }
                // The manager instance itself is the lock object for the scan and the cache
                // insert.
                lock (this)
                {
                    foreach (DictionaryEntry entry in this.satellites)
                    {
                        satellite = (ISatellite)entry.Value;
                        if (satelliteType.IsInstanceOfType(satellite))
                        {
                            this.satellitesHash.Add(satelliteType, satellite);
                            return satellite;
                        }
                    }
                }
                return null;
            }
        }
        
        public void AddSatellite(ISatellite satellite)
        {
            if (satellite == null)
            {
                throw new ArgumentNullException();
            }
            // Guids must be unique within one manager; a second satellite with the same Guid is
            // rejected.
            if (this.satellites.Contains(satellite.Guid))
            {
                throw new ArgumentException("Satellite is already in the collection.");
            }
			this.satellites[satellite.Guid] = satellite;
		}

        /// <summary>
        /// Writes one Satellites element holding one Satellite element per entry, in Hashtable
        /// order. Each Satellite element carries a Guid attribute, and its body is whatever that
        /// satellite's Save writes.
        /// </summary>
        internal void SaveParticipant(UserData.XmlProjectSaver saver)
        {
            saver.Writer.WriteStartElement("Satellites");
            foreach (DictionaryEntry entry in this.satellites)
            {
                ISatellite satellite = (ISatellite)entry.Value;
                saver.Writer.WriteStartElement("Satellite");
                saver.Writer.WriteAttributeString("Guid", satellite.Guid);
                satellite.Save(saver);
                saver.Writer.WriteEndElement();
            }
            saver.Writer.WriteEndElement();
        }

        /// <summary>
        /// If the reader is not on a Satellites start element, nothing is consumed. An empty
        /// Satellites element is read past, leaving the reader on the next content.
        /// </summary>
        internal void LoadParticipant(UserData.XmlProjectLoader loader)
        {
            if (loader.Reader.IsStartElement("Satellites"))
            {
                if (loader.Reader.IsEmptyElement)
                {
                    loader.Reader.Read();
                    loader.Reader.MoveToContent();
                    return;
                }
                loader.Reader.Read();
                do
                {
                    loader.Reader.MoveToContent();
                    // The loop ends at the first node that is not a Satellite start element,
                    // normally the closing Satellites tag.
                    if (!loader.Reader.IsStartElement("Satellite"))
                    {
                        break;
                    }

                    string guid = loader.Reader.GetAttribute("Guid");
                    ISatellite satellite = (ISatellite)this.satellites[guid];
                    if (satellite != null)
                    {
                        // IsEmptyElement must be captured before Read, because Read moves off the
                        // element.
                        bool isEmpty = loader.Reader.IsEmptyElement;
                        loader.Reader.Read();
                        if (!isEmpty)
                        {
                            loader.Reader.MoveToContent();
                            // Load returns the satellite to keep. When the current entry is an
                            // ISatelliteProxy, the returned object replaces it under the same
                            // Guid. ReadEndElement then expects Load to have left the reader on
                            // this Satellite's end tag.
                            ISatellite newOne = satellite.Load(loader) as ISatellite;
                            if (satellite is ISatelliteProxy)
                            {
                                this.satellites[guid] = newOne;
                            }
                            loader.Reader.ReadEndElement();
                        }
                        // Goes back to the loop top, where MoveToContent positions the reader on
                        // the next sibling.
                        continue;
                    }
                    // A Satellite whose Guid matches no satellite in the table is skipped whole,
                    // whether it has a body or not.
                    if (!loader.Reader.IsEmptyElement)
                    {
                        loader.Reader.Skip();
                    }
                    else
                    {
                        loader.Reader.Read();
                    }
                    loader.Reader.MoveToContent();
                } while (true);
                // Consumes the closing Satellites tag.
                loader.Reader.ReadEndElement();
                loader.Reader.MoveToContent();
            }
        }
        #endregion initialization
		#region components
		/// <summary>
		/// Keyed by Guid string; this table is the owner of the satellites.
		/// </summary>
		private Hashtable satellites;
        /// <summary>
        /// Lazily created cache from a requested Type to the satellite found for it by the type
        /// indexer.
        /// </summary>
        private Hashtable satellitesHash;
		#endregion components
    }
}
