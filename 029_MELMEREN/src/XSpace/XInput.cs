/*
 * Wraps DirectInput behind one static class: Initialize binds a keyboard, a mouse and the first
 * attached game controller to a window, and until it completes the device getters and state
 * getters throw InvalidOperationException. Joystick axes are scaled to a fixed range, with dead
 * zone and saturation read from the two threshold properties when the joystick is set up.
 * SetActionMap applies an action map and fills a shared list of mapped devices. ProcessInputEvents
 * then drains each of those devices' buffered data, resolves every entry to its XInputAction, and
 * raises that action's handlers followed by the static Action event. Shared static state is
 * guarded by a lock on the type object exposed as SyncRoot.
 */
using System;
using System.Collections;

using Microsoft.DirectX.DirectInput;

namespace MELMEREN.XSpace
{
	public sealed class XInput
	{
		/// <summary>
		/// SetJoystickAxisRange scales every joystick axis to AxisMin..AxisMax, so a centred stick
		/// reads about 0. Saturation is measured back from AxisMax.
		/// </summary>
		public const int AxisMax = 10000;
		public const int AxisMin = -10000;

		/// <summary>
		/// Private so the class is used only through its static members.
		/// </summary>
		private XInput()
		{
		}

		/// <summary>
		/// Saturation is passed as AxisMax minus this value, 10000 - 500 = 9500 by default.
		/// DirectInput reads that on a 0 to 10000 scale, so the outer 5 percent of travel reports
		/// the full value. Only SetJoystickAxisDeadZones reads it, so a change affects joysticks
		/// set up afterwards, not the current one.
		/// </summary>
		static int axisSaturationThreshold = 500;

		public static int AxisSaturationThreshold
		{
			get 
			{ 
				return axisSaturationThreshold;
			}
			set 
			{
				axisSaturationThreshold = value; 
			}
		}

		/// <summary>
		/// Passed unchanged as each axis dead zone: 500 on DirectInput's 0 to 10000 scale covers
		/// the central 5 percent. Like the saturation setting, it takes effect only when a joystick
		/// is set up.
		/// </summary>
		static int axisDeadZoneThreshold = 500;

		public static int AxisDeadZoneThreshold
		{
			get { return axisDeadZoneThreshold; }
			set { axisDeadZoneThreshold = value; }
		}

		/// <summary>
		/// Reads the window held in form, so Initialize assigns form before calling this for a new
		/// joystick device.
		/// </summary>
		static void InitializeJoystick(Device joystick)
		{
			if (joystick == null)
				throw new ArgumentNullException("joystick");

			bool forceFeedback;

			forceFeedback = joystick.Caps.ForceFeedback;

			joystick.SetDataFormat(DeviceDataFormat.Joystick);
			// Background mode keeps input flowing when the window is not focused. Force-feedback
			// devices ask for exclusive access, which DirectInput needs to play effects; other
			// devices share input nonexclusively.
			joystick.SetCooperativeLevel(
				form,
				CooperativeLevelFlags.Background |
					(forceFeedback ?
						CooperativeLevelFlags.Exclusive :
						CooperativeLevelFlags.NonExclusive)
				);

			// Always get data from device as absolute values.
			joystick.Properties.AxisModeAbsolute = true;
		
			// Only objects whose id carries an absolute or relative axis type flag get range, dead
			// zone and saturation; all other objects keep their defaults.
			foreach (DeviceObjectInstance doi in joystick.Objects) 
				// Set value range and deadzone for all joystick axes.
				if ((doi.ObjectId & ((int)DeviceObjectTypeFlags.AbsoluteAxis | (int)DeviceObjectTypeFlags.RelativeAxis)) != 0) 
				{
					SetJoystickAxisRange(joystick, doi.ObjectId);
					SetJoystickAxisDeadZones(joystick, doi.ObjectId);
				}
		}

		/// <summary>
		/// Addresses the axis by object id, so one axis changes at a time.
		/// </summary>
		internal static void SetJoystickAxisRange(Device joystick, int axisId)
		{
			if (joystick == null)
				throw new ArgumentNullException("joystick");

			joystick.Properties.SetRange(
				ParameterHow.ById,
				axisId,
				new InputRange(AxisMin, AxisMax)
				);
		}

		/// <summary>
		/// With the defaults this sets dead zone 500 and saturation 9500 on the given axis.
		/// </summary>
		internal static void SetJoystickAxisDeadZones(Device joystick, int axisId)
		{
			if (joystick == null)
				throw new ArgumentNullException("joystick");

			joystick.Properties.SetDeadZone(ParameterHow.ById, axisId, AxisDeadZoneThreshold);
			joystick.Properties.SetSaturation(ParameterHow.ById, axisId, AxisMax - AxisSaturationThreshold);
		}

