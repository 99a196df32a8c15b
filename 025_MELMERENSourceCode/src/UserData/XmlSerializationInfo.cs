/*
 * Assigns decimal-number ids to objects for XML serialization, keeping object-to-id and
 * id-to-object hashtables in step under a lock on the instance. The counter starts at the value
 * passed to the constructor and moves past any number already used as an id, so ids registered
 * from a loaded file are skipped.
 */
using System;
using System.Collections;
using System.Globalization;

namespace MELMEREN.SourceCode.UserData
{
	public class XmlSerializationInfo : XmlAbstractSerializationInfo, IXmlSerializationInfo
	{
		private long nextId;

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

		public IEnumerable GetObjectIds()
		{
			return objectIds;
		}

		private Hashtable objectIds = new Hashtable(1000);
		private Hashtable idObjects = new Hashtable(1000);

		public XmlSerializationInfo(long nextId)
		{
			this.nextId = nextId;
		}
		public override string GetObjectId(object value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			// format of id should match with this: <decimal>
			lock (this)
			{
				string existingId = (string)objectIds[value];
				string newId;

				if (existingId == null)
				{ /// need to create it
					newId = this.GenerateNextGuid();
					objectIds.Add(value, newId);
					idObjects.Add(newId, value);
					// Advances past the id just stored: with nextId 5 and "5" and "6" in use, the
					// first call returns "7" and this call leaves NextId at "8".
					GenerateNextGuid();
				}
				else
				{
					newId = existingId;
				}
				return newId;
			}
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
				if (objectIds.Contains(value))
				{
					throw new InvalidOperationException("object has already id");
				}
				if (idObjects.Contains(id.ToString(CultureInfo.InvariantCulture)))
				{
					throw new InvalidOperationException("id already assigned");
				}

				// Runs before the new id is stored, so NextId may equal that id until the next
				// GetObjectId skips past it.
				GenerateNextGuid();
				objectIds.Add(value, id);
				idObjects.Add(id, value);
			}
		}

		private string GenerateNextGuid()
		{
			// Moves forward only while the current number is taken and never past a free one, so
			// the same id comes back until it is stored.
			while (idObjects.Contains(nextId.ToString(CultureInfo.InvariantCulture)))
			{
				nextId++;
			}

			return nextId.ToString(CultureInfo.InvariantCulture);
		}
		public override object GetObject(string id)
		{
			if (id == null)
			{
				throw new ArgumentNullException("id");
			}
			lock (this)
			{
				return idObjects[id];
			}
		}
		public override string NextId
		{
			get
			{
				return nextId.ToString(CultureInfo.InvariantCulture);
			}
		}
	}
}
