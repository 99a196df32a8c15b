/*
 * Gives typed access to a Properties bag owned by a project item: most members read or write a
 * named entry through this[name].Value, and InitProperties registers entries in both constructors.
 * Path members build on VirtualPath, which is Link when that is non-empty and RelPath otherwise;
 * FileName and Extension come from it, and FullPath and FullName resolve it against the owning
 * project. The file members consult the disk on each call and fall back when the file is absent.
 */
using System;
using System.ComponentModel;
using System.IO;

using MELMEREN.SourceCode.UserData;

namespace MELMEREN.SourceCode.Project
{
	public class ProjectItemProperties : Properties
	{
		#region Properties

		public string FullName
		{
			get
			{
				ProjectItem projectItem = Owner as ProjectItem;
				if (projectItem != null)
				{
					Project project = projectItem.Project;
					if (project != null)
					{
						// With a project, both parts pass through the project initializer's
						// TranslateSynonyms before they are combined.
						return Path.Combine(project.ProjectInitializer.TranslateSynonyms(FullPath),
											project.ProjectInitializer.TranslateSynonyms(FileName));
					}
				}
				// Without a project, FullPath is empty, so Path.Combine returns only the file
				// name, e.g. "a.cs".
				return Path.Combine(FullPath, FileName);
			}
		}

		public string Link
		{
			get
			{
				return (string)this["Link"].Value;
			}
			set
			{
				this["Link"].Value = value;
			}
		}

		public string RelPath
		{
			get
			{
				return (string)this["RelPath"].Value;
			}
			set
			{
				this["RelPath"].Value = value;
			}
		}

		public string FileName
		{
			get
			{
				return Path.GetFileName(VirtualPath);
			}
			set
			{
				// Replaces only the last segment of whichever path is active: a RelPath of
				// "src\a.cs" set to "b.cs" becomes "src\b.cs".
				VirtualPath = Path.Combine(Path.GetDirectoryName(VirtualPath), value);
			}
		}
		
		public string FullPath
		{
			get
			{
				if (Owner is ProjectItem && ((ProjectItem)Owner).Project != null)
				{
					// Keeps the directory part: a project FullPath "p" and VirtualPath "src\a.cs"
					// give "p\src"; a rooted VirtualPath replaces the project path, since
					// Path.Combine drops the first part.
					return Path.GetDirectoryName(Path.Combine(((ProjectItem)Owner).Project.FullPath, VirtualPath));
				}
				return String.Empty;
			}
		}

		private string VirtualPath
		{
			get
			{
				if (IsLink)
				{
					return Link;
				}
				else
				{
					return RelPath;
				}
			}
			set
			{
				// IsLink is tested when the value is set, so a linked item's RelPath is left
				// untouched.
				if (IsLink)
				{
					Link = value;
				}
				else
				{
					RelPath = value;
				}
			}
		}

		public string LocalPath
		{
			get
			{
				return FullPath;
			}
		}

		public string URL
		{
			get
			{
				// Plain concatenation, so backslashes in FullPath are kept as they are.
				return "file:///" + FullPath;
			}
		}

		public string Extension
		{
			get
			{
				return Path.GetExtension(VirtualPath);
			}
		}

		public FileInfo FileInfo
		{
			get
			{
				// A missing file yields null, so FileSize returns 0 and both dates return
				// DateTime.MinValue.
				if (File.Exists(FullName))
				{
					return new FileInfo(FullName);
				}
				return null;
			}
		}
		
		public long FileSize
		{
			get
			{
				FileInfo fileInfo = FileInfo;
				if (fileInfo != null)
				{
					return fileInfo.Length;
				}
				return 0;
			}
		}

		public DateTime DateCreated
		{
			get
			{
				FileInfo fileInfo = FileInfo;
				if (fileInfo != null)
				{
					// Both dates are reported in UTC.
					return fileInfo.CreationTimeUtc;
				}
				return DateTime.MinValue;
			}
		}

