/*
 * Keeps per-user usage counters in a "UsageCounters" settings subkey, reached through one lazily
 * created shared instance. Each counter is read from settings on first access, updated or created
 * there, then cached so later reads skip settings.
 */
using System;
using System.Management;
using MELMEREN.XUtility;

namespace MELMEREN.IDE.Counters
{
	public class UsageCounters
	{
		MELMEREN.IDE.Services.IPropertyService service;
		static UsageCounters instance  = null;
		string userUniqueGuid          = null;
		/// <summary>
		/// -1 means "not yet loaded"; stored counts start from 0, so a loaded value is at least 1.
		/// </summary>
		int    applicationNumberOfStarts = -1;
		
		UsageCounters()
		{
		}
		
		public static UsageCounters Instance {
			get {
				if (instance == null) {
					instance = new UsageCounters();
				}
				return instance;
			}
		}
		
		protected MELMEREN.IDE.Services.IPropertyService PropertyService {
			get {
				if (service == null) {
					service = (MELMEREN.IDE.Services.IPropertyService)XServiceManager.Services[typeof(MELMEREN.IDE.Services.IPropertyService)];
				}
				return service;
			}
		}
		
		protected XUserSettings.Key CounterRootKey {
			get {
				return PropertyService.RootKey.OpenSubKey("UsageCounters");
			}
		}
		
		public int ApplicationNumberOfStarts {
			get {
				// The first read adds one to the stored count, e.g. stored 4 is saved and returned
				// as 5; later reads return 5 without writing.
				if (applicationNumberOfStarts == -1) {
					applicationNumberOfStarts = CounterRootKey.GetInt32Value("ApplicationNumberOfStarts", 0);
					++applicationNumberOfStarts;
					CounterRootKey.SetInt32Value("ApplicationNumberOfStarts", applicationNumberOfStarts);
				}
				return applicationNumberOfStarts;
			}
		}
		
		public string UserUniqueGuid {
			get {
				if (userUniqueGuid == null) {
					userUniqueGuid = CounterRootKey.GetValue("UserUniqueGuid");
					// With no stored value, a new GUID is generated and saved so later sessions
					// read the same one.
					if (userUniqueGuid == null) {
						userUniqueGuid = Guid.NewGuid().ToString();
						CounterRootKey.SetValue("UserUniqueGuid", userUniqueGuid);
					}
				}
				return userUniqueGuid;
			}
		}
	}
}
