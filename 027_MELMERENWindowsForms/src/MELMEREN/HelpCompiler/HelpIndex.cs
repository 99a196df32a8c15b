/*
 * Loads a help index from XML into an ordered array of keys and a lookup by id. LoadFromFile reads
 * the whole document and scans only the children of the root element's first child. Each "key"
 * element becomes a Key holding its id and href attributes and its inner text. Callers then read
 * keys by position through Keys or the int indexer, or by id through the string indexer.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

namespace MELMEREN.HelpCompiler
{
	internal partial class HelpIndex
	{
		public class Key
		{
			public string Id;
			public string TopicUrl;
			public string IndexKey;
		}

		public HelpIndex.Key[] Keys
		{
			get { return keys; }
		}

		public HelpIndex.Key this[int i]
		{
			get { return Keys[i]; }
		}

		public HelpIndex.Key this[string id]
		{
			// Hashtable returns null for an id it does not hold, so an unknown id yields null
			// rather than throwing.
			get { return (HelpIndex.Key)idToItem[id]; }
		}

		public static HelpIndex LoadFromFile(XmlTextReader reader)
		{
			if (reader == null)
				throw new ArgumentNullException("reader");

			List<HelpIndex.Key> keys = new List<HelpIndex.Key>();

			reader.WhitespaceHandling = WhitespaceHandling.None;
			// With no resolver the reader does not fetch external entities or DTDs named in the
			// file.
			reader.XmlResolver = null;

			XmlDocument doc = new XmlDocument();

			doc.Load(reader);

			// Whitespace nodes are already dropped by the setting above, so this is the first
			// element, comment or other non-whitespace node under the root.
			XmlNode projectNode = doc.DocumentElement.FirstChild;

			keys.Capacity = projectNode.ChildNodes.Count;

			Hashtable keyTable = new Hashtable();

			foreach (XmlNode node in projectNode.ChildNodes)
			{
				XmlElement el = node as XmlElement;

				if (el != null && el.Name == "key")
				{
					HelpIndex.Key hkey = new HelpIndex.Key();

					hkey.Id = el.GetAttribute("id");
					hkey.TopicUrl = el.GetAttribute("href");
					hkey.IndexKey = el.InnerText;

					// Hashtable.Add throws ArgumentException on a repeated id, so one duplicate id
					// fails the whole load and no index is returned.
					keyTable.Add(hkey.Id, hkey);
					keys.Add(hkey);
				}
			}

			HelpIndex ind = new HelpIndex();

			ind.idToItem = keyTable;
			ind.keys = keys.ToArray();

			return ind;
		}

		HelpIndex.Key[] keys;
		Hashtable idToItem;
	}
}
