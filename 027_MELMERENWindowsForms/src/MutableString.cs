/*
 * Strings whose value may change over time, with listeners that are told when it does.
 * ImmutableString holds a fixed text. LocalizedString looks its text up on each read and reports
 * when the UI culture changes. ConcatMutableString joins two others and passes on their changes.
 * Plain strings convert implicitly, and + chains values into concatenations.
 */
using System;

namespace MELMEREN.Windows.Forms
{
	public abstract class MutableString
	{
		public static readonly MutableString Empty = new ImmutableString(string.Empty);

		protected MutableString()
		{
		}

		public abstract string Value { get; }

		/// <summary>
		/// null stays null, "" maps to the shared Empty instance, and any other text becomes a new
		/// ImmutableString.
		/// </summary>
		public static implicit operator MutableString(string s)
		{
			if (s == null)
			{
				return null;
			}
			else if (s.Length <= 0)
			{
				return Empty;
			}
			else
			{
				return new ImmutableString(s);
			}
		}

		public static MutableString operator +(MutableString a, MutableString b)
		{
            // A null operand returns the other operand itself, so "a" + null gives back the same
            // "a" instance, not a new concatenation.
            if (a == null)
                return b;
            if (b == null)
                return a;
            return new ConcatMutableString(a, b);
		}

		public abstract void AddChangeListener(MutableStringChangeEventHandler listener);
		public abstract void RemoveChangeListener(MutableStringChangeEventHandler listener);
	}

	public abstract class ChangeReportingMutableString : MutableString
	{
		private WeakDelegateList changeListeners = new WeakDelegateList();

		protected ChangeReportingMutableString() : base()
		{
		}

		public override void AddChangeListener(MutableStringChangeEventHandler listener)
		{
			this.changeListeners.Add(listener);
		}

		public override void RemoveChangeListener(MutableStringChangeEventHandler listener)
		{
			this.changeListeners.Remove(listener);
		}

		protected void InvokeChangeEvent()
		{
			this.changeListeners.Invoke(null);
		}
	}

 	public sealed class ConcatMutableString : ChangeReportingMutableString
	{
		private readonly MutableString str1;
        private readonly MutableString str2;
		/// <summary>
		/// Cached joined text, held through a WeakReference so the garbage collector may drop it;
		/// Value then rebuilds it from both parts.
		/// </summary>
		private readonly WeakReference val = new WeakReference(null);
		/// <summary>
		/// Whether the value was read since the last change; the weak cache cannot tell, as it may
		/// have been dropped after the read.
		/// </summary>
		private bool valueRead;

        public ConcatMutableString(MutableString str1, MutableString str2) : base()
		{
			if (str1 == null)
			{
				throw new ArgumentNullException("str1");
			}
        
             if (str2 == null)
			{
				throw new ArgumentNullException("str2");
			}
		
            this.str1 = str1;
            this.str2 = str2;
			// One handler listens to both parts, so a change in either part runs str_Changed.
			MutableStringChangeEventHandler changedEventHandler
				= new MutableStringChangeEventHandler(this.str_Changed);
			this.str1.AddChangeListener(changedEventHandler);
			this.str2.AddChangeListener(changedEventHandler);
		}

		public override string Value
		{
			get
			{
				// The lock on the WeakReference makes the cache check, the rebuild and the
				// valueRead flag one step against str_Changed.
				lock (this.val)
				{
					string strVal = (string) this.val.Target;
					if (strVal == null)
					{
						strVal = this.str1.Value + this.str2.Value;
						this.val.Target = strVal;
					}
					this.valueRead = true;
					return strVal;
				}
			}
		}

		/// <summary>
		/// Only a value read since the last change is cleared and reported; when none was read, no
		/// one can have read a stale value, so the event is skipped.
		/// </summary>
		private void str_Changed()
		{
			lock (this.val)
			{
				if (this.valueRead)
				{
					this.val.Target = null;
					this.valueRead = false;
				}
				else
				{
					return;
				}
			}
			this.InvokeChangeEvent();
		}
	}

	public sealed class LocalizedString : ChangeReportingMutableString
	{	
		/// <summary>
		/// NoInlining keeps this constructor as its own frame, so GetCallingAssembly returns the
		/// assembly of the code that created the string, and lookups use that assembly's resources.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public LocalizedString(string localizationKey, params object[] args)
			: this(System.Reflection.Assembly.GetCallingAssembly(), localizationKey, args)
		{
		}

		public LocalizedString(System.Reflection.Assembly asm, string localizationKey, params object[] args)
		{
			if (asm == null)
			{
				throw new ArgumentNullException("asm");
			}
			if (localizationKey == null)
			{
				throw new ArgumentNullException("localizationKey");
			}
			this.asm = asm;
			this.args = args;
			this.localizationKey = localizationKey;

			// Each instance registers with the shared static list, so one culture change raises
			// the change event of every LocalizedString.
			locManagerChanged.Add(new MutableStringChangeEventHandler(this.InvokeChangeEvent));
		}

		public override string Value
		{
			get
			{
				// Looked up on each read with no caching, so a read after a culture change already
				// returns the new text.
				return MELMEREN.Localization.LocalizationManager.GetString(this.asm, this.localizationKey, this.args);
			}
		}

		static LocalizedString()
		{
			// Subscribes once per type, not once per instance; the handler fans the event out
			// through locManagerChanged.
			MELMEREN.Localization.LocalizationManager.CurrentUICultureChanged +=
				new EventHandler(LocalizationManager_CurrentUICultureChanged);
		}

		private static void LocalizationManager_CurrentUICultureChanged(object sender, EventArgs e)
		{
			locManagerChanged.Invoke(null);
		}

		private readonly System.Reflection.Assembly asm;
		private readonly string localizationKey;
		private readonly object[] args;

		private static WeakDelegateList locManagerChanged = new WeakDelegateList();
	}

    public sealed class ImmutableString : MutableString
	{
		public ImmutableString(string value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			this.value = value;
		}

		public override string Value
		{
			get
			{
				return this.value;
			}
		}

		/// <summary>
		/// The value never changes, so there is nothing to report and listeners are not kept.
		/// </summary>
		public override void AddChangeListener(MutableStringChangeEventHandler listener)
		{
		}

		public override void RemoveChangeListener(MutableStringChangeEventHandler listener)
		{
		}

		private readonly string value;
	}

}
