/*
 * Keeps named Property objects of one owner in a hashtable keyed by name, and moves them to and
 * from XML as child Property elements with Name and Value attributes. Looking up an unknown name
 * through the indexer creates and stores an empty Property, so reads can grow the table, while
 * Contains does not. Save writes only exportable values that are set and differ from their
 * default; Load parses each one back to the type of the current or default value.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Xml;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Project;
using MELMEREN.SourceCode.UserData;
using MELMEREN.XUtility;

namespace MELMEREN.SourceCode.Project
{	
	public class Properties : DataObject, IXmlCustomSerializer, ICloneable
	{
	
		/// <summary>
		/// Builds a fresh instance of the runtime type with a null owner and copies values only
		/// into the writable entries that instance already holds after construction; reading
		/// this[p.Name] adds any such name that is missing here.
		/// </summary>
		public object Clone()
		{
			Properties prop = (Properties)Activator.CreateInstance(this.GetType(), new object[]{null});
			foreach (Property p in prop.hashtable.Values)
			{
				if (!p.IsReadOnly)
				{
					p.Value = this[p.Name].Value;
				}
			}
			return prop;
		}
	
	
		protected Hashtable hashtable;
		
		protected void Add(string name, object value, object defaltValue)
		{

			Add(new Property(this, name, value, defaltValue));
		}
		
		protected void Add(Property property)
		{

			if (property == null)
			{
				throw new ArgumentNullException();
			}
			hashtable[property.Name] = property; // replaces it, if it is already defined
		}

		/// <summary>
		/// xml loader constructor
		/// </summary>
		protected Properties(XmlLoaderInfo info) : base(info)
		{
			 hashtable = new Hashtable();
		}

		/// <summary>
		/// standard constructor
		/// </summary>
		public Properties(DataObject owner) : base(owner)
		{
			hashtable = new Hashtable();
		}			
		
		public Property this[string name] {
			get {
				if (name == null) {
					throw new ArgumentNullException("name");
				}
				
				Property p = (Property) hashtable[name];
				if (p == null) {
					p = new Property(this, name);
					Add(p);
				}
				return p;
			}
		}
		
	
		/// <remarks>
		/// This method determines wether a key is in the hashtable or not.
		/// </remarks>
		/// <returns>
		/// True if key is in the hashtable, false if not.
		/// </returns>
		public bool Contains(string name) {
		
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			
			return hashtable[name] != null;
		}
		
		/// <remarks>
		/// This method updates all items, if they exist in the specified properties.
		/// </remarks>
		public void UpdateValuesFrom(Properties properties)
		{
			if (properties == null)
			{
				throw new ArgumentNullException("properties");
			}
			
			foreach (Property p in hashtable.Values)
			{
				// Checks Contains first so that names missing from the source are skipped rather
				// than created there by its indexer; read-only entries keep their value.
				if (!p.IsReadOnly && properties.Contains(p.Name))
				{
					p.Value = properties[p.Name].Value;
				}
			}
		}
		
		public virtual void Save(IXmlSaverObjectManager saverObjManager, XmlElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			
			foreach (DictionaryEntry entry in hashtable)
			{
				string    name = (string)entry.Key;
				Property p    = (Property)entry.Value;
				
				// A null value, or one equal to the default by Equals, is left out, so on load
				// that property keeps whatever its constructor set.
				if (p.Exportable && p.value != null && !p.value.Equals(p.defaultValue))
				{
					XmlElement xp = element.OwnerDocument.CreateElement("Property");
					xp.SetAttribute("Name", name);
					TypeConverter tc = TypeDescriptor.GetConverter(p.value.GetType());
					xp.SetAttribute("Value", tc.ConvertToInvariantString(p.value));
					element.AppendChild(xp);
				}
			}
		}

		
		public void Load(IXmlLoaderObjectManager loaderObjManager, XmlElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			
			foreach (XmlNode node in element.ChildNodes)
			{
				if (node is XmlElement)
				{
					XmlElement el = (XmlElement)node;
					if (el.Name == "Property" && el.NodeType == XmlNodeType.Element) 
					{
						string attr  = el.GetAttribute("Name");
						string value = el.GetAttribute("Value");

						if (attr != null && value != null) 
						{
							Property p = this[attr];
							
							// The target type comes from the current value, else the default
							// value, else string; for example, a property whose default is an int
							// parses "42" to 42, and a name unknown so far stays a string.
							Type type = p.value != null ? p.value.GetType() : (p.defaultValue != null ? p.defaultValue.GetType() : typeof(string));
							try 
							{
								if (type.IsEnum)
								{
									p.value = Enum.Parse(type, value);
								}
								else
								{
									TypeConverter tc = TypeDescriptor.GetConverter(type);
									// Writes the field directly, so loading does no read-only
									// check and raises no change event.
									p.value = tc.ConvertFromInvariantString(value);
								}
							}
							catch (Exception e)
							{
								MELMEREN.XUtility.ErrorReportingLogger.ReportNonfatalException(e);
								// The original error is logged as nonfatal and then replaced by a
								// ProjectLoadException that names the text and the type.
								throw new ProjectLoadException("Cannot convert value '" + value + "' to type " + type.FullName);
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Cannot be set through Value or DefaultValue and is never saved; a clone keeps only the
		/// name, with no owner or value.
		/// </summary>
		public class ReadOnlyProperty : Property
		{
			public ReadOnlyProperty(DataObject owner, string name) : base(owner, name)
			{
			}
			
			public override bool IsReadOnly
			{
				get
				{
					return true;
				}
			}
			
			public override bool Exportable
			{
				get
				{
					return false;
				}
			}
			
			public override object Clone()
			{
				return new ReadOnlyProperty(null, name);
			}
		}

		/// <summary>
		/// Can be set like any Property but is skipped by Save; its Value changes raise
		/// SuppressDirtyChangeEventArgs instead of ChangeEventArgs.
		/// </summary>
		public class NonExportableProperty : Property
		{
			public NonExportableProperty(DataObject owner, string name) : base(owner, name)
			{
			}
			
			public override bool Exportable
			{
				get
				{
					return false;
				}
			}
			
			public override object Clone()
			{
				return new NonExportableProperty(null, name);
			}
		}	
	}
}
