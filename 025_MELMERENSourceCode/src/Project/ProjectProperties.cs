/*
 * Wraps a keyed property table with typed accessors for project settings such as assembly name,
 * output type, paths and build events. Each accessor reads or writes the Value of the entry
 * registered under the same key by InitProperties. Both constructors call InitProperties, so every
 * key exists before any accessor runs. AssemblyName falls back to a project-name variable and
 * stores that result. OutputFileName is computed on each read by a nested property from
 * AssemblyName, FileName and OutputType. Save writes only exportable entries whose value is
 * non-null and differs from its default, each as a Property element with Name and Value
 * attributes.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Xml;
using MELMEREN.XUtility;
using MELMEREN.TextDocument;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.SourceCode.Project
{
	/// <summary>
	/// ProjectProperties has project related properties.
	/// </summary>
	public class ProjectProperties: Properties										
	{		
		#region Properties

		public bool IsBuiltToTemporaryLocation
		{
			// true.Equals returns true only for a boxed bool true, so a null or non-bool stored
			// value reads as false instead of failing a cast.
			get { return true.Equals(this["IsBuiltToTemporaryLocation"].Value); }
			set { this["IsBuiltToTemporaryLocation"].Value = value; }
		}

		public string BuildFileName
		{
			get { return (string)this["BuildFileName"].Value; }
			set { this["BuildFileName"].Value = value; }
		}

		public ProjectType ProjectType
		{
			// The stored value is unboxed here, so the entry must hold a ProjectType;
			// InitProperties seeds it with DesktopApplication.
			get { return (ProjectType)this["ProjectType"].Value; }
			set { this["ProjectType"].Value = value; }

		}

		public string PlatformName
		{
			get { return (string)this["PlatformName"].Value; }
			set { this["PlatformName"].Value = value; }

		}

		public string ApplicationIcon
		{
			get { return (string)this["ApplicationIcon"].Value; }
			set { this["ApplicationIcon"].Value = value; }
		}

		public string AssemblyName
		{
			get
			{
				string returnValue = (string)this["AssemblyName"].Value;
				// A null or empty name is replaced by the MELMEREN:ProjectName variable and
				// written back, so later reads and Save see the same value; for example, a stored
				// "" with the variable set to "Demo" stores and returns "Demo".
				if (returnValue == null || returnValue.Length == 0)
				{
					this["AssemblyName"].Value = returnValue = XVars.Default.GetVar("MELMEREN:ProjectName");
				}
				return returnValue;
			}
			set { this["AssemblyName"].Value = value; }
		}

		public string FileName
		{
			get { return (string)this["FileName"].Value; }
			set { this["FileName"].Value = value; }
		}

		public string FullPath
		{
			get { return (string)this["FullPath"].Value; }
			set { this["FullPath"].Value = value; }
		}

		public string DefaultNamespace
		{
			get { return (string)this["DefaultNamespace"].Value; }
			set { this["DefaultNamespace"].Value = value; }
		}

		public string OutputFileName
		{
			// There is no setter, because the value is derived by OutputFileNameProperty rather
			// than stored.
			get { return (string)this["OutputFileName"].Value; }
		}

		public OutputType OutputType
		{
			get { return (OutputType)this["OutputType"].Value; }
			set { this["OutputType"].Value = value; }
		}

		public string ReferencePath
		{
			get { return (string)this["ReferencePath"].Value; }
			set { this["ReferencePath"].Value = value; }
		}

		public string StartupObject
		{
			get { return (string)this["StartupObject"].Value; }
			set { this["StartupObject"].Value = value; }
		}

		public RunPostBuildEvent RunPostBuildEvent
		{
			get { return (RunPostBuildEvent)this["RunPostBuildEvent"].Value; }
			set { this["RunPostBuildEvent"].Value = value; }
		}

		public string PreBuildEvent
		{
			get { return (string)this["PreBuildEvent"].Value; }
			set { this["PreBuildEvent"].Value = value; }
		}

		public string PostBuildEvent
		{
			get { return (string)this["PostBuildEvent"].Value; }
			set { this["PostBuildEvent"].Value = value; }
		}
		#endregion

		#region Class construction & destruction

		protected ProjectProperties(XmlLoaderInfo info) : base(info)
		{
			// InitProperties runs after the base constructor so that the keys exist before any
			// accessor indexes them.
			InitProperties();
		}

		public ProjectProperties(DataObject owner) : base(owner)
		{
			InitProperties();
		}

		private void InitProperties()
		{
			this.Add("ApplicationIcon", string.Empty, string.Empty);
			this.Add("AssemblyName", string.Empty, string.Empty);
			this.Add(new Property(this, "FileName", string.Empty, string.Empty, false));
			this.Add(new Property(this, "FullPath", string.Empty, string.Empty, false));
			// This entry holds no value of its own, and its getter builds the name from the other
			// entries on every read.
			this.Add(new OutputFileNameProperty(this));
			// The defaults given here are also what Save compares against, so a setting left at
			// WinExecutable is not written out.
			this.Add("OutputType", OutputType.WinExecutable, OutputType.WinExecutable);
			this.Add("RunPostBuildEvent", RunPostBuildEvent.OnBuildSuccess, RunPostBuildEvent.OnBuildSuccess);
			this.Add("ReferencePath", string.Empty, string.Empty);
			this.Add("StartupObject", string.Empty, string.Empty);
			this.Add(new NonExportableProperty(this, "IsBuiltToTemporaryLocation"));
			this.Add("PostBuildEvent", string.Empty, string.Empty);
			this.Add("PreBuildEvent", string.Empty, string.Empty);
			this.Add("DefaultNamespace", string.Empty, string.Empty);
			this.Add("PlatformName", string.Empty, string.Empty);
			this.Add(new NonExportableProperty(this, "BuildFileName"));
			this.Add("ProjectType", ProjectType.DesktopApplication, ProjectType.DesktopApplication);
		}

		public override void Save(IXmlSaverObjectManager saverObjManager, XmlElement element)
		{
			// A null element is rejected before element.OwnerDocument is dereferenced.
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}

			// Elements are appended in the enumeration order of hashtable.
			foreach (System.Collections.DictionaryEntry entry in hashtable)
			{
				string name = (string)entry.Key;
				Property prop = (Property)entry.Value;
				// Non-exportable entries, null values and values equal to their default are
				// skipped, so only changed settings reach the XML.
				if (prop.Exportable && prop.value != null && !prop.value.Equals(prop.defaultValue))
				{
					// AssemblyName is omitted when it equals FileName without its extension; for
					// example, FileName "Demo.proj" with AssemblyName "Demo" writes nothing for
					// AssemblyName.
					if (name != "AssemblyName" || !hashtable.ContainsKey("FileName") || !prop.value.Equals(Path.GetFileNameWithoutExtension((string)((Property)hashtable["FileName"]).Value)))
					{
						XmlElement propertyElement = element.OwnerDocument.CreateElement("Property");
						propertyElement.SetAttribute("Name", name);
						// The converter is chosen from the runtime type, and invariant conversion
						// makes the text culture-independent; an enum such as
						// OutputType.Executable is written as "Executable".
						TypeConverter converter = TypeDescriptor.GetConverter(prop.value.GetType());
						propertyElement.SetAttribute("Value", converter.ConvertToInvariantString(prop.value));
						element.AppendChild(propertyElement);
					}
				}
			}
		}
		#endregion

		#region Properties

		class OutputFileNameProperty: ReadOnlyProperty
		{
			public const string FileExtensionExe = ".exe";
			public const string FileExtensionDll = ".dll";

			internal OutputFileNameProperty(DataObject owner) : base(owner, "OutputFileName")
			{}

			public override object Clone()
			{
				// The clone has no owner, and the Value getter casts Owner to ProjectProperties,
				// so the clone must be given a ProjectProperties owner before its Value is read.
				return new OutputFileNameProperty(null);
			}

			public override object Value
			{
				get
				{
					ProjectProperties projProperties = (ProjectProperties)Owner;
					string outputFileName = projProperties.AssemblyName;
					// AssemblyName already falls back to the project-name variable, so FileName is
					// used only when that variable is also null or empty.
					if (outputFileName == null || outputFileName.Length == 0)
					{
						outputFileName = System.IO.Path.GetFileNameWithoutExtension(projProperties.FileName);
					}
				
					// Both executable kinds get ".exe" and TypeLibrary gets ".dll"; for example,
					// AssemblyName "Demo" with TypeLibrary yields "Demo.dll". Any other OutputType
					// leaves the name without an extension.
					switch (projProperties.OutputType)
					{
						case OutputType.WinExecutable:
							outputFileName += FileExtensionExe;
							break;
						case OutputType.Executable:
							outputFileName += FileExtensionExe;
							break;
						case OutputType.TypeLibrary:
							outputFileName += FileExtensionDll;
							break;
					}
			
					return outputFileName;
				}
				set
				{
					base.Value = value;
				}
			}
		}
		#endregion
	}
}
