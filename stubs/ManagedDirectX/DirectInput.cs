// Stands in for Managed DirectX: Microsoft.DirectX.DirectInput. The stand-in sees no input
// hardware of its own: the keyboard and mouse report nothing pressed and nothing buffered, and no
// game controller is attached.
using System;
using System.Collections;
using System.Windows.Forms;

namespace Microsoft.DirectX.DirectInput
{
	[Flags]
	public enum CooperativeLevelFlags
	{
		Exclusive = 0x1, NonExclusive = 0x2, Background = 0x8,
	}

	[Flags]
	public enum DeviceObjectTypeFlags
	{
		RelativeAxis = 0x1, AbsoluteAxis = 0x2, Button = 0xC,
	}

	public enum ParameterHow
	{
		ById = 1,
	}

	[Flags]
	public enum ActionAttributeFlags
	{
		None = 0,
	}

	public enum ConfigureDevicesFlags
	{
		Edit = 1,
	}

	[Flags]
	public enum FileEffectsFlags
	{
		Default = 0,
	}

	public enum DeviceClass
	{
		GameControl = 4,
	}

	[Flags]
	public enum EnumDevicesFlags
	{
		AttachedOnly = 1,
	}

	/// <summary>The data formats of devices.</summary>
	public enum DeviceDataFormat
	{
		Joystick = 3,
	}

	/// <summary>The identifiers of the system devices.</summary>
	public static class SystemGuid
	{
		public static readonly Guid Keyboard = new Guid("6f1d2b61-d5a0-11cf-bfc7-444553540000");
		public static readonly Guid Mouse = new Guid("6f1d2b60-d5a0-11cf-bfc7-444553540000");
	}

	/// <summary>Finds and configures input devices.</summary>
	public static class Manager
	{
		/// <summary>No device of the class is attached to the stand-in.</summary>
		public static DeviceList GetDevices(DeviceClass deviceClass, EnumDevicesFlags flags)
		{
			return new DeviceList();
		}

		/// <summary>No device suits the actions: the stand-in has none attached.</summary>
		public static SemanticsInstanceList GetDevices(ActionFormat actionFormat, string userName, EnumDevicesBySemanticsFlags flags)
		{
			return new SemanticsInstanceList();
		}

		/// <summary>The stand-in has no configuration dialog; the mapping stays as it is.</summary>
		public static void ConfigureDevices(ConfigureDevicesParameters parameters, ConfigureDevicesFlags flags)
		{
		}
	}

	/// <summary>Devices found by <see cref="Manager.GetDevices"/>.</summary>
	public class DeviceList : IEnumerable
	{
		ArrayList devices = new ArrayList();

		public IEnumerator GetEnumerator()
		{
			return devices.GetEnumerator();
		}
	}

	/// <summary>An attached device.</summary>
	public struct DeviceInstance
	{
		public Guid InstanceGuid;
	}

	/// <summary>An input device that reports nothing pressed.</summary>
	public class Device : IDisposable
	{
		Guid guid;
		InputProperties properties = new InputProperties();

		public Device(Guid deviceGuid)
		{
			guid = deviceGuid;
		}

		public DeviceCaps Caps
		{
			get { return new DeviceCaps(); }
		}

		public InputProperties Properties
		{
			get { return properties; }
		}

		/// <summary>The objects (axes, buttons) of the device: none.</summary>
		public DeviceObjectList Objects
		{
			get { return new DeviceObjectList(); }
		}

		public void SetDataFormat(DeviceDataFormat format)
		{
		}

		public void SetCooperativeLevel(Control control, CooperativeLevelFlags flags)
		{
		}

		public void Acquire()
		{
		}

		public void Poll()
		{
		}

		/// <summary>Binds the actions to the device's objects: the stand-in's devices have none.</summary>
		public void BuildActionMap(ActionFormat actionFormat, string userName, ActionMapControl flags)
		{
		}

		public void SetActionMap(ActionFormat actionFormat, string userName, ApplyActionMap flags)
		{
		}

		/// <summary>No input was buffered.</summary>
		public BufferedDataCollection GetBufferedData()
		{
			return new BufferedDataCollection();
		}

		public DeviceObjectInstance GetObjectInformation(int obj, ParameterHow how)
		{
			DeviceObjectInstance instance = new DeviceObjectInstance();
			instance.ObjectId = obj;
			return instance;
		}

		/// <summary>The stand-in plays no force feedback: no effects.</summary>
		public EffectList GetEffects(string fileName, FileEffectsFlags effectsFlags)
		{
			return new EffectList();
		}

