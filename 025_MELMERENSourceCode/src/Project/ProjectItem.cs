/*
 * A project item is a data object whose properties collection is created by every constructor,
 * optionally alongside a root namespace or embedded content. It keeps two code-location tables, a
 * compiled one and a last one, and each raises its own change event when a different reference is
 * assigned. The lookup methods search one of these tables either by column and line through
 * FileLocater or by responsible object through ResponsibleObjectSearcher, and return null while
 * that table is unset. Initialize derives the design-time build flag from the root namespace, and
 * GetProjectItemFor climbs owner links to find the enclosing item.
 */
using System;
using System.IO;
using System.CodeDom;
using System.CodeDom.Compiler;

using MELMEREN;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;
using MELMEREN.Localization;

namespace MELMEREN.SourceCode.Project
{
	[XMLElement(300, "projectItemEmbeddedContent", "EmbeddedContent", Optional=true)]
	[XMLElement(200, "rootNamespace", "RootNamespace", Optional=true)]
	[XMLElement(100, "properties", "Properties", Optional=true)]
	public class ProjectItem : DataObject, IBuildSourceFile
	{
		#region Instance Fields

		internal RootNamespace rootNamespace;
		internal ProjectItemProperties properties;
		internal bool generatedToTemporarySourceFile;

		private ProjectItemEmbeddedContent projectItemEmbeddedContent;
		
		private CodeLocation lastCodeLocation;
		private CodeLocation compileCodeLocation;

		#endregion

		#region Methods

		/// <summary>
		/// Checks obj itself first, then each Owner in turn, and returns the first ProjectItem it
		/// meets; when the chain ends without one the result is null.
		/// </summary>
		public static ProjectItem GetProjectItemFor(IChangeNotifier obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			do
			{
				ProjectItem projectItem = obj as ProjectItem;
				if (projectItem != null)
				{
					return projectItem;
				}
				
				obj = obj.Owner;
			}
			while (obj != null);
			
			return null;
		}

		#region Properties

		public ProjectItemProperties Properties
		{
			get
			{
				return properties;
			}
		}

		public bool GeneratedToTemporarySourceFile
		{
			get
			{
				return generatedToTemporarySourceFile;
			}
		}

		#region Custom Tool Output related

		private void InitCollections()
		{
			properties = new ProjectItemProperties(this);
		}

		#endregion

		public CodeLocation CompiledCodeLocation
		{
			get
			{
				return compileCodeLocation; 
			}
			set
			{
				// Compares references, not contents, so assigning an equal but distinct location
				// still raises CompiledCodeLocationChanged, while reassigning the same instance
				// does not.
				if (!object.ReferenceEquals(compileCodeLocation, value))
				{
					compileCodeLocation = value;
					
					OnCompiledCodeLocationChanged(EventArgs.Empty);
				}
			}
		}

		public CodeLocation LastCodeLocation
		{
			get
			{
				return lastCodeLocation;
			}
			set
			{
				// Uses the same reference test as CompiledCodeLocation, so the event fires only
				// when another instance is stored.
				if (!object.ReferenceEquals(lastCodeLocation, value))
				{
					lastCodeLocation = value;
					
					OnLastCodeLocationChanged(EventArgs.Empty);
				}
			}
		}


		private void OnCompiledCodeLocationChanged(EventArgs e)
		{
			if (CompiledCodeLocationChanged != null)
			{
				CompiledCodeLocationChanged(this, e);
			}
		}
		
		private void OnLastCodeLocationChanged(EventArgs e)
		{
			if (LastCodeLocationChanged != null)
			{
				LastCodeLocationChanged(this, e);
			}
		}

		public event EventHandler CompiledCodeLocationChanged;

		public event EventHandler LastCodeLocationChanged;

		#endregion

		/// <summary>
		/// With no compiled table assigned, returns null without building a locater.
		/// </summary>
		public CodeLocation LocateObjectInCompiledTable(int column, int line)
		{
			if (compileCodeLocation == null)
			{
				return null;
			}

			FileLocater fileLocater = new FileLocater(compileCodeLocation, column, line);
			return fileLocater.Locate();
		}

		/// <summary>
		/// When there is no table, beforeLocation is set to null together with the result;
		/// otherwise both values come from FileLocater.Locate.
		/// </summary>
		public CodeLocation LocateObjectInCompiledTable(int column, int line, out CodeLocation beforeLocation)
		{
			if (compileCodeLocation == null)
			{
				beforeLocation = null;
				return null;
			}

			FileLocater fileLocater = new FileLocater(compileCodeLocation, column, line);
			return fileLocater.Locate(out beforeLocation);
		}

