using System;
using System.Collections;
using Microsoft.DirectX.DirectInput;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// A set of input actions of one game genre. The map gives each action a state slot, binds
	/// the actions to the attached devices that suit them (<see cref="MapDevices"/>) and raises
	/// <see cref="Action"/> for each buffered input record of its actions.
	/// </summary>
	public class XInputActionMap
	{
		private readonly Guid guid;
		private readonly int genre;
		private readonly ArrayList actions = new ArrayList();
		private readonly ArrayList states = new ArrayList();

		/// <summary>
		/// Number of input records each mapped device buffers between two polls.
		/// </summary>
		public const int BufferSize = 16;

		public XInputActionMap(Guid guid, int genre)
		{
			this.guid = guid;
			this.genre = genre;
		}

		public Guid Guid
		{
			get { return guid; }
		}

		public int Genre
		{
			get { return genre; }
		}

		public object SyncRoot
		{
			get { return this; }
		}

		/// <summary>
		/// Adds <paramref name="action"/> to the map and gives it a state slot.
		/// </summary>
		public void Add(XInputAction action)
		{
			if (action == null) throw new ArgumentNullException("action");
			lock (SyncRoot)
			{
				if (action.map != null) throw new ArgumentException(null, "action");
				action.map = this;
				action.stateIndex = states.Add(0);
				actions.Add(action);
			}
		}

		/// <summary>
		/// The actions in the form DirectInput maps to devices.
		/// </summary>
		public ActionFormat ActionFormat
		{
			get
			{
				lock (SyncRoot)
				{
					ActionFormat format = new ActionFormat();
					format.ActionMapGuid = guid;
					format.Genre = genre;
					format.BufferSize = BufferSize;
					Microsoft.DirectX.DirectInput.Action[] list = new Microsoft.DirectX.DirectInput.Action[actions.Count];
					for (int i = 0; i < list.Length; i++)
						list[i] = ((XInputAction)actions[i]).action;
					format.Actions = list;
					return format;
				}
			}
		}

		/// <summary>
		/// Binds the actions to every attached device that suits them, with the settings of
		/// <paramref name="userName"/> (null: the current user), and adds those devices to
		/// <paramref name="mappedDevices"/>.
		/// </summary>
		public void MapDevices(string userName, IList mappedDevices)
		{
			if (mappedDevices == null) throw new ArgumentNullException("mappedDevices");
			lock (SyncRoot)
			{
				ActionFormat format = ActionFormat;
				foreach (SemanticsInstance instance in Manager.GetDevices(format, userName, EnumDevicesBySemanticsFlags.AttachedOnly))
				{
					Device device = new Device(instance.Instance.InstanceGuid);
					device.BuildActionMap(format, userName, ActionMapControl.Default);
					device.SetActionMap(format, userName, ApplyActionMap.Default);
					mappedDevices.Add(device);

					foreach (Microsoft.DirectX.DirectInput.Action mapped in format.Actions)
					{
						XInputAction action = XInputAction.FromApplicationData(mapped.ApplicationData);
						if (action != null)
						{
							action.action = mapped;
							action.SetMapped(device);
						}
					}
				}
			}
		}

		/// <summary>
		/// The last value of the action in slot <paramref name="index"/>.
		/// </summary>
		public int GetState(int index)
		{
			lock (SyncRoot)
			{
				return (int)states[index];
			}
		}

		public void SetState(int index, int value)
		{
			lock (SyncRoot)
			{
				states[index] = value;
			}
		}

		/// <summary>
		/// Raised for each input record of the map's actions.
		/// </summary>
		public event XInputActionHandler Action;

		protected internal void OnAction(Device device, XInputAction action, int data, BufferedData buffData)
		{
			XInputActionHandler handler = Action;
			if (handler != null)
				handler(device, action, data, buffData);
		}
	}
}
