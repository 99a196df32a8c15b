/*
 * Looks up localized strings kept in an assembly's embedded resources and tracks the UI culture
 * they are read in. Each assembly is registered lazily on first use. Its manifest resource names
 * are scanned for the strings resource to learn a name prefix, and a ResourceManager built from
 * that prefix is cached per assembly in one shared table. The GetString overloads take the
 * assembly from a type, an argument or the caller, then feed one core lookup that decodes, formats
 * and may scramble the text. Changing the culture or the scramble flag raises one shared change
 * event.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using MELMEREN.XUtility;

namespace MELMEREN.Localization;

public sealed class LocalizationManager
{
	/// <summary>
	/// Per-assembly cache entry; since it is a struct, any change made to a copy must be written
	/// back into asmInfoTable.
	/// </summary>
	private struct AssemblyResourceInfo
	{
		public Assembly Assembly;

		public string BasePrefix;

		public ResourceManager StringResourceManager;
	}

	public const string DefaultCultureName = "en-US";

	public const string DefaultResourceFolder = "l10n";

	public const string DefaultStringsFilename = "strings";

	/// <summary>
	/// Combined name "l10n.strings" that is searched for inside manifest resource names.
	/// </summary>
	public static readonly string DefaultStringsResourceName = "l10n" + '.' + "strings";

	private static bool scramble;

	private static bool throwExceptionIfNotFound = true;

	private static CultureInfo currentCulture;

	/// <summary>
	/// Maps each Assembly to its boxed AssemblyResourceInfo, and also serves as the lock for all
	/// reads and writes of the table.
	/// </summary>
	private static Hashtable asmInfoTable = new Hashtable();

	/// <summary>
	/// Add and remove are synchronized; the event fires both on culture changes and when Scramble
	/// flips, so listeners can reload their text.
	/// </summary>
	[method: MethodImpl(MethodImplOptions.Synchronized)]
	public static event EventHandler CurrentUICultureChanged;

	public static bool Scramble
	{
		get
		{
			return scramble;
		}
		set
		{
			if (value != scramble)
			{
				scramble = value;
				if (LocalizationManager.CurrentUICultureChanged != null)
				{
					LocalizationManager.CurrentUICultureChanged(typeof(LocalizationManager), EventArgs.Empty);
				}
			}
		}
	}

	/// <summary>
	/// Global switch, consulted only when a lookup asks to throw: false makes a missing name come
	/// back as the name itself.
	/// </summary>
	public static bool ThrowExceptionIfNotFound
	{
		get
		{
			return throwExceptionIfNotFound;
		}
		set
		{
			throwExceptionIfNotFound = value;
		}
	}

	/// <summary>
	/// Takes the text before the first resource name containing "l10n.strings" as the prefix, so
	/// "App.l10n.strings.resources" gives "App."; with no match the prefix stays empty. Callers
	/// hold the asmInfoTable lock.
	/// </summary>
	private static void RegisterAssembly(Assembly asm)
	{
		AssemblyResourceInfo value = default(AssemblyResourceInfo);
		value.Assembly = asm;
		value.BasePrefix = string.Empty;
		string[] manifestResourceNames = asm.GetManifestResourceNames();
		foreach (string resourceName in manifestResourceNames)
		{
			int prefixLength = resourceName.IndexOf(DefaultStringsResourceName);
			if (prefixLength >= 0)
			{
				value.BasePrefix = resourceName.Substring(0, prefixLength);
				break;
			}
		}
		asmInfoTable[asm] = value;
	}

	/// <summary>
	/// Registers the assembly the first time it is seen; must run under the asmInfoTable lock, as
	/// all its callers do.
	/// </summary>
	private static AssemblyResourceInfo GetInfo(Assembly asm)
	{
		object obj = asmInfoTable[asm];
		if (obj == null)
		{
			RegisterAssembly(asm);
			obj = asmInfoTable[asm];
		}
		return (AssemblyResourceInfo)obj;
	}

	/// <summary>
	/// Creates the manager once per assembly and stores the updated struct back, so later calls
	/// reuse it.
	/// </summary>
	public static ResourceManager GetStringResourceManager(Assembly asm)
	{
		lock (asmInfoTable)
		{
			AssemblyResourceInfo info = GetInfo(asm);
			if (info.StringResourceManager == null)
			{
				info.StringResourceManager = new ResourceManager(info.BasePrefix + DefaultStringsResourceName, info.Assembly);
				asmInfoTable[asm] = info;
			}
			return info.StringResourceManager;
		}
	}

	/// <summary>
	/// NoInlining keeps GetCallingAssembly pointing at the real caller rather than at a method this
	/// call was inlined into.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static ResourceManager GetStringResourceManager()
	{
		return GetStringResourceManager(Assembly.GetCallingAssembly());
	}

	/// <summary>
	/// A null culture means CurrentUICulture. Formatting uses that same culture and is skipped for
	/// a null text or an empty argument list, so braces in such a text pass through unformatted.
	/// </summary>
	internal static string InternalGetString(Assembly asm, string name, CultureInfo culture, bool throwExceptionIfNotFound, params object[] args)
	{
		if (culture == null)
		{
			culture = CurrentUICulture;
		}
		string text = InternalGetString(asm, name, culture, throwExceptionIfNotFound);
		if (text != null && args != null && args.Length > 0)
		{
			return string.Format(culture, text, args);
		}
		return text;
	}

	internal static string InternalGetString(Assembly asm, string name, CultureInfo culture, params object[] args)
	{
		return InternalGetString(asm, name, culture, throwExceptionIfNotFound: true, args);
	}

	internal static string InternalGetString(Assembly asm, string name, CultureInfo culture)
	{
		return InternalGetString(asm, name, culture, throwExceptionIfNotFound: true);
	}

	internal static string InternalGetString(Assembly asm, string name, CultureInfo culture, bool throwExceptionIfNotFound)
	{
		if (culture == null)
		{
			culture = CurrentUICulture;
		}
		lock (asmInfoTable)
		{
			AssemblyResourceInfo info = GetInfo(asm);
			if (info.StringResourceManager == null)
			{
				info.StringResourceManager = new ResourceManager(info.BasePrefix + DefaultStringsResourceName, info.Assembly);
				asmInfoTable[asm] = info;
			}
			string text = null;
			try
			{
				// Entries are read as byte arrays and decoded as UTF-8; a name missing from the
				// resource set gives null.
				byte[] array = (byte[])info.StringResourceManager.GetObject(name, culture);
				text = ((array == null) ? null : Encoding.UTF8.GetString(array));
			}
			catch (MissingManifestResourceException inner)
			{
				if (throwExceptionIfNotFound)
				{
					throw new LocalizationNotFoundException(asm, name, inner);
				}
			}
			// With the parameter false, a null text falls through. With it true, the global
			// ThrowExceptionIfNotFound decides between throwing and returning the name instead.
			if (text == null && throwExceptionIfNotFound)
			{
				if (ThrowExceptionIfNotFound)
				{
					throw new LocalizationNotFoundException(asm, name);
				}
				return name;
			}
			if (scramble)
			{
				text = Scrambler.ScrambleString(text);
			}
			return text;
		}
	}

	public static string GetString(Assembly asm, string name, bool throwExceptionIfNotFound, params object[] args)
	{
		return InternalGetString(asm, name, CurrentUICulture, throwExceptionIfNotFound, args);
	}

	public static string GetString(Assembly asm, string name, bool throwExceptionIfNotFound)
	{
		return InternalGetString(asm, name, CurrentUICulture, throwExceptionIfNotFound);
	}

	public static string GetString(Assembly asm, string name, params object[] args)
	{
		return InternalGetString(asm, name, CurrentUICulture, args);
	}

	public static string GetString(Assembly asm, string name)
	{
		return InternalGetString(asm, name, CurrentUICulture);
	}

	internal static string InternalGetString(Type type, string name, CultureInfo culture, params object[] args)
	{
		if (type == null)
		{
			throw new ArgumentNullException("type");
		}
		return InternalGetString(type.Assembly, name, culture, args);
	}

	internal static string InternalGetString(Type type, string name, CultureInfo culture)
	{
		if (type == null)
		{
			throw new ArgumentNullException("type");
		}
		return InternalGetString(type.Assembly, name, culture);
	}

	public static string GetString(Type type, string name, params object[] args)
	{
		if (type == null)
		{
			throw new ArgumentNullException("type");
		}
		return GetString(type.Assembly, name, args);
	}

	public static string GetString(Type type, string name)
	{
		if (type == null)
		{
			throw new ArgumentNullException("type");
		}
		return InternalGetString(type.Assembly, name, CurrentUICulture, throwExceptionIfNotFound: true);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static string GetString(string name, bool throwExceptionIfNotFound, params object[] args)
	{
		return InternalGetString(Assembly.GetCallingAssembly(), name, CurrentUICulture, throwExceptionIfNotFound, args);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static string GetString(string name, params object[] args)
	{
		return InternalGetString(Assembly.GetCallingAssembly(), name, CurrentUICulture, throwExceptionIfNotFound: true, args);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static string GetString(string name, bool throwExceptionIfNotFound)
	{
		return InternalGetString(Assembly.GetCallingAssembly(), name, CurrentUICulture, throwExceptionIfNotFound);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static string GetString(string name)
	{
		return InternalGetString(Assembly.GetCallingAssembly(), name, CurrentUICulture, throwExceptionIfNotFound: true);
	}

	internal static string InternalGetString(string name, CultureInfo culture, params object[] args)
	{
		return InternalGetString(Assembly.GetCallingAssembly(), name, culture, args);
	}

	internal static string InternalGetString(string name, CultureInfo culture)
	{
		return InternalGetString(Assembly.GetCallingAssembly(), name, culture);
	}

	/// <summary>
	/// Builds a new manager that is not cached, for another resource name under the calling
	/// assembly's prefix; for example, "icons" becomes prefix + "icons".
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static ResourceManager CreateResourceManager(string name)
	{
		lock (asmInfoTable)
		{
			AssemblyResourceInfo info = GetInfo(Assembly.GetCallingAssembly());
			return new ResourceManager(info.BasePrefix + name, info.Assembly);
		}
	}

	/// <summary>
	/// Each subfolder name next to the entry assembly is treated as a candidate culture, and
	/// "en-US" is added when absent. Names that CreateSpecificCulture rejects are reported and
	/// dropped. The index advances only after a successful conversion, because RemoveAt shifts the
	/// next name into the same slot. For example, folders "de" and "bin" give a de-DE entry, and
	/// "bin" is removed if rejected.
	/// </summary>
	public static CultureInfo[] AvailableLocalizations
	{
		get
		{
			ArrayList arrayList = new ArrayList();
			string directoryName = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
			string[] directories = Directory.GetDirectories(directoryName);
			foreach (string path in directories)
			{
				arrayList.Add(Path.GetFileName(path));
			}
			if (!arrayList.Contains("en-US"))
			{
				arrayList.Add("en-US");
			}
			int j = 0;
			while (j < arrayList.Count)
			{
				string cultureName = (string)arrayList[j];
				CultureInfo cultureInfo = null;
				try
				{
					cultureInfo = CultureInfo.CreateSpecificCulture(cultureName);
				}
				catch (Exception nonfatal)
				{
					ErrorReportingLogger.ReportNonfatalException(nonfatal);
				}
				if (cultureInfo != null)
				{
					arrayList[j++] = cultureInfo;
				}
				else
				{
					arrayList.RemoveAt(j);
				}
			}
			return (CultureInfo[])arrayList.ToArray(typeof(CultureInfo));
		}
	}

	/// <summary>
	/// Reads the override when one is set, else the thread's UI culture. Setting a non-null value
	/// also switches the calling thread's CurrentUICulture, while setting null clears the override
	/// and leaves the thread alone; either change raises CurrentUICultureChanged.
	/// </summary>
	public static CultureInfo CurrentUICulture
	{
		get
		{
			if (currentCulture == null)
			{
				return CultureInfo.CurrentUICulture;
			}
			return currentCulture;
		}
		set
		{
			if (value != currentCulture)
			{
				currentCulture = value;
				if (value != null)
				{
					Thread.CurrentThread.CurrentUICulture = value;
				}
				if (LocalizationManager.CurrentUICultureChanged != null)
				{
					LocalizationManager.CurrentUICultureChanged(typeof(LocalizationManager), EventArgs.Empty);
				}
			}
		}
	}
}
