using System;
using System.Collections.Generic;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// The registry of the application's services. A service is found by the interface it is
	/// registered under; each interface holds at most one service.
	/// </summary>
	public sealed class XServiceManager
	{
		private static readonly object syncRoot = new object();
		private static readonly XServiceManager services = new XServiceManager();

		private readonly Dictionary<Type, IXService> table = new Dictionary<Type, IXService>();

		private XServiceManager()
		{
		}

		/// <summary>
		/// The one registry of the application.
		/// </summary>
		public static XServiceManager Services
		{
			get { return services; }
		}

		/// <summary>
		/// The lock every registry operation takes. Callers hold it to look up and add a service
		/// as one step.
		/// </summary>
		public static object SyncRoot
		{
			get { return syncRoot; }
		}

		/// <summary>
		/// The service registered under <paramref name="serviceType"/>, or null when there is none.
		/// </summary>
		public object this[Type serviceType]
		{
			get { return GetService(serviceType); }
		}

		/// <summary>
		/// The service registered under <paramref name="serviceType"/>, or null when there is none.
		/// </summary>
		public object GetService(Type serviceType)
		{
			if (serviceType == null)
			{
				throw new ArgumentNullException("serviceType");
			}
			lock (syncRoot)
			{
				IXService service;
				this.table.TryGetValue(serviceType, out service);
				return service;
			}
		}

		/// <summary>
		/// Initialises the service unless it is initialised already, then registers it under
		/// every interface it implements that derives from <see cref="IXService"/>. A service
		/// implementing none of them is registered under its own type.
		/// </summary>
		/// <exception cref="ArgumentException">Another service is registered under one of those types.</exception>
		public void AddService(IXService service)
		{
			if (service == null)
			{
				throw new ArgumentNullException("service");
			}
			List<Type> types = new List<Type>();
			foreach (Type type in service.GetType().GetInterfaces())
			{
				if (type != typeof(IXService) && typeof(IXService).IsAssignableFrom(type))
				{
					types.Add(type);
				}
			}
			if (types.Count == 0)
			{
				types.Add(service.GetType());
			}
			Add(service, types);
		}

		/// <summary>
		/// Initialises the service unless it is initialised already, then registers it under
		/// <paramref name="serviceType"/> only.
		/// </summary>
		/// <exception cref="ArgumentException">The service is not a <paramref name="serviceType"/>, or another service is registered under it.</exception>
		public void AddService(IXService service, Type serviceType)
		{
			if (service == null)
			{
				throw new ArgumentNullException("service");
			}
			if (serviceType == null)
			{
				throw new ArgumentNullException("serviceType");
			}
			if (!serviceType.IsInstanceOfType(service))
			{
				throw new ArgumentException("The service is not a " + serviceType.FullName + ".", "service");
			}
			Add(service, new Type[] { serviceType });
		}

		/// <summary>
		/// Removes every registration of the service. The service is not disposed.
		/// </summary>
		public void RemoveService(IXService service)
		{
			if (service == null)
			{
				throw new ArgumentNullException("service");
			}
			lock (syncRoot)
			{
				List<Type> types = new List<Type>();
				foreach (KeyValuePair<Type, IXService> entry in this.table)
				{
					if (object.ReferenceEquals(entry.Value, service))
					{
						types.Add(entry.Key);
					}
				}
				foreach (Type type in types)
				{
					this.table.Remove(type);
				}
			}
		}

		/// <summary>
		/// The types are checked before the service is initialised, and the service is registered
		/// only once it is ready, so another service can use it as soon as it is found.
		/// </summary>
		private void Add(IXService service, ICollection<Type> types)
		{
			lock (syncRoot)
			{
				foreach (Type type in types)
				{
					IXService registered;
					if (this.table.TryGetValue(type, out registered) && !object.ReferenceEquals(registered, service))
					{
						throw new ArgumentException("A service is already registered as " + type.FullName + ".", "service");
					}
				}
				if (!service.IsInitialized)
				{
					service.InitializeService();
				}
				foreach (Type type in types)
				{
					this.table[type] = service;
				}
			}
		}
	}
}