		/// <summary>
		/// Reads an effect file, creates one EffectObject per entry on this device and downloads
		/// each, returning them in file order. Returns null for a null device or one without force
		/// feedback. The device is acquired first because downloading an effect needs an acquired
		/// device.
		/// </summary>
		public static EffectObject[] LoadFFEffects(Device joystick, string fileName)
		{
			lock (SyncRoot) 
			{
				if (joystick == null || !joystick.Caps.ForceFeedback)
					return null;

				joystick.Acquire();
				EffectList effects = joystick.GetEffects(fileName, FileEffectsFlags.Default);
				// Sized from the list count; i advances with the enumeration, so each file entry
				// fills one slot.
				EffectObject[] res = new EffectObject[effects.Count];

				int i = 0;
				foreach (FileEffect effInfo in effects) 
				{
					EffectObject newEffect = new EffectObject(effInfo.EffectGuid, effInfo.EffectStruct, joystick);
					newEffect.Download();
					res[i++] = newEffect;
				}

				return res;
			}
		}

		/// <summary>
		/// Uses the joystick chosen by Initialize. Throws before initialization and returns null if
		/// no force-feedback joystick was found. Re-entering SyncRoot in the inner call is allowed
		/// because the lock is reentrant.
		/// </summary>
		public static EffectObject[] LoadFFEffects(string fileName)
		{
			lock (SyncRoot) 
			{
				if (!initialized)
					throw new InvalidOperationException("Device is not initialized.");

				return LoadFFEffects(joystick, fileName);
			}
		}

		/// <summary>
		/// Plays the effects once each, in array order. A null array is ignored, but a null element
		/// throws from PlayFFEffect and skips the rest. The lock is on the array itself, an array's
		/// SyncRoot, so it serialises only callers passing the same array.
		/// </summary>
		public static void PlayFFEffects(params EffectObject[] effects)
		{
			if (effects == null)
				return;

			lock (effects.SyncRoot)
			{
				for (int i = 0, cnt = effects.Length; i < cnt; i++)
					PlayFFEffect(effects[i]);
			}
		}

		public static void PlayFFEffect(EffectObject effect) 
		{
			if (effect == null)
				throw new ArgumentNullException("effect");

			// One iteration of the effect.
			effect.Start(1);
		}

		/// <summary>
		/// Set only by a completed Initialize and never cleared, so a second Initialize call
		/// throws.
		/// </summary>
		static bool initialized;

		public static bool Initialized
		{
			get { return initialized; }
		}


		/// <summary>
		/// Window given to Initialize; every device's cooperative level is tied to it.
		/// </summary>
		static System.Windows.Forms.Form form;

		public static System.Windows.Forms.Form Form
		{
			get { return form; }
		}

		/// <summary>
		/// Configures the XInput environment for use with keyboard, joystick,
		/// mouse, and force feedback, enabling you to query whether such devices
		/// are currently available.
		/// </summary>
		/// <param name="focusForm">The window to manage focus information for.</param>
		public static void Initialize(System.Windows.Forms.Form focusForm)
		{
			if (focusForm == null)
				throw new ArgumentOutOfRangeException("focusForm");

			if (initialized) 
				throw new InvalidOperationException("XInput is initialized.");

			// Mouse and keyboard get background, nonexclusive access. Only the first attached game
			// controller is used because the loop breaks after one. With none attached, joystick
			// stays null and IsJoystickPresent reports false.
			lock (SyncRoot) 
			{
				form = focusForm;
				mouse = new Device(SystemGuid.Mouse);
				mouse.SetCooperativeLevel(form, CooperativeLevelFlags.Background | CooperativeLevelFlags.NonExclusive);

				keyboard = new Device(SystemGuid.Keyboard);
				keyboard.SetCooperativeLevel(form, CooperativeLevelFlags.Background | CooperativeLevelFlags.NonExclusive);

				foreach (DeviceInstance di in Manager.GetDevices(DeviceClass.GameControl, EnumDevicesFlags.AttachedOnly))
				{
					joystick = new Device(di.InstanceGuid);
					InitializeJoystick(joystick);
					break;
				}

				// Set last, so if any device setup above throws, this stays false and the getters
				// keep throwing.
				initialized = true;
			}
		}

		static Device keyboard;

