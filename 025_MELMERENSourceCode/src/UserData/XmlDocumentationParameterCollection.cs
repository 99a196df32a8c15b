using System;

namespace MELMEREN.SourceCode.UserData
{
	/// <summary>
	/// Parameter list whose OnValidate accepts only XmlDocumentationParameter items.
	/// </summary>
	public class XmlDocumentationParameterCollection : DataObject.DataObjectCollection
	{
		/// <summary>
		/// constructor
		/// </summary>
		public XmlDocumentationParameterCollection(DataObject owner) : base(owner)
		{
		}

		/// <summary>
		/// indexer
		/// </summary>
		public XmlDocumentationParameter this[int index] 
		{ 
			get 
			{ 
				
				return (XmlDocumentationParameter) GetAt(index); 
			}
		}


		/// <summary>
		/// add
		/// </summary>
		public int Add(XmlDocumentationParameter value)
		{
			// Goes through List, so OnValidate runs and other item types are rejected.
			return List.Add(value);
		}

		/// <summary>
		/// copy to
		/// </summary>
		public void CopyTo(XmlDocumentationParameter[] array, int index)
		{
			this.List.CopyTo(array, index);
		}


		/// <summary>
		/// contains
		/// </summary>
		public bool Contains(XmlDocumentationParameter value)
		{
			return List.Contains(value);
		}


		/// <summary>
		/// index of
		/// </summary>
		public int IndexOf (XmlDocumentationParameter value)
		{
			return List.IndexOf (value);
		}

		/// <summary>
		/// Insert
		/// </summary>
		public void Insert (int index, XmlDocumentationParameter value)
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// remove
		/// </summary>
		public void Remove(XmlDocumentationParameter value)
		{
			List.Remove(value);
		}

		/// <summary>
		/// accepts only XmlDocumentationParameter items
		/// </summary>
		protected override void OnValidate(object value)
		{
			if (!(value is XmlDocumentationParameter))
			{
				throw new ArgumentOutOfRangeException("value", "XmlDocumentationParameter expected.");
			}
			base.OnValidate(value);
		}
	}
}
