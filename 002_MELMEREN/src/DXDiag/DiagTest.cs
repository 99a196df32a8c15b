/*
 * Writes a DirectX diagnostic report as indented UTF-8 XML, either to the path given as the first
 * argument or to a file on the desktop. Main opens the file and the root element, and
 * OutputDiagData then walks the diagnostics container tree depth-first, writing each property as
 * an element with a Value attribute and each child container as a nested element. If an exception
 * stops the walk, its text goes into the root element as CDATA before the document is closed, so
 * even a failed run leaves a report file.
 */
using System;
using System.Text;
using Microsoft.DirectX.Diagnostics;
using System.IO;
using System.Xml;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;
using System.Windows.Forms;
using System.Reflection;
using MELMEREN;

namespace MELMEREN.DXDiag {
    public class DiagTest {
        public DiagTest() {
            
        }

        public static void Main(string[] args) {
            Console.Write("MELMEREN DirectX Diagnostic Tool " + typeof(Application).Assembly.GetName().Version.ToString() + "\n(C) Copyright 1978-2006 MELMEREN Systems\n");
            string filename = null;
            if(args.Length > 0) {
                filename = args[0];
            } else {
                // With no argument the report goes to the desktop, and FileMode.Create below
                // replaces any file already there.
                filename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "MELMEREN.DirectX.Diagnostics.xml");
            }
            Console.WriteLine("\nGenerating DirectX diagnostic to file : \n\n" + Path.GetFullPath(filename)); 
            Console.WriteLine("\n\n");
            bool failed = false;

            using (Stream l_stream = new FileStream(filename, FileMode.Create, FileAccess.Write)) {
                XmlTextWriter writer = new XmlTextWriter(l_stream, System.Text.Encoding.UTF8);
                writer.Indentation = 2;
                writer.Formatting = Formatting.Indented;
                writer.WriteStartDocument();
                writer.WriteStartElement("MELMEREN.DirectX.Diagnostics");
                try {
                    VertexCache vertexCache = new VertexCache();
                    Vector3 x = new Vector3();
                    // On failure the finally blocks in OutputDiagData close each element they
                    // opened while the exception unwinds, so the CDATA below lands directly inside
                    // the root element.
                    OutputDiagData(writer, new Container(false));
                }
                catch (Exception e) {
                    writer.WriteCData(e.ToString());
                    failed = true;
                }

                writer.WriteEndElement();
                writer.WriteEndDocument();
                writer.Close();
            }

            if(!failed) {
                Console.WriteLine("\nSuccessed. ");
                Console.WriteLine("\nPlease, if you had a problem with MELMEREN products, send us this file now. \n\nPress any key");
            }
            else {
                Console.WriteLine("\nFailed ! ");
                Console.WriteLine("\nPlease, send us this file now. \n\nPress any key");
            }
            // Blocks until input arrives, so the console stays open long enough to show the
            // result.
            Console.Read();
        }


        /// <summary>
        /// Writes all of a container's properties before its child containers, recursing into each
        /// child, and disposes the container once its subtree has been written.
        /// </summary>
        static void OutputDiagData(XmlWriter writer, Container root) {
            try {
                foreach (PropertyData data in root.Properties) {
                    try {
                        writer.WriteStartElement(data.Name.ToString());
                        try {
                            writer.WriteAttributeString("Value", data.Data.ToString());
                        }
                        finally {
                            writer.WriteEndElement();
                        }
                    }
                    catch (Exception) {
                        throw;
                    }
                }
            }
            catch (Exception) {
                throw;
            }

            try {
                foreach (ContainerData Data in root.Containers) {
                    try {
                        double tmp;
                        // Element names are adjusted to stay valid XML: "DxDiag_SystemInfo" loses
                        // its seven-character prefix and becomes "SystemInfo", while a purely
                        // numeric name such as "0", which cannot start an element name, becomes
                        // "ID_0".
                        if (Data.Name.StartsWith("DxDiag_")) {
                            writer.WriteStartElement(Data.Name.Substring(7));
                        }
                        else if (Double.TryParse(Data.Name, System.Globalization.NumberStyles.Integer, System.Threading.Thread.CurrentThread.CurrentCulture, out tmp)) {
                            writer.WriteStartElement("ID_" + Data.Name);
                        }
                        else {
                            writer.WriteStartElement(Data.Name);
                        }
                        try {
                            OutputDiagData(writer, Data.Container);
                            // Each finished child container prints one dot as console progress.
                            Console.Write('.');
                        }
                        finally {
                            writer.WriteEndElement();
                        }
                    }
                    catch (Exception) {
                        throw;
                    }
                }
            }
            catch (Exception) {
                throw;
            }
            root.Dispose();
        }
    } // End of Class
}  
