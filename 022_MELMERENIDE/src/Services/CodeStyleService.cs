/*
 * Keeps code-layout settings in a "CodeStyleService" subkey under the property service's root key
 * and caches them in fields: indent size, an empty-placement flag and three parenthesis layout
 * styles. Every getter and setter first calls Check, which reloads all five values when the loaded
 * flag is clear. Any value change reported by the subkey clears that flag. A setter that changes a
 * value writes every setting back through Update, which then raises CodeStyleChanged. BracesLayout
 * returns the service itself.
 */
using System;

using MELMEREN.XUtility;
using MELMEREN.SourceCode;

namespace MELMEREN.IDE.Services
{
	/// <summary>
	/// Beschreibt den Dienst für den DocumentCodeStyle.
	/// </summary>
	class CodeStyleService : ICodeStyleService, IBracesLayoutCodeStyle
	{
		public event EventHandler CodeStyleChanged;

		private string Key = "CodeStyleService";

		int indentSize = 2;
		bool placeEmptyTogether = false;

		ParenthesisLayoutStyle parenthesisLayoutStyleMemberDeclaration = (ParenthesisLayoutStyle)17;

		ParenthesisLayoutStyle parenthesisLayoutStyleTypeAndNamespaceDeclaration = (ParenthesisLayoutStyle)17;

		ParenthesisLayoutStyle parenthesisLayoutStyleOther = (ParenthesisLayoutStyle)17;

		IPropertyService service;
		XUserSettings.Key key;

		/// <summary>
		/// The property service must be registered and already give a RootKey here, because the
		/// subkey is opened and subscribed to at once.
		/// </summary>
		public CodeStyleService()
		{
			service = (IPropertyService)XServiceManager.Services[typeof(IPropertyService)];
			this.key = service.RootKey.OpenSubKey(Key);
			key.KeyValueChanged += new XUserSettingsKeyValueEventHandler(KeyValueChanged);
		}

		void KeyValueChanged(object sender, XUserSettingsKeyValueEventArgs e)
		{
			// Clearing the flag, instead of reading the changed value, puts off the reload until
			// the next property access.
			loaded = false;
		}

		public IBracesLayoutCodeStyle BracesLayout { get { return this; } }

		public bool IsInitialized { get { return true; } }
		public bool IsDisposed { get { return false; } }
		public void InitializeService()	{}
		public void Dispose()						{}

		public ParenthesisLayoutStyle Other
		{
			get	{ Check(); return parenthesisLayoutStyleOther; }
			set 
			{ 
				Check();
				if (value != parenthesisLayoutStyleOther)
				{
					parenthesisLayoutStyleOther = value;
					Update(); 
				}
			}
		}

		bool loaded;
		private void Check()
		{
			if (!loaded)
			{
				// When a stored value is absent, the current field value is kept as the fallback,
				// except PlaceEmptyTogether, which falls back to false.
				indentSize = key.GetInt32Value("IndentSize", indentSize);
				placeEmptyTogether = key.GetBooleanValue("PlaceEmptyTogether", false);
				parenthesisLayoutStyleMemberDeclaration = (ParenthesisLayoutStyle)key.GetInt32Value("ParenthesisLayoutStyleMemberDeclaration", (int)parenthesisLayoutStyleMemberDeclaration);
				parenthesisLayoutStyleTypeAndNamespaceDeclaration = (ParenthesisLayoutStyle)key.GetInt32Value("ParenthesisLayoutStyleTypeAndNamespaceDeclaration", (int)parenthesisLayoutStyleTypeAndNamespaceDeclaration);
				parenthesisLayoutStyleOther = (ParenthesisLayoutStyle)key.GetInt32Value("ParenthesisLayoutStyleOther", (int)parenthesisLayoutStyleOther);
				loaded = true;
			}
		}
		/// <summary>
		/// Listeners are told after the values are written, and every setting is written again,
		/// not just the one that changed.
		/// </summary>
		private void Update()
		{
			key.SetInt32Value("IndentSize", indentSize);
			key.SetBooleanValue("PlaceEmptyTogether", placeEmptyTogether);
			key.SetInt32Value("ParenthesisLayoutStyleMemberDeclaration", (int)parenthesisLayoutStyleMemberDeclaration);
			key.SetInt32Value("ParenthesisLayoutStyleTypeAndNamespaceDeclaration", (int)parenthesisLayoutStyleTypeAndNamespaceDeclaration);
			key.SetInt32Value("ParenthesisLayoutStyleOther", (int)parenthesisLayoutStyleOther);
			// Marking the cache as loaded after the writes means the next getter uses the fields
			// without reading the subkey again.
			loaded = true;
			if (CodeStyleChanged != null)
				CodeStyleChanged(this, EventArgs.Empty);
		}

		public bool PlaceEmptyTogether
		{
			get
			{
				Check();
				return placeEmptyTogether;
			}
			set 
			{
				Check();
				if (value != placeEmptyTogether)
				{
					placeEmptyTogether = value;
					Update();
				}
			}
		}

		public ParenthesisLayoutStyle TypeAndNamespaceDeclaration
		{
			get	{ Check(); return parenthesisLayoutStyleTypeAndNamespaceDeclaration; }
			set 
			{ 
				Check();
				if (value != parenthesisLayoutStyleTypeAndNamespaceDeclaration)
				{
					parenthesisLayoutStyleTypeAndNamespaceDeclaration = value;
					Update(); 
				}
			}
		}

		public ParenthesisLayoutStyle MemberDeclaration
		{
			get	{ Check(); return parenthesisLayoutStyleMemberDeclaration; }
			set 
			{ 
				Check();
				if (value != parenthesisLayoutStyleMemberDeclaration)
				{
					parenthesisLayoutStyleMemberDeclaration = value;
					Update(); 
				}
			}
		}

		public int IndentSize
		{
			// Like the other getters this one calls Check, so it returns the stored value.
			get { Check(); return indentSize; }
			set
			{
				// Calling Check before comparing makes the setter compare against the stored
				// value. For example, if IndentSize 4 is stored and the setter is called with 2
				// before any read, the field still holds its initial 2. Without Check, nothing
				// would be written. With Check, the field becomes 4, so 2 differs and is stored.
				Check();
				if (value != indentSize)
				{
					indentSize = value;
					Update();
				}
			}
		}

	}
}
