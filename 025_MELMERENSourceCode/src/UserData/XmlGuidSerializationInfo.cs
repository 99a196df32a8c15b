/*
 * Assigns GUID-string ids to objects for XML serialization and keeps two hashtables, object to id
 * and id to object, in step under a lock on the instance. New ids are drawn until one is not
 * already in use. NextId holds a further unused GUID that is drawn again after each assignment or
 * registration.
 */
using System;
using System.Collections;

namespace MELMEREN.SourceCode.UserData
{
	public class XmlGuidSerializationInfo : XmlAbstractSerializationInfo, IXmlSerializationInfo
	{
		private string nextId;

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (objectIds != null)
				{
					objectIds.Clear();
					objectIds = null;
				}
				if (idObjects != null)
				{
					idObjects.Clear();
					idObjects = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Returns the object-to-id table itself, so enumerating it gives DictionaryEntry pairs
		/// keyed by object.
		/// </summary>
		public IEnumerable GetObjectIds()
		{
			return objectIds;
		}

		private Hashtable objectIds = new Hashtable(1000);
		private Hashtable idObjects = new Hashtable(1000);

		public XmlGuidSerializationInfo()
		{
			this.nextId = Guid.NewGuid().ToString();
		}
		public override string GetObjectId(object value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			// format of id should match with this: <guid>
			lock (this)
			{
				string existingId = (string)objectIds[value];
				string newId;
		
				if (existingId == null)
				{ /// need to create it
					// The id handed out is freshly drawn, not the previous NextId value.
					newId= this.GenerateNextGuid();
					objectIds.Add(value, newId);
					idObjects.Add(newId, value);
					this.nextId = GenerateNextGuid();
				}
				else
				{
					newId = existingId;
				}
				return newId;
			}
		}

		private String GenerateNextGuid() 
		{
			String tmpNextGuid;	

			do 
			{	
				tmpNextGuid = Guid.NewGuid().ToString();	
			} 
			while (idObjects.Contains(tmpNextGuid));
		
			return tmpNextGuid;
		}
		public override void RegisterObjectId(object value, string id)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			if (id == null)
			{
				throw new ArgumentNullException("id");
			}

			lock (this)
			{
				// Both directions are checked before either table changes, so a rejected call
				// leaves the maps untouched.
				if (objectIds.Contains(value))
				{
					throw new InvalidOperationException("object has already id");
				}
				if (idObjects.Contains(id))
				{
					throw new InvalidOperationException("id already assigned");
				}

				// always generate next guid
				nextId = GenerateNextGuid();

				objectIds.Add(value, id);
				idObjects.Add(id, value);
			}
		}
		public override object GetObject(string id)
		{
			if (id == null)
			{
				throw new ArgumentNullException("id");
			}
			lock (this)
			{
				// An unknown id gives null.
				return idObjects[id];
			}
		}

		public override string NextId
		{
			get
			{
				return nextId;
			}
		}
	}
}