		/// <summary>
		/// Like Mouse and Joystick, this throws until Initialize has completed and is read under
		/// SyncRoot.
		/// </summary>
		public static Device Keyboard
		{
			get 
			{
				lock (SyncRoot)
				{
					if (!initialized)
						throw new InvalidOperationException("Device is not initialized.");

					return keyboard;
				}
			}

		}
		static Device mouse;

		public static Device Mouse
		{
			get 
			{
				lock (SyncRoot)
				{
					if (!initialized)
						throw new InvalidOperationException("Device is not initialized.");

					return mouse;
				}
			}

		}

		static Device joystick;

		public static Device Joystick
		{
			get 
			{
				lock (SyncRoot)
				{
					if (!initialized)
						throw new InvalidOperationException("Device is not initialized.");

					return joystick;
				}
			}
		}

		/// <summary>
		/// These checks go through the locked getters, so before Initialize they throw instead of
		/// returning false.
		/// </summary>
		public static bool IsJoystickPresent
		{
			get { return Joystick != null; }
		}

		public static bool IsMousePresent
		{
			get { return Mouse != null; }
		}

		public static bool IsKeyboardPresent
		{
			get { return Keyboard != null; }
		}

		/// <summary>
		/// The Type object of XInput is the single lock for all static state, so any code locking
		/// typeof(XInput) shares it.
		/// </summary>
		public static object SyncRoot
		{
			get { return typeof(XInput); }
		}

		/// <summary>
		/// Each state getter acquires its device before reading, since DirectInput returns data
		/// only from acquired devices. Without a device, the keyboard getter returns null while the
		/// joystick and mouse getters return an empty state object.
		/// </summary>
		public static KeyboardState GetCurrentKeyboardState() 
		{
			lock (SyncRoot) 
			{
				if (!initialized)
					throw new InvalidOperationException("Device is not initialized.");

				if (keyboard == null)
					return null;

				keyboard.Acquire();
				return keyboard.GetCurrentKeyboardState();
			}
		}
		public static JoystickState GetCurrentJoystickState() 
		{
			lock (SyncRoot) 
			{
				if (!initialized)
					throw new InvalidOperationException("Device is not initialized.");

				if (joystick == null)
					return new JoystickState();

				joystick.Acquire();
				return joystick.CurrentJoystickState;
			}
		}

		public static MouseState GetCurrentMouseState() 
		{
			lock (SyncRoot) 
			{
				if (!initialized)
					throw new InvalidOperationException("Device is not initialized.");

				if (mouse == null)
					return new MouseState();

				mouse.Acquire();
				return mouse.CurrentMouseState;
			}
		}

		/// <summary>
		/// Constant identifier given to the map that CreateDefaultActionMap builds.
		/// </summary>
		public static readonly Guid DefaultActionMapGuid = new Guid("DD4D09B5-88BF-4639-9016-6C630752348A");

		/// <summary>
		/// Ids follow one pattern: a base value for an axis, base+1 for its plus direction and
		/// base+2 for its minus direction, e.g. MoveZ 301, MoveZPlus 302, MoveZMinus 303.
		/// </summary>
		public sealed class DefaultActionId
		{
			#region From DirectX SDK

			public const int MoveX = 101;
			public const int MoveXPlus = 102;
			public const int MoveXMinus = 103;

			public const int MoveY = 201;
			public const int MoveYPlus = 202;
			public const int MoveYMinus = 203;

			public const int MoveZ = 301;
			public const int MoveZPlus = 302;
			public const int MoveZMinus = 303;

			public const int RotateX = 10101;
			public const int RotateXPlus = 10102;
			public const int RotateXMinus = 10103;

			public const int RotateY = 10201;
			public const int RotateYPlus = 10202;
			public const int RotateYMinus = 10203;

			public const int RotateZ = 10301;
			public const int RotateZPlus = 10302;
			public const int RotateZMinus = 10303;

			public const int CameraMoveX = 1000101;
			public const int CameraMoveXPlus = 1000102;
			public const int CameraMoveXMinus = 1000103;

			public const int CameraMoveY = 1000201;
			public const int CameraMoveYPlus = 1000202;
			public const int CameraMoveYMinus = 1000203;

			public const int CameraMoveZ = 1000301;
			public const int CameraMoveZPlus = 1000302;
			public const int CameraMoveZMinus = 1000303;

			public const int CameraRotateX = 1010101;
			public const int CameraRotateXPlus = 1010102;
			public const int CameraRotateXMinus = 1010103;