		/// <summary>
		/// Both callers test their table for null first, so they return null rather than reaching
		/// this exception.
		/// </summary>
		private CodeLocation LocateObject(CodeLocation location, object responsibleObject)
		{
			if (location == null)
			{
				throw new ArgumentNullException("location");
			}
			
			ResponsibleObjectSearcher locater = new ResponsibleObjectSearcher(responsibleObject);
			return locater.Search(location);
		}

		public CodeLocation LocateObjectInCompiledTable(object responsibleObject)
		{
			if (responsibleObject == null)
			{
				throw new ArgumentNullException("responsibleObject");
			}
		
			if (compileCodeLocation == null)
			{
				return null;
			}

			return LocateObject(compileCodeLocation, responsibleObject);
		}

		public CodeLocation LocateObjectInLastTable(object responsibleObject)
		{
			if (responsibleObject == null)
			{
				throw new ArgumentNullException("responsibleObject");
			}
			
			if (lastCodeLocation == null)
			{
				return null;
			}
			
			return LocateObject(lastCodeLocation, responsibleObject);
		}
		
		public CodeLocation LocateObjectInLastTable(int column, int line)
		{
			if (lastCodeLocation == null)
			{
				return null;
			}
			
			FileLocater fileLocater = new FileLocater(lastCodeLocation, column, line);
			return fileLocater.Locate();
		}

		public CodeLocation LocateObjectInLastTable(int column, int line, out CodeLocation beforeLocation)
		{
			if (lastCodeLocation == null)
			{
				beforeLocation = null;
				return null;
			}
			
			FileLocater fileLocater = new FileLocater(lastCodeLocation, column, line);
			return fileLocater.Locate(out beforeLocation);		
		}

		public StreamReader Reader
		{
			get
			{
				lock (this)
				{
					return null;
				}
			}
		}

		public StreamWriter Writer
		{
			get
			{
				lock (this)
				{
					return null;
				}
			}
		}

		public RootNamespace RootNamespace
		{
			get
			{
				return rootNamespace;
			}
		}

		public ProjectItemEmbeddedContent EmbeddedContent
		{
			get
			{
				lock(this)
				{
					return projectItemEmbeddedContent;
				}
			}
		}
		
		public bool HasEmbeddedContent
		{
			get
			{
				lock(this)
				{
					return projectItemEmbeddedContent != null;
				}
			}
		}
		
		/// <summary>
		/// Used when loading from XML; only the properties collection is created, leaving
		/// rootNamespace and the embedded content null here.
		/// </summary>
		protected ProjectItem(XmlLoaderInfo info) : base(info)
		{
			InitCollections();
		}

		/// <summary>
		/// Chains to the owner constructor so properties exist before the root namespace is stored;
		/// a null rootNamespace is accepted.
		/// </summary>
		public ProjectItem(DataObject owner, RootNamespace rootNamespace) : this(owner)
		{
			this.rootNamespace = rootNamespace;
		}

		/// <summary>
		/// Unlike the root-namespace constructor, this one rejects null content.
		/// </summary>
		public ProjectItem(DataObject owner, ProjectItemEmbeddedContent embeddedContent)
			: this(owner)
		{
			if (embeddedContent == null)
			{
				throw new ArgumentNullException("embeddedContent");
			}

			this.projectItemEmbeddedContent = embeddedContent;
		}

		public ProjectItem(DataObject owner) : base(owner)
		{
			InitCollections();
		}

		/// <summary>
		/// Example: an item whose rootNamespace is set gets IsDesignTimeBuildInput true; one
		/// without gets false. It depends on properties, which every constructor creates.
		/// </summary>
		protected internal override void Initialize(XmlLoaderInfo info)
		{
			properties.IsDesignTimeBuildInput = (rootNamespace != null);
		}
		
		public Project Project
		{
			get
			{
				// A null Owner yields null, while an Owner that is not a Project throws
				// InvalidCastException.
				return (Project)Owner;
			}
		}

		#endregion		

		/// <summary>
		/// The build file name comes from the BuildSourceFile property entry, not from the item's
		/// path properties.
		/// </summary>
		string IBuildSourceFile.FileName
		{
			get
			{
				return properties.BuildSourceFile;
			}
		}
	}
}
