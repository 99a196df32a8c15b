/*
 * Turns XML into HTML text with a compiled XSLT stylesheet and appends an embedded script block
 * after the output. The nested provider classes hold methods that stylesheets can call through the
 * argument list: turning a cref into a short type name, escaping angle brackets, and looking up
 * localized strings.
 */
using System;
using System.Reflection;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;

using MELMEREN.CodeCompletion;
using MELMEREN.CodeCompletion.XmlDoc;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.ReflectedData;
using MELMEREN.SourceCode.Languages;
using MELMEREN.IO;
using System.Resources;
using System.Xml.XPath;
using MELMEREN.SourceCode.Localization;
using MELMEREN.XUtility;
using MELMEREN.IDE.Services;
using MELMEREN.Localization;

namespace MELMEREN.ObjectBrowser.Services
{
 /// <summary>
 /// A custom encapsulated XSL+T service.
 /// </summary>
 internal class XSLT
 {
  /// <summary>
  /// All three arguments must be non-null; the check throws before anything is written.
  /// </summary>
  public static StringWriter Transform(XmlReader data, XslCompiledTransform xslt, XsltArgumentList args)
  {
   if (data == null)
   {
    throw new ArgumentNullException("data");
   }

   if (xslt == null)
   {
    throw new ArgumentNullException("xslt");
   }

   if (args == null)
   {
    throw new ArgumentNullException("args");
   }
   
   StringWriter result = new StringWriter();

   try
   {
    // The script is read from the embedded default.js resource and placed after whatever the
    // stylesheet wrote.
    xslt.Transform(data, args, result);
    result.Flush();

    result.WriteLine("<script type=\"text/javascript\">");
    Stream ss = Assembly.GetExecutingAssembly().GetManifestResourceStream("MELMEREN.ObjectBrowser.Resources.default.js");
    StreamReader sr = new StreamReader(ss);
    result.WriteLine(sr.ReadToEnd());
    sr.Close();
    result.WriteLine("</script>");
    return result;
   }
   catch (Exception x)
   {
    // Any failure, including one while reading the script, is shown to the user and written into
    // the result as exception text inside a pre element. Text written before the failure stays
    // ahead of it.
    MELMEREN.IDE.Controls.HandledExceptionForm.ShowHandledException(x);    

    result.Write("<pre>");
    result.Write(x.ToString());
    result.Write("</pre>");
    result.Flush();
    return result;
   }
  }

  public static string TransformToString(XmlReader data, XslCompiledTransform xslt, XsltArgumentList args)
  {
   StringWriter sw = XSLT.Transform(data, xslt, args);
   return sw.ToString();
  }

  public class XslUtilityProvider
  {
   /// <summary>
   /// Resolves the cref against every cached compilation unit and formats the first match's name in
   /// the current language's short form. The cref comes back unchanged when nothing resolves, when
   /// the matches differ in classification, or when resolution throws.
   /// </summary>
   public string GetShortTypeNameFromCRef(string cref)
   {
    try
    {
     XmlCrefResolver resolver = new XmlCrefResolver(RootNamespaceCache.CachedCompilationUnits);

     ICodeCompletionObjectResolution resolution = resolver.Resolve(cref);
     if (resolution.Count == 0 || !resolution.IsClassificationConsistent)
     {
      return cref;
     }
  
     ObjectResolutionItem item = resolution.Representant;

     GeneralName name = Utility.BuildTypeOrMemberSimpleName(item.Object, item.SubstitutionMap);
     return LanguageManager.CurrentLanguage.FormatNameShort(name);
    }
    catch // eg link to invalid object ?
    {
     return cref;
    }
   }

   public string EscapeTypeName(string typeName)
   {
    // Only the two angle brackets are escaped; an ampersand stays as it is. Example: "List<T>"
    // becomes "List&lt;T&gt;".
    return typeName.Replace("<", "&lt;").Replace(">", "&gt;");
   }
  }

  public class XslLocalizatorProvider
  {
   public string GetLocalizedParameterName(string value)
   {
    return MELMEREN.SourceCode.Localization.Localization.GetLocalizedParameterName(value);
   }

   public string GetString(string value)
   {
    // Every key gets the "MELMEREN.ObjectBrowser.XslTransform." prefix, so stylesheets pass only
    // the last part of the key.
    return
     LocalizationManager.GetString("MELMEREN.ObjectBrowser.XslTransform." + value);
   }

   /// <summary>
   /// The one- and two-parameter overloads pass their arguments on for formatting under the same
   /// prefixed key.
   /// </summary>
   public string GetString(string value, string param)
   {
    return
     LocalizationManager.GetString("MELMEREN.ObjectBrowser.XslTransform." + value, param);
   }

   public string GetString(string value, string param, string param2)
   {
    return
     LocalizationManager.GetString("MELMEREN.ObjectBrowser.XslTransform." + value, param, param2);
   }
  }
 }
}