			public const int CameraRotateY = 1010201;
			public const int CameraRotateYPlus = 1010202;
			public const int CameraRotateYMinus = 1010203;

			public const int CameraRotateZ = 1010301;
			public const int CameraRotateZPlus = 1010302;
			public const int CameraRotateZMinus = 1010303;

			public const int CameraRotateReset = 1010500;

			public const int HorizontalMoveSwitch = 2000000;
			public const int CollisionFreeMoveSwitch = 2000001;

			#endregion
		}

		/// <summary>
		/// Semantic codes stored in each default XInputAction; Genre goes to the map constructor.
		/// They are private, so callers reach them only through AddDefaultActions.
		/// </summary>
		sealed class DefaultSemantics
		{
			public const int Genre = 0x09000000;

			public const int MoveAxis = unchecked((int) 0xFF014201);
			public const int MoveForward = unchecked((int) 0x810004C8);
			public const int MoveBackward = unchecked((int) 0x810004D0);
			public const int TurnAxis = unchecked((int) 0xFF00C201);
			public const int TurnRight = unchecked((int) 0x810004CD);
			public const int TurnLeft = unchecked((int) 0x810004CB);

			public const int CameraPitchAxis = unchecked((int) 0xFF024201);
			public const int CameraYawAxis = unchecked((int) 0xFF024202);
			public const int CameraReset = unchecked((int) 0x81000439);
			public const int CameraPitchUp = unchecked((int) 0x8100041F);
			public const int CameraPitchDown = unchecked((int) 0x81000411);
			public const int CameraYawLeft = unchecked((int) 0x8100041E);
			public const int CameraYawRight = unchecked((int) 0x81000420);

			public const int CollisionFreeMoveSwitch = unchecked((int) 0x8100042E);
			public const int HorizontalMoveSwitch = unchecked((int) 0x81000423);
		}


		/// <summary>
		/// Adds fifteen actions, each pairing a display name, an id from DefaultActionId and a
		/// semantic: axis actions take a base id, button actions a plus or minus id. Each call
		/// creates new XInputAction objects, and every one is registered in XInputAction's static
		/// table.
		/// </summary>
		public static void AddDefaultActions(XInputActionMap map)
		{
			if (map == null)
				throw new ArgumentNullException("map");

			// Object movements.
			map.Add(new XInputAction("Move", DefaultActionId.MoveZ, DefaultSemantics.MoveAxis));
			map.Add(new XInputAction("Move Forward", DefaultActionId.MoveZPlus, DefaultSemantics.MoveForward));
			map.Add(new XInputAction("Move Backward", DefaultActionId.MoveZMinus, DefaultSemantics.MoveBackward));
			map.Add(new XInputAction("Turn", DefaultActionId.RotateY, DefaultSemantics.TurnAxis));
			map.Add(new XInputAction("Turn Right", DefaultActionId.RotateYPlus, DefaultSemantics.TurnRight));
			map.Add(new XInputAction("Turn Left", DefaultActionId.RotateYMinus, DefaultSemantics.TurnLeft));

			// Camera movements.
			map.Add(new XInputAction("Camera Pitch", DefaultActionId.CameraRotateX, DefaultSemantics.CameraPitchAxis));
			map.Add(new XInputAction("Camera Yaw", DefaultActionId.CameraRotateY, DefaultSemantics.CameraYawAxis));
			map.Add(new XInputAction("Camera Reset", DefaultActionId.CameraRotateReset, DefaultSemantics.CameraReset));
			// Pitch up pairs with the minus X rotation id and pitch down with the plus one.
			map.Add(new XInputAction("Camera Pitch Up", DefaultActionId.CameraRotateXMinus, DefaultSemantics.CameraPitchUp));
			map.Add(new XInputAction("Camera Pitch Down", DefaultActionId.CameraRotateXPlus, DefaultSemantics.CameraPitchDown));
			map.Add(new XInputAction("Camera Yaw Left", DefaultActionId.CameraRotateYMinus, DefaultSemantics.CameraYawLeft));
			map.Add(new XInputAction("Camera Yaw Right", DefaultActionId.CameraRotateYPlus, DefaultSemantics.CameraYawRight));

			// Movement parameters.
			map.Add(new XInputAction("Collision Free Move On/Off", DefaultActionId.CollisionFreeMoveSwitch, DefaultSemantics.CollisionFreeMoveSwitch));
			map.Add(new XInputAction("Horizontal Move On/Off", DefaultActionId.HorizontalMoveSwitch, DefaultSemantics.HorizontalMoveSwitch));
		}


