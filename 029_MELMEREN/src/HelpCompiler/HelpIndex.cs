/*
 * Loads a help index from XML. Each "key" element under the root's first child becomes a Key
 * holding the id attribute, the href attribute and the inner text. Keys are kept in document order
 * in an array for positional access and in a hashtable for lookup by id.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;

namespace MELMEREN.HelpCompiler
{
    class HelpIndex
    {
        public class Key
        {
            public string Id;
            public string TopicUrl;
            public string IndexKey;
        }

        Key[] keys;
        public Key[] Keys
        {
            get { return keys; }
        }
        public Key this[int i]
        {
            get { return Keys[i]; }
        }

        Hashtable idToItem;
        public Key this[string id]
        {
            get
            {
                // Hashtable returns null for an unknown id instead of throwing.
                return (Key)idToItem[id];
            }
        }

        public static HelpIndex LoadFromFile(XmlTextReader reader)
        {
            if (reader == null) throw new ArgumentNullException("reader");
            System.Collections.Generic.List<Key> keyList = new System.Collections.Generic.List<Key>();
            reader.WhitespaceHandling = WhitespaceHandling.None;
            // Without a resolver, external resources referenced by the document are not fetched.
            reader.XmlResolver = null;
            XmlDocument xdoc = new XmlDocument();
            xdoc.XmlResolver = null;
            xdoc.Load(reader);

            // Expects the keys directly under the root's first child; other nodes and elements
            // with other names are skipped.
            XmlNode windowNode = xdoc.DocumentElement.FirstChild;
            // The child count is an upper bound, since non-key children are skipped.
            keyList.Capacity = windowNode.ChildNodes.Count;
            Hashtable newIdToItem = new Hashtable();
            foreach (XmlNode child in windowNode.ChildNodes)
            {
                XmlElement el = child as XmlElement;
                if (el != null && el.Name == "key")
                {
                    Key key = new Key();
                    key.Id = el.GetAttribute("id");
                    key.TopicUrl = el.GetAttribute("href");
                    key.IndexKey = el.InnerText;
                    // Hashtable.Add throws on a repeated id, which aborts the whole load.
                    newIdToItem.Add(key.Id, key);
                    keyList.Add(key);
                }
            }

            HelpIndex res = new HelpIndex();
            res.idToItem = newIdToItem;
            res.keys = keyList.ToArray();
            return res;
        }
    }
}