		/// <summary>No key is down.</summary>
		public KeyboardState GetCurrentKeyboardState()
		{
			return new KeyboardState();
		}

		public JoystickState CurrentJoystickState
		{
			get { return new JoystickState(); }
		}

		public MouseState CurrentMouseState
		{
			get { return new MouseState(); }
		}

		public void Dispose()
		{
		}
	}

	/// <summary>Capabilities of an input device.</summary>
	public struct DeviceCaps
	{
		public bool ForceFeedback
		{
			get { return false; }
		}
	}

	/// <summary>A value range of an axis.</summary>
	public struct InputRange
	{
		public int Min;
		public int Max;

		public InputRange(int min, int max)
		{
			Min = min;
			Max = max;
		}
	}

	/// <summary>Settings of a device and its axes.</summary>
	public class InputProperties
	{
		public bool AxisModeAbsolute { get; set; }

		public void SetRange(ParameterHow how, int obj, InputRange range)
		{
		}

		public void SetDeadZone(ParameterHow how, int obj, int value)
		{
		}

		public void SetSaturation(ParameterHow how, int obj, int value)
		{
		}
	}

	/// <summary>The objects of a device.</summary>
	public class DeviceObjectList : IEnumerable
	{
		public IEnumerator GetEnumerator()
		{
			return new DeviceObjectInstance[0].GetEnumerator();
		}
	}

	/// <summary>An axis or button of a device.</summary>
	public struct DeviceObjectInstance
	{
		public int ObjectId;
	}

	/// <summary>One buffered input event.</summary>
	public struct BufferedData
	{
		public int Data;
		public int ApplicationData;
	}

	/// <summary>The buffered input events of a device.</summary>
	public class BufferedDataCollection
	{
		ArrayList items = new ArrayList();

		public int Count
		{
			get { return items.Count; }
		}

		public BufferedData this[int index]
		{
			get { return (BufferedData)items[index]; }
		}
	}

	/// <summary>The state of the keys.</summary>
	public class KeyboardState
	{
	}

	/// <summary>The state of a game controller.</summary>
	public struct JoystickState
	{
	}

	/// <summary>The state of the mouse.</summary>
	public struct MouseState
	{
	}

	/// <summary>A force feedback effect stored in a file.</summary>
	public struct FileEffect
	{
		public Guid EffectGuid;
		public Effect EffectStruct;
	}

	/// <summary>The parameters of a force feedback effect.</summary>
	public struct Effect
	{
	}

	/// <summary>Effects read from a file.</summary>
	public class EffectList : IEnumerable
	{
		ArrayList effects = new ArrayList();

		public int Count
		{
			get { return effects.Count; }
		}

		public IEnumerator GetEnumerator()
		{
			return effects.GetEnumerator();
		}
	}

	/// <summary>A force feedback effect on a device (the stand-in plays none).</summary>
	public class EffectObject : IDisposable
	{
		public EffectObject(Guid effectGuid, Effect effect, Device device)
		{
		}

		public void Download()
		{
		}

		public void Start(int iterations)
		{
		}

		public void Dispose()
		{
		}
	}

	/// <summary>A game action mapped to a device object.</summary>
	public struct Action
	{
		public int ApplicationData;
		public int Semantic;
		public ActionAttributeFlags Flags;
		public string ActionName;
		public int ObjectId;
	}

	/// <summary>A set of actions of one game genre.</summary>
	public class ActionFormat
	{
		public Guid ActionMapGuid;
		public int Genre;
		public int BufferSize;
		public Action[] Actions = new Action[0];
	}

	[Flags]
	public enum EnumDevicesBySemanticsFlags
	{
		AttachedOnly = 0,
	}

	public enum ActionMapControl
	{
		Default = 0,
	}

	public enum ApplyActionMap
	{
		Default = 0,
	}

	/// <summary>A device found for the actions of an action format.</summary>
	public struct SemanticsInstance
	{
		public DeviceInstance Instance;
	}

	/// <summary>Devices found by <see cref="Manager.GetDevices(ActionFormat, string, EnumDevicesBySemanticsFlags)"/>.</summary>
	public class SemanticsInstanceList : IEnumerable
	{
		ArrayList devices = new ArrayList();

		public IEnumerator GetEnumerator()
		{
			return devices.GetEnumerator();
		}
	}

	/// <summary>What the device configuration dialog shows.</summary>
	public class ConfigureDevicesParameters
	{
		ActionFormat[] actionFormats;
		string[] userNames;

		public void SetActionFormats(ActionFormat[] value)
		{
			actionFormats = value;
		}

		public void SetUserNames(string[] value)
		{
			userNames = value;
		}
	}
}
