// Stands in for Managed DirectX: Microsoft.DirectX.Diagnostics (the DxDiag report). The report
// describes the stand-in itself: what it is, where it runs and the one adapter it offers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.DirectX.Diagnostics
{
	/// <summary>A named value of a report container.</summary>
	public struct PropertyData
	{
		string name;
		object data;

		internal PropertyData(string name, object data)
		{
			this.name = name;
			this.data = data;
		}

		public string Name
		{
			get { return name; }
		}

		public object Data
		{
			get { return data; }
		}
	}

	/// <summary>A named child container.</summary>
	public struct ContainerData
	{
		string name;
		Container container;

		internal ContainerData(string name, Container container)
		{
			this.name = name;
			this.container = container;
		}

		public string Name
		{
			get { return name; }
		}

		public Container Container
		{
			get { return container; }
		}
	}

	/// <summary>A container of the diagnostic report: properties and child containers.</summary>
	public class Container : IDisposable
	{
		List<PropertyData> properties = new List<PropertyData>();
		List<ContainerData> containers = new List<ContainerData>();

		/// <summary>The root of the report: system information and display devices, as the stand-in knows them.</summary>
		public Container(bool allowWhql)
		{
			Container system = new Container();
			system.Add("Description", "Managed DirectX stand-in: computes 3D math, draws nothing");
			system.Add("StandInAssembly", typeof(Container).Assembly.FullName);
			system.Add("OperatingSystem", Environment.OSVersion.ToString());
			system.Add("RuntimeVersion", Environment.Version.ToString());
			system.Add("MachineName", Environment.MachineName);
			system.Add("ProcessorCount", Environment.ProcessorCount);
			system.Add("WhqlChecked", allowWhql);
			containers.Add(new ContainerData("DxDiag_SystemInfo", system));

			Container displays = new Container();
			foreach (Direct3D.AdapterInformation adapter in Direct3D.Manager.Adapters)
			{
				Container display = new Container();
				Direct3D.DisplayMode mode = adapter.CurrentDisplayMode;
				display.Add("Description", adapter.Information.Description);
				display.Add("DriverName", adapter.Information.DriverName);
				display.Add("DriverVersion", adapter.Information.DriverVersion);
				display.Add("DisplayMode", mode.ToString());
				displays.containers.Add(new ContainerData(adapter.Adapter.ToString(), display));
			}
			containers.Add(new ContainerData("DxDiag_DisplayDevices", displays));
		}

		Container()
		{
		}

		void Add(string name, object data)
		{
			properties.Add(new PropertyData(name, data));
		}

		public IEnumerable Properties
		{
			get { return properties; }
		}

		public IEnumerable Containers
		{
			get { return containers; }
		}

		public void Dispose()
		{
		}
	}
}
