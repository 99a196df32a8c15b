/*
 * Type converters that show enum and boolean properties as choice lists and convert them to and
 * from text, optionally through localized names. EnumValueConverter, BooleanValueConverter and
 * StringValueConverter work on context.PropertyDescriptor and context.Instance. They read the
 * current value from that property and, when converting from a string, write the result straight
 * back into it. FiltredEnumConverter supplies the enum choices and leaves out fields marked
 * Browsable(false). LocalizedEnumConverter builds on it and maps localized names to values through
 * a table held by each instance. Localized text comes from LocalizationManager, and the localizing
 * converters refresh their version or strings when its CurrentUICultureChanged event fires.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Selection of names of enums comes from EnumConverter class.
	/// However we have to convert enumerations ourselves to prevent invoking ToString()
	/// which gives localized string in case of using LocEnumConverter
	/// because we have to use Parse for converting from string given from user
	/// which can not parse localized enums.
	/// </summary>
	public class EnumValueConverter : TypeConverter
	{
		public override bool GetStandardValuesExclusive ( ITypeDescriptorContext context )
		{
			return true ;  // enum choice only
		}
		
		public override bool GetPropertiesSupported ( ITypeDescriptorContext context )
		{
			return false ;
		}
	
		public override bool GetStandardValuesSupported ( ITypeDescriptorContext context )
		{
			return true ;
		}

		public override bool GetCreateInstanceSupported ( ITypeDescriptorContext context )
		{
			return false;
		}

		public override StandardValuesCollection GetStandardValues ( ITypeDescriptorContext context )
		{
			try
			{
				// The choices come from the runtime type of the property's current value, so a
				// null context or a null value ends in the catch and yields null.
				object value = context.PropertyDescriptor.GetValue ( context.Instance );
				Type valueType=value.GetType();
				return FiltredEnumConverter.GetValues ( valueType );
			}
			catch ( Exception )
			{
			}
			return null;
		}

		public override bool IsValid ( ITypeDescriptorContext context, object value ) 
		{
			if ( value == null ) return false ; 

			// Accepts only an enum whose type equals that of the property's
			// IGeneralValue.UntypedValue; a property value that is not an IGeneralValue makes the
			// cast throw InvalidCastException.
			return ( value is Enum ) && 
				( ( IGeneralValue ) context.PropertyDescriptor.GetValue ( context.Instance ) ) . UntypedValue . GetType ( ) . Equals ( value . GetType() ) ; 
		}

		public override bool CanConvertTo ( ITypeDescriptorContext context, Type destinationType )
		{
			return destinationType == typeof(string) || base.CanConvertTo ( context, destinationType ) ;
		}

		public override bool CanConvertFrom ( ITypeDescriptorContext context, Type sourceType )
		{
			return ( sourceType == typeof(string) ) ;
		}

		// we override converter methods because we can NOT use ToString(), Parse extensively
		// ToString() is overriden by loc thing.
		public override object ConvertFrom ( ITypeDescriptorContext context, CultureInfo culture, object value )
		{
			try 
			{
				if ( context == null ) throw new ArgumentNullException ( "context" ) ; 
				// Enum.Parse uses the type of the current property value, so only declared names,
				// comma-separated flag names or numeric text parse. The parsed value is written
				// through SetValue, and the value read back is returned. Any failure, such as a
				// null context, a non-string value or an unknown name, returns null instead of
				// throwing.
				context.PropertyDescriptor.SetValue(context.Instance,
					Enum.Parse( context.PropertyDescriptor.GetValue ( context.Instance ) . GetType ( ), ( string ) value ) );
				return context.PropertyDescriptor.GetValue ( context.Instance ); 
			}
			catch ( Exception ) 
			{
			}
			return null; 
		}
		public override object ConvertTo ( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
		{
			// Uses the enum's own ToString name whatever culture or destinationType is asked for.
			return value.ToString();
		}
	}

	/// <summary>
	/// EnumConverter whose standard values hide fields marked Browsable(false); ApllyFilter, true
	/// by default, turns that hiding off in GetStandardValues.
	/// </summary>
	public class FiltredEnumConverter : EnumConverter 
	{
		public bool ApllyFilter
		{
			get { return apllyFilter; }
			set 
			{ 
				apllyFilter = value; 
			}
		}
	    bool apllyFilter =true;



		public FiltredEnumConverter ( Type type ) : base(type) {}

		public override TypeConverter.StandardValuesCollection GetStandardValues ( ITypeDescriptorContext context )
		{
			//all standard is supported
			try
			{
				// Without a context or property descriptor, or with the filter off, the unfiltered
				// EnumConverter list is used.
				if(context==null||context.PropertyDescriptor==null) return base.GetStandardValues ( context );
				if(!apllyFilter) return base.GetStandardValues ( context );
					
				object value = context.PropertyDescriptor.GetValue ( context.Instance );
				if ( value == null ) return null;
				Type valueType=value.GetType();
				// The filtered list uses the runtime type of the current property value, not the
				// type given to the constructor.
				return GetValues ( valueType );
			}
			catch ( Exception )
			{
			}
			return null;
		}

		/// <summary>
		/// Builds the choice list by reflecting the public static fields of enumType, which for an
		/// enum are its named members. It returns null when there are no such fields, when every
		/// field is hidden, or on any exception, for example when Enum.ToObject rejects a non-enum
		/// type.
		/// </summary>
		public static TypeConverter.StandardValuesCollection GetValues ( Type enumType )
		{
			try
			{
				System.Reflection.FieldInfo [ ] fieldInfos = enumType.GetFields ( System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public ) ;
				if ( fieldInfos == null || fieldInfos.Length == 0 ) return null; 
				System.Collections.ArrayList values = new System.Collections.ArrayList();
				object[] attrs ; 
				int i ; 
				for ( i = 0; i < fieldInfos.Length; i ++ )
				{
					attrs = fieldInfos[i].GetCustomAttributes( typeof(BrowsableAttribute), false) ; 
					// A field is kept when it has no BrowsableAttribute or its first one is
					// Browsable true; members A, [Browsable(false)] B and C give the list A, C.
					if ( attrs == null || attrs . Length == 0 || attrs . Length > 0 && attrs [ 0 ] is BrowsableAttribute && ( ( BrowsableAttribute ) attrs [ 0 ] ) . Browsable )
						// ignore browse == false  atrributes
						values.Add ( Enum.ToObject( enumType, fieldInfos[i].GetValue(null)) );
				}
				if ( values.Count == 0 ) return null ;
				return new StandardValuesCollection(values);
			}
			catch ( Exception )
			{
			}

			return null;
		}
	}

	/// <summary>
	/// Outside the invariant culture this converter shows names from LocalizationManager and parses
	/// them back through a table from localized name to value.
	/// </summary>
	public class LocalizedEnumConverter : FiltredEnumConverter
	{
		/// <summary>
		/// version is shared by all instances and rises on each UI culture change; usedVersion
		/// records the version an instance's table was last filled for and starts at 0, so the
		/// first CheckTable fills the table.
		/// </summary>
		static private ulong version ;
		private ulong usedVersion ;

		static LocalizedEnumConverter()
		{
			version = 1 ;
			global::MELMEREN.Localization.LocalizationManager.CurrentUICultureChanged += new EventHandler(LocalizationManager_CurrentUICultureChanged);
			// Calling the handler once here moves version from 1 to 2 during type initialization.
			LocalizationManager_CurrentUICultureChanged ( null, null ); 
		}

		static private void LocalizationManager_CurrentUICultureChanged(object sender, EventArgs e)
		{
			version ++;
		}
		
		private System.Collections.Hashtable table = new System.Collections.Hashtable ( 4 ) ; 

		public LocalizedEnumConverter ( Type type ) : base ( type ) { }

		// localized converters
		public override object ConvertFrom ( ITypeDescriptorContext context, CultureInfo culture, object value )
		{
			try
			{
				// With the invariant culture, parsing stays with the declared names through the
				// base converter.
				if ( culture == CultureInfo.InvariantCulture ) 
					return base.ConvertFrom ( context, culture, value ) ; 

				CheckTable ( context ); 
				object result ; 
				if ( value is string ) 
				{
					// Hashtable returns null for a key it lacks, so an unknown localized string
					// gives null rather than falling back to base parsing.
					result = table [ ( string ) value ] ; 
					return result ; 
				}
			}
			catch ( Exception ) 
			{
			}

			// Reached for non-string values or after an exception, for example when
			// GetStandardValues returns null and CheckTable fails.
			return base.ConvertFrom ( context, culture, value ); 
		}

		public override object ConvertTo ( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
		{
			try
			{
				if ( culture == CultureInfo.InvariantCulture ) 
					return base.ConvertTo ( context, culture, value, destinationType ) ; 

				// Only conversion to string is localized; other destination types and any
				// exception go to the base EnumConverter.
				if ( destinationType == typeof ( string ) ) 
				{
					return GetName ( value ); 
				}
			}
			catch ( Exception ) 
			{
			}

			return base.ConvertTo ( context, culture, value, destinationType ) ;
		}

		// fills table
		private void CheckTable ( ITypeDescriptorContext context )
		{
			// Copies the current version and refills the table from the filtered standard values,
			// keying each value by its GetName text; when two values share a localized name, the
			// later one stays in the table.
			if ( version >= usedVersion ) 
			{ 
				usedVersion = version ; 
				table.Clear () ;
				StandardValuesCollection standardValues = GetStandardValues ( context ) ; 
				for ( int i = 0; i < standardValues.Count; i ++ ) 
				{
					string name = GetName ( standardValues [ i ]  ) ; 
					table [ name ] = standardValues [ i ] ; 
				}
			} 
		}

		/// <summary>
		/// Gets localized name from  fields. Key is enum type name + "." + enum value name
		/// </summary>
		/// <param name="value">enum value instance</param>
		/// <returns></returns>
		static public string GetName ( object value )
		{
			if ( value == null ) throw new ArgumentNullException ( "value" ) ; 

			Type t = value . GetType () ; 
			// The entry assembly holds the resources by default; an enum outside System namespaces
			// and outside this converter's assembly uses its own assembly instead.
			System.Reflection.Assembly resourceAssembly = System.Reflection.Assembly.GetEntryAssembly () ; 

			// gets enum entry name: the first declared name of the value, since names declared
			// later for the same value are other versions' spellings of it
			string enumEntryName = ( ( Enum ) value ) . ToString () ; 
			// If no field matches, the ToString name is kept.
			foreach ( System.Reflection.FieldInfo field in t . GetFields ( System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public ) )
				if ( field . GetValue ( null ) . Equals ( value ) ) { enumEntryName = field . Name ; break ; }

			// custom assembly else default assembly for localization
			if ( t.Namespace != null && ! t.Namespace.StartsWith ( "System"  ) && t . Assembly != typeof ( LocalizedEnumConverter ) . Assembly  ) 
				resourceAssembly = t . Assembly ; 

			// The value Red of an enum A.B.Color looks up the key
			// MELMEREN.SourceCode.LocalizedEnumConverter.Values.A.B.Color.Red; for a nested type,
			// FullName contains a plus sign.
			string localizedName = global::MELMEREN.Localization.LocalizationManager.GetString ( resourceAssembly, "MELMEREN.SourceCode.LocalizedEnumConverter.Values." + t . FullName + "." +  enumEntryName ); 
			// name must be translated, else we are clean default value.
			System.Diagnostics.Debug.Assert ( localizedName != null, "missing key: [" + "MELMEREN.SourceCode.LocalizedEnumConverter.Values." + t . FullName + "." +  enumEntryName + "]" ); 
			// A missing key only asserts in debug builds, and the null is returned as is.
			return localizedName; 
		}
	}

	/// <summary>
	/// Summary LocalizedBooleanConverter
	/// </summary>
	public class LocalizedBooleanConverter : BooleanConverter
	{
		/// <summary>
		/// Single shared instance created by the static constructor; the private constructor keeps
		/// other code from making more.
		/// </summary>
		private static LocalizedBooleanConverter instance; 
		/// <summary>
		/// Localized true and false texts shared by every use and reloaded on each UI culture
		/// change.
		/// </summary>
		static private string falseString, trueString ;

		/// <summary>
		/// instance
		/// </summary>
		public static LocalizedBooleanConverter Instance { get { return instance; } }

		private LocalizedBooleanConverter() : base () { }
		static LocalizedBooleanConverter()
		{
			instance = new LocalizedBooleanConverter () ; 
			global::MELMEREN.Localization.LocalizationManager.CurrentUICultureChanged += new EventHandler(LocalizationManager_CurrentUICultureChanged);
			// Loads both strings during type initialization, before any conversion can use them.
			LocalizationManager_CurrentUICultureChanged ( null, null ); 
		}

		static private void LocalizationManager_CurrentUICultureChanged(object sender, EventArgs e)
		{
			trueString = global::MELMEREN.Localization.LocalizationManager.GetString(System.Reflection.Assembly.GetEntryAssembly(), "MELMEREN.SourceCode.LocalizedBooleanConverter.True");
			System.Diagnostics.Debug.Assert(trueString != null);
			falseString = global::MELMEREN.Localization.LocalizationManager.GetString(System.Reflection.Assembly.GetEntryAssembly(), "MELMEREN.SourceCode.LocalizedBooleanConverter.False");
			System.Diagnostics.Debug.Assert(falseString != null);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if ( culture == CultureInfo.InvariantCulture ) 
				return base.ConvertFrom(context, culture, value);
			string cv = value as string;
			if(cv != null)
			{
				// Matching is case-sensitive and uses LocalizationManager.CurrentUICulture, not
				// the culture argument; text that matches neither string falls back to
				// BooleanConverter parsing.
				if(string.Compare(trueString, cv, false, global::MELMEREN.Localization.LocalizationManager.CurrentUICulture) == 0) 
					return true;
				if(string.Compare(falseString, cv, false, global::MELMEREN.Localization.LocalizationManager.CurrentUICulture) == 0) 
					return false;
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if ( culture == CultureInfo.InvariantCulture )
				return base.ConvertTo(context, culture, value, destinationType);
			if ( destinationType == typeof(String) ) 
			{
				// A value that is not a bool throws InvalidCastException at this cast.
				if((bool)value)
					return trueString;
				if(!(bool)value)
					return falseString;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

	}

	/// <summary>
	/// Boolean property converter that offers true and false as an exclusive choice, converts
	/// through LocalizedBooleanConverter.Instance and writes results into the property.
	/// </summary>
	public class BooleanValueConverter : TypeConverter
	{
		public override bool GetStandardValuesExclusive ( ITypeDescriptorContext context )
		{
			return true ;  // enum choice only
		}
		
		public override bool GetPropertiesSupported ( ITypeDescriptorContext context )
		{
			return false ;
		}
	
		public override bool GetStandardValuesSupported ( ITypeDescriptorContext context )
		{
			return true ;
		}

		public override bool GetCreateInstanceSupported ( ITypeDescriptorContext context )
		{
			return false;
		}

		public override StandardValuesCollection GetStandardValues ( ITypeDescriptorContext context )
		{
			return new StandardValuesCollection ( new object [] { true, false } ); 
		}

		public override bool IsValid ( ITypeDescriptorContext context, object value )
		{
			if ( value == null ) return false ; 
			
			if ( value is bool ) return true; 
			if ( value is IBooleanValue  ) return true ;
			// Strings are checked by the shared localized boolean converter.
			if ( value is string  ) return LocalizedBooleanConverter.Instance.IsValid ( context, value ) ;
			return false; 
		}

		public override bool CanConvertTo ( ITypeDescriptorContext context, Type destinationType )
		{
			return destinationType == typeof(string);
		}

		public override bool CanConvertFrom ( ITypeDescriptorContext context, Type sourceType )
		{
			return sourceType == typeof(string) || sourceType == typeof ( bool ) ;
		}

		// we override converter methods because we can NOT use ToString(), Parse extensively
		// ToString() is overriden by loc thing.
		public override object ConvertFrom ( ITypeDescriptorContext context, CultureInfo culture, object value )
		{
			try 
			{
				// Unlike EnumValueConverter.ConvertFrom, failures propagate here: a null context
				// throws ArgumentNullException, and conversion or SetValue errors are rethrown.
				if ( context == null ) throw new ArgumentNullException ( "context" ) ; 
				value = LocalizedBooleanConverter.Instance.ConvertFrom ( context, culture, value ); 
				context.PropertyDescriptor.SetValue(context.Instance, value);
				// Returns the value read back from the property after setting it.
				return context.PropertyDescriptor.GetValue ( context.Instance ); 
			}
			catch ( Exception ) 
			{
				throw; 
			}
		}
		public override object ConvertTo ( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
		{
			// Every destination type is passed to the localized converter.
			return LocalizedBooleanConverter.Instance.ConvertTo ( context, culture, value, destinationType ); 
		}
	}	
	/// <summary>
	/// Free-text property converter with no standard values; ConvertFrom stores the incoming value
	/// unchanged in the property and returns it as given.
	/// </summary>
	public class StringValueConverter : TypeConverter
	{
		public override bool GetStandardValuesExclusive ( ITypeDescriptorContext context )
		{
			return false ;
		}
		
		public override bool GetPropertiesSupported ( ITypeDescriptorContext context )
		{
			return false ;
		}
	
		public override bool GetStandardValuesSupported ( ITypeDescriptorContext context )
		{
			return false ;
		}

		public override bool GetCreateInstanceSupported ( ITypeDescriptorContext context )
		{
			return false;
		}
		
		public override bool CanConvertTo ( ITypeDescriptorContext context, Type destinationType )
		{
			return destinationType == typeof(string);
		}

		public override bool CanConvertFrom ( ITypeDescriptorContext context, Type sourceType )
		{
			return sourceType == typeof(string) ;
		}

		// we override converter methods because we can NOT use ToString(), Parse extensively
		// ToString() is overriden by loc thing.
		public override object ConvertFrom ( ITypeDescriptorContext context, CultureInfo culture, object value )
		{
			try 
			{
				if ( context == null ) throw new ArgumentNullException ( "context" ) ; 
				context.PropertyDescriptor.SetValue(context.Instance, value);
				
				return value; 
			}
			catch ( Exception ) 
			{
				throw; 
			}
		}
		public override object ConvertTo ( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
		{
			// The text is the value's own ToString, whatever culture is asked for.
			return value.ToString(); 
		}
	}	
}