		/// <summary>
		/// Builds a new map with the fixed guid and genre and fills it with the default actions.
		/// </summary>
		static XInputActionMap CreateDefaultActionMap() 
		{
			XInputActionMap defaultActionMap = new XInputActionMap(DefaultActionMapGuid, DefaultSemantics.Genre);
			AddDefaultActions(defaultActionMap);
			return defaultActionMap;
		}

		static XInputActionMap _defaultActionMap;

		/// <summary>
		/// Created on first read and reused afterwards.
		/// </summary>
		public static XInputActionMap DefaultActionMap
		{
			get 
			{
				if (_defaultActionMap == null)
					_defaultActionMap = CreateDefaultActionMap();

				return _defaultActionMap;
			}
		}

		static XInputActionMap actionMap;
		/// <summary>
		/// Devices the active map was applied to, filled by map.MapDevices in SetActionMap;
		/// ProcessInputEvents polls exactly these.
		/// </summary>
		static ArrayList mappedDevices = new ArrayList();

		/// <summary>
		/// Clears the device list, lets the map fill it for the given user (null from the
		/// one-argument overload), then records the map. This runs under SyncRoot, so
		/// ProcessInputEvents never sees a half-filled list.
		/// </summary>
		public static void SetActionMap(XInputActionMap map, string userName)
		{
			if (map == null)
				throw new ArgumentNullException("map");

			lock (SyncRoot) 
			{
				mappedDevices.Clear();

				map.MapDevices(userName, mappedDevices);
				actionMap = map;
			}
		}

		public static void SetActionMap(XInputActionMap map)
		{
			if (map == null)
				throw new ArgumentNullException("map");

			SetActionMap(map, null);
		}

		public static XInputActionMap ActionMap
		{
			get { return actionMap; }
		}
		
		/// <summary>
		/// Opens DirectInput's device configuration in edit mode for this map's action format,
		/// optionally for the named users. If the map is the active one, it is re-applied
		/// afterwards so mappedDevices follows the new assignments.
		/// </summary>
		public static void ConfigureActionMap(XInputActionMap map, string[] userNames)
		{
			if (map == null)
				throw new ArgumentNullException("map");

			lock (SyncRoot) 
			{
				ConfigureDevicesParameters cdp = new ConfigureDevicesParameters();

				cdp.SetActionFormats(new ActionFormat[] { map.ActionFormat });

				if (userNames != null)
					cdp.SetUserNames(userNames);

				Manager.ConfigureDevices(cdp, ConfigureDevicesFlags.Edit);

				if (map == actionMap)
					SetActionMap(map);
			}
		}

		public static void ConfigureActionMap(XInputActionMap map) 
		{
			ConfigureActionMap(map, null);
		}

		/// <summary>
		/// Does nothing before Initialize. A device whose acquire, poll or read throws a
		/// DirectXException is skipped for this pass while the others are still handled. Each
		/// entry's ApplicationData is the id XInputAction stored in its Action, which maps it back
		/// to the object. Dispatch goes first to the action (its state, its event, its map) and
		/// then to the static Action event. Handlers run while SyncRoot is held, so on the same
		/// thread they can call back into XInput.
		/// </summary>
		internal static void ProcessInputEvents()
		{
			lock (SyncRoot)
			{
				if (!initialized)
					return;

				for (int dc = 0, dce = mappedDevices.Count; dc < dce; dc++)
				{
					Device dev = (Device) mappedDevices[dc];

					if (dev == null)
						throw new InvalidOperationException();

					BufferedDataCollection states;
					try 
					{
						dev.Acquire();
						dev.Poll();
						states = dev.GetBufferedData();
					}
					catch (Microsoft.DirectX.DirectXException) 
					{
						// Lost devices and what not.
						continue;
					}

					if (states != null) 
					{
						for (int sc = 0, sce = states.Count; sc < sce; sc++) 
						{
							BufferedData state = states[sc];

							if (dev == null)
								throw new InvalidOperationException();

							XInputAction action = XInputAction.FromApplicationData(state.ApplicationData);
							int data = state.Data;
			
							action.OnAction(dev, action, data, state);
							OnAction(dev, action, data, state);
						}
					}
				}
			}
		}

		/// <summary>
		/// Raised for each buffered entry of each mapped device, after the action's own handlers
		/// and its map.
		/// </summary>
		public static event XInputActionHandler Action;

		static void OnAction(Device device, XInputAction action, int data, BufferedData buffData)
		{
			if (Action != null)
				Action(device, action, data, buffData);
		}
	}
}
