/*
 * Wraps one DirectInput Action for an action map. Each instance gets a process-wide integer id,
 * stored both as the Action's ApplicationData and in a static table, so buffered input can be
 * traced back to its object through FromApplicationData. After mapping, SetMapped records the
 * device and object type. OnAction turns each input value into State, which the owning map keeps,
 * then raises the instance event and passes the input on to the map.
 */
using System;
using System.Collections;
using Microsoft.DirectX.DirectInput;
using System.Globalization;

namespace MELMEREN.XSpace
{
	public class XInputAction
	{
		internal int id;
		internal Device device;
		internal DeviceObjectTypeFlags type;

		internal Microsoft.DirectX.DirectInput.Action action;
		internal XInputActionMap map;

		/// <summary>
		/// Ids start at 1 and grow by one per instance. Entries are never removed from the table,
		/// so every action created stays reachable from it.
		/// </summary>
		private int OID;	// XInputAction's own ObjectID 
		private static int nextOID = 1;
		private static Hashtable OIDToObject = new Hashtable();

		private void NewObject() 
		{
			OID = nextOID++;
			OIDToObject.Add(OID, this);
		}

		/// <summary>
		/// The Hashtable indexer returns null for an id that is not in the table.
		/// </summary>
		protected internal static XInputAction FromApplicationData(int data)
		{
			return (XInputAction) OIDToObject[data];
		}

		/// <summary>
		/// Stays -1 until the map assigns a slot; State throws while it is negative.
		/// </summary>
		internal int stateIndex = -1;

		public XInputAction(string name, int id, object semantic, ActionAttributeFlags flags)
		{
			NewObject();

			this.id = id;

			action = new Microsoft.DirectX.DirectInput.Action();

			action.ApplicationData = OID;
			action.ActionName = name;
			action.Semantic = (int) semantic;
			action.Flags = flags;
		}

		public XInputAction(string name, int id, object semantic)
			: this(name, id, semantic, ActionAttributeFlags.None)
		{

		}

		public int Id 
		{
			get { return id; }
		}

		public int State
		{
			get 
			{
				if (stateIndex < 0)
					throw new InvalidOperationException(RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XInputAction.NotMapped"));

				return map.GetState(stateIndex); 
			}
			set 
			{
				if (stateIndex < 0)
					throw new InvalidOperationException(RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XInputAction.NotMapped"));

				map.SetState(stateIndex, value);
			}
		}

		public Device Device 
		{
			get { return device; }
		}

		public DeviceObjectTypeFlags Type 
		{
			get { return type; }
		}

		public string Name 
		{
			get { return action.ActionName; }
		}

		public int Semantic
		{
			get { return action.Semantic; }
		}

		public object SyncRoot 
		{
			get { return this; }
		}

		protected internal void SetMapped(Device device) 
		{
			lock (SyncRoot)
			{
				this.device = device;
				this.type = (DeviceObjectTypeFlags) DInputHelper.GetTypeCode(action.ObjectId);
			}
		}

		public bool IsMapped 
		{
			get { return device != null; }
		}

		public DeviceObjectInstance DeviceObject
		{
			get 
			{
				lock (SyncRoot)
				{
					return Device.GetObjectInformation(action.ObjectId, ParameterHow.ById);
				}
			}
		}


		public event XInputActionHandler Action;

		/// <summary>
		/// Buttons report pressed in the high bit of the low byte, so data 0x80 becomes 1 and 0x00
		/// becomes 0. Axes and other objects store data unchanged.
		/// </summary>
		protected internal void OnAction(Device device, XInputAction action, int data, BufferedData buffData)
		{
			lock (SyncRoot)
			{
				if ((this.type & DeviceObjectTypeFlags.Button) != 0)
					State = (data & 0x80) == 0 ? 0 : 1;
				else
					State = data;
			}

			if (Action != null)
				Action(device, action, data, buffData);

			map.OnAction(device, action, data, buffData);
		}
	}
}
