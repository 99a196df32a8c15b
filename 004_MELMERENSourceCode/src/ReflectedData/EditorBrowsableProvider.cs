/*
 * Answers which EditorBrowsableState applies to a member identified by its XML documentation cref
 * string. On the first lookup it reads an embedded XML resource into a static Hashtable keyed by
 * cref, and later lookups use only that table. A code object is first turned into its cref by
 * XmlCrefComposer. A cref absent from the table yields Always, with found set to false.
 */
using System;
using System.IO;
using System.Collections;
using System.Reflection;
using System.ComponentModel;
using System.Xml;


namespace MELMEREN.SourceCode.ReflectedData
{
    /// <summary>
    /// Provides the EditorBrowsableState values for all referenced assemblies
    /// </summary>
    public sealed class EditorBrowsableProvider
    {
        private static Hashtable table;

        private EditorBrowsableProvider() {}

        public static EditorBrowsableState GetEditorBrowsableState(ICodeObject codeObject, out bool found)
        {
            if (codeObject == null) {
                throw new ArgumentNullException("codeObject");
            }

            return GetEditorBrowsableState(XmlDoc.XmlCrefComposer.ComposeCref(codeObject), out found);
        }

        public static EditorBrowsableState GetEditorBrowsableState(string cref, out bool found)
        {
            if (cref == null) {
                throw new ArgumentNullException("cref");
            }

            // The table is assigned before loading, so the resource is read at most once, on the
            // first call.
            if (table == null) {
                table = new Hashtable();
                LoadStates(Assembly.GetExecutingAssembly().GetManifestResourceStream(
                    "MELMEREN.SourceCode.EditorBrowsableExtension.EditorBrowsableExtensions.xml"));
            }
            if (table[cref] == null) {
                found = false;
                return EditorBrowsableState.Always;
            }
            found = true;
            return (EditorBrowsableState)table[cref];
        }


        private static void LoadStates(Stream inStream) 
        {
            XmlTextReader reader = new XmlTextReader(inStream);
            reader.XmlResolver = null;
            reader.WhitespaceHandling = WhitespaceHandling.None;
            // Consumes the root start tag; the loop then reads consecutive memberinfo elements and
            // stops at the first element with any other name or at the end of the document.
            reader.ReadStartElement();
            while (reader.NodeType == XmlNodeType.Element && reader.Name == "memberinfo") {
                int attribCount = reader.AttributeCount;
                EditorBrowsableState state = EditorBrowsableState.Always;
                string crefValue = null;
                // Only the cref and editorbrowsablestate attributes are used, and a state other
                // than Advanced, Never or Always leaves the default Always. For example,
                // cref="M:N.T.F" with editorbrowsablestate="Never" stores Never under M:N.T.F.
                for (int i = 0; i < attribCount; i++) {
                    if (i == 0) {
                        reader.MoveToFirstAttribute();
                    } else {
                        reader.MoveToNextAttribute();
                    }
                    string value = reader.Value;
                    switch (reader.Name) {
                        case "cref":
							crefValue = value;
                            break;
                        case "editorbrowsablestate":
                            switch (value) {
                                case "Advanced":
                                    state = EditorBrowsableState.Advanced;
                                    break;
                                case "Never":
                                    state = EditorBrowsableState.Never;
                                    break;
                                case "Always":
                                    state = EditorBrowsableState.Always;
                                    break;
                            }
                            break;
                    }
                }
				// An entry without a cref aborts loading, and a repeated cref makes Hashtable.Add
				// throw ArgumentException.
				if (crefValue == null) {
					throw new ArgumentNullException("Invalid document");
				}
				table.Add(crefValue, state);
                // Skips end tags and text to the next element start, which the while condition
                // then tests.
                while (reader.Read()) {
                    if (reader.NodeType == XmlNodeType.Element) {
                        break;
                    }
                }
            }
            reader.Close();
        }
    }
}