		public DateTime DateModified
		{
			get
			{
				FileInfo fileInfo = FileInfo;
				if (fileInfo != null)
				{
					return fileInfo.LastWriteTimeUtc;
				}
				return DateTime.MinValue;
			}
		}

		public string SubType
		{
			get
			{
				return (string)this["SubType"].Value;
			}
			set
			{
				this["SubType"].Value = value;
			}
		}

		public string CustomTool
		{
			get
			{
				return (string)this["CustomTool"].Value;
			}
			set
			{
				this["CustomTool"].Value = value;
			}
		}

		public string CustomToolNamespace
		{
			get
			{
				return (string)this["CustomToolNamespace"].Value;
			}
			set
			{
				this["CustomToolNamespace"].Value = value;
			}
		}

		public string HTMLTitle
		{
			get
			{
				return (string)this["HTMLTitle"].Value;
			}
			set
			{
				this["HTMLTitle"].Value = value;
			}
		}

		public string Author
		{
			get
			{
				return (string)this["Author"].Value;
			}
			set
			{
				this["Author"].Value = value;
			}
		}

		public string ModifiedBy
		{
			get
			{
				return (string)this["ModifiedBy"].Value;
			}
			set
			{
				this["ModifiedBy"].Value = value;
			}
		}
		
		public string CustomToolOutput
		{
			get
			{
				return (string)this["CustomToolOutput"].Value;
			}
			set
			{
				this["CustomToolOutput"].Value = value;
			}
		}
		
		public bool IsCustomToolOutput
		{
			get
			{
				// True only for a non-null, non-empty value.
				return (CustomToolOutput != null && CustomToolOutput.Length != 0);
			}
		}

		public bool IsDependentFile
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public bool IsLink
		{
			get
			{
				return (Link != null && Link.Length != 0);
			}
		}

		public bool IsDesignTimeBuildInput
		{
			get
			{
				// ProjectItem.Initialize sets this from whether the item has a root namespace.
				return (bool)this["IsDesignTimeBuildInput"].Value;
			}
			set
			{
				this["IsDesignTimeBuildInput"].Value = value;
			}
		}

		public BuildAction BuildAction
		{
			get
			{
				return (BuildAction)this["BuildAction"].Value;
			}
			set
			{
				this["BuildAction"].Value = value;
			}
		}

		public ProjectItemCopyToOutput CopyToOutput
		{
			get
			{
				return (ProjectItemCopyToOutput)this["CopyToOutput"].Value;
			}
			set
			{
				this["CopyToOutput"].Value = value;
			}
		}
		
		public string BuildSourceFile
		{
			get
			{
				// ProjectItem returns this value as its IBuildSourceFile.FileName.
				return (string)this["BuildSourceFile"].Value;
			}
			set
			{
				this["BuildSourceFile"].Value = value;
			}
		}

		#endregion
		
		protected ProjectItemProperties(XmlLoaderInfo info) : base(info)
		{
			InitProperties();
		}

		public ProjectItemProperties(DataObject owner) : base(owner)
		{
			InitProperties();
		}

		private void InitProperties()
		{
            // BuildAction is registered with None, CopyToOutput with Never, CustomTool with
            // RootNamespaceGenerator and the other entries with null; the last three are
            // NonExportableProperty entries.
            Add("BuildAction", BuildAction.None, null);
            Add("CustomToolOutput", null, null);
			Add("ModifiedBy", null, null);
			Add("Author", null, null);
			Add("HTMLTitle", null, null);
			Add("CustomToolNamespace", null, null);
			Add("CustomTool", "RootNamespaceGenerator", "RootNamespaceGenerator");
			Add("SubType", null, null);
			Add("RelPath", null, null);
            Add("CopyToOutput", ProjectItemCopyToOutput.Never, ProjectItemCopyToOutput.Never);
			Add(new NonExportableProperty(this, "BuildSourceFile"));
			Add(new NonExportableProperty(this, "IsDesignTimeBuildInput"));
			Add(new NonExportableProperty(this, "FormDesignerClass"));
		}
	}
}
