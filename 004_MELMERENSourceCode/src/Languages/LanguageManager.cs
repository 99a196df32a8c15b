/*
 * Keeps a static, process-wide registry of ILanguage objects and the one currently selected. The
 * C#, Visual Basic and J# instances are created lazily by their property getters, each of which
 * appends its instance to supportedLanguages on first read. The static constructor reads
 * CSharpLanguage, so C# is always registered first and is the initial current language. Other
 * languages join or leave through AddLanguage and RemoveLanguage, which raise
 * SupportedLanguagesChanged.
 */
using System;
using System.Collections.Generic;

namespace MELMEREN.SourceCode.Languages
{

	[Serializable]
	public sealed class LanguageManager 
	{
		public const String CSharpLanguageName          = "C#";
		public const String JSharpLanguageName          = "J#";
		public const String VisualBasicLanguageName     = "Visual Basic .NET";

		private static ILanguage currentLanguage;
		private static ILanguage visualBasicLanguage;
		private static ILanguage csharpLanguage;
		private static ILanguage jsharpLanguage;
		private static List<ILanguage> supportedLanguages = new List<ILanguage>();

		static LanguageManager() 
		{
			//we always have the C# language. It's our main language
			currentLanguage = CSharpLanguage;
		}

		public static ILanguage[] SupportedLanguages 
		{
			get 
			{
				// CreateFormatter is called only to force each built-in getter to run, so the
				// array always includes all three built-ins; ToArray returns a copy, so changing
				// it leaves the registry alone.
				CSharpLanguage.CreateFormatter();
				VisualBasicLanguage.CreateFormatter();
				JSharpLanguage.CreateFormatter();
				return supportedLanguages.ToArray();
			}
		}

		[CLSCompliant(false)]
		public static ILanguage CSharpLanguage 
		{
			get 
			{
				// Lazy creation here adds to the list without raising SupportedLanguagesChanged.
				if (csharpLanguage == null) 
				{
					csharpLanguage = new CSharpLanguage();
					supportedLanguages.Add(csharpLanguage);
				}
				return csharpLanguage;
			}
		}

		public static ILanguage LanguageFromName(string name) 
		{
			if (name == null) 
			{
				throw new ArgumentNullException("name");
			}
			// The name match is exact and case-sensitive, and only registered languages are
			// searched: "J#" returns null until JSharpLanguage or SupportedLanguages has been
			// read.
			for (int i = 0; i < supportedLanguages.Count; i++) 
			{
				if (supportedLanguages[i].Name == name) 
				{
					return supportedLanguages[i];
				}
			}
			return null;
		}
    
		public static event EventHandler SupportedLanguagesChanged;

		public static void AddLanguage(ILanguage language) 
		{
			if (language == null) 
			{
				throw new ArgumentNullException("language");
			}
			// A language already in the list is ignored, and no event is raised.
			if (!supportedLanguages.Contains(language)) 
			{
				supportedLanguages.Add(language);
				if (SupportedLanguagesChanged != null) 
				{
					// The sender is the type object because the class has no instances.
					SupportedLanguagesChanged(typeof(LanguageManager), EventArgs.Empty);
				}
			}
		}
		
		public static void RemoveLanguage(ILanguage language) 
		{
			if (language == null) 
			{
				throw new ArgumentNullException("language");
			}
			if (supportedLanguages.Contains(language)) 
			{
				supportedLanguages.Remove(language);
				if (SupportedLanguagesChanged != null) 
				{
					SupportedLanguagesChanged(typeof(LanguageManager), EventArgs.Empty);
				}
			}
		}

		[CLSCompliant(false)]
		public static ILanguage VisualBasicLanguage 
		{
			get 
			{
				if (visualBasicLanguage == null) 
				{
					visualBasicLanguage = new VisualBasicLanguage();
					supportedLanguages.Add(visualBasicLanguage);
				}
				return visualBasicLanguage;
			}
		}

		[CLSCompliant(false)]
		public static ILanguage JSharpLanguage 
		{
			get 
			{
				if (jsharpLanguage == null) 
				{
					jsharpLanguage = new JSharpLanguage();
					supportedLanguages.Add(jsharpLanguage);
				}
				return jsharpLanguage;
			}
		}

		[CLSCompliant(false)]
		public static ILanguage CurrentLanguage 
		{
			get 
			{
				return currentLanguage;
			}
			set 
			{
				// Assigning the current language again does nothing and raises no event; because
				// the static constructor makes the current value non-null, assigning null always
				// throws.
				if (!Object.ReferenceEquals(value, currentLanguage)) 
				{
					if (value == null) 
					{
						throw new ArgumentNullException("value");
					}
					currentLanguage = value;
					if (CurrentLanguageChanged != null) 
					{
						CurrentLanguageChanged(typeof(LanguageManager), EventArgs.Empty);
					}
				}
			}
		}
		
		public static event EventHandler CurrentLanguageChanged;
	}
}
