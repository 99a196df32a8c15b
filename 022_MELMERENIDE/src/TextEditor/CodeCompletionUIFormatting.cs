/*
 * Builds the rich-text strings that the editor's code-completion UI shows for a resolved symbol.
 * It produces a header line for namespaces, types, type parameters, aliases, variables and
 * members, plus documentation text made by running XML doc comments through an embedded XSLT
 * stylesheet. Output is appended to a caller-supplied StringBuilder and mixes plain text with
 * backslash-delimited tokens such as \style:Bold\, \color:Black\ and \nl\ that switch style, color
 * or line. FormatHeader dispatches on the object's classification and relies on FormatTypeName,
 * FormatMemberName and FormatCCParameterList for the pieces, and those share
 * FormatTypeNameAlgorithm. The static constructor loads the stylesheet and fills the localized
 * section headings before any XML doc method can run, and it re-reads the headings whenever the UI
 * culture changes.
 */
using System;
using System.Globalization;
using System.Text;
using System.Resources;

using Xml = System.Xml;
using Xsl = System.Xml.Xsl;
using IO = System.IO;

using MELMEREN.Localization;
using MELMEREN.SourceCode.Localization;
using MELMEREN.SourceCode.Languages;
using MELMEREN.CodeCompletion;
using MELMEREN.XUtility;
using MELMEREN.IDE.TextEditor;

namespace MELMEREN.IDE.TextEditor
{

  public sealed class CodeCompletionUIFormatting
  {

    /// <summary>
    /// Extension object handed to the stylesheet under the namespace "urn:ExternalMethods", so the
    /// XSLT can call GetLocalizedParameterName while it renders parameter documentation.
    /// </summary>
    private class XmlDocXsltMethods
    {

      /// <summary>
      /// Single shared instance; the class holds no state, so one object serves every
      /// transformation.
      /// </summary>
      public static readonly XmlDocXsltMethods Instance = new XmlDocXsltMethods();


      private XmlDocXsltMethods()
      {
      }


      public string GetLocalizedParameterName(string parameterName)
      {
        // Goes through the same localization call used by FormatCCParameterList and the Parameter
        // header, so names in rendered documentation match the names shown in signatures.
        return MELMEREN.SourceCode.Localization.Localization.GetLocalizedParameterName(parameterName);
      }

    }

    #region Xml docs xslt processing

    /// <summary>
    /// Compiled once in the static constructor from the embedded XmlDocTransform.xslt and reused by
    /// every documentation call through DoXmlDocTransformation; the "selector" argument tells the
    /// stylesheet which section to render.
    /// </summary>
    private static readonly Xsl.XslCompiledTransform xsltSummary;

    /// <summary>
    /// Localized headings passed to the stylesheet by FormatXmlMethodDoc; they are set in
    /// LocalizationManager_CurrentUICultureChanged, which the static constructor calls once and the
    /// culture-change event calls later.
    /// </summary>
    private static string summaryText;
    private static string remarksText;
    private static string returnsText;

    #endregion

    /// <summary>
    /// All members are static; the private constructor keeps the class from being instantiated.
    /// </summary>
    private CodeCompletionUIFormatting()
    {
    }


    #region Resources

    /// <summary>
    /// Each property looks its string up again on every read, so the text follows the current UI
    /// culture without any caching.
    /// </summary>
    public static string ParameterText { get => LocalizationManager.GetString("MELMEREN.IDE.CCFormatting.ParameterText"); }
    public static string LocalVariableText { get => LocalizationManager.GetString("MELMEREN.IDE.CCFormatting.LocalVariableText"); }
    public static string AmbiguousNameText { get => LocalizationManager.GetString("MELMEREN.IDE.CCFormatting.AmbiguousNameText"); }
    /// <summary>
    /// Composite format string that receives the number of further overloads as argument {0}.
    /// </summary>
    public static string OverloadsFormatText { get => LocalizationManager.GetString("MELMEREN.IDE.CCFormatting.OverloadsFormatText"); }
    public static string ExternAliasText { get => LocalizationManager.GetString("MELMEREN.IDE.CCFormatting.ExternAliasText"); }
    public static string AliasNotFoundText { get => LocalizationManager.GetString("MELMEREN.IDE.CCFormatting.AliasNotFoundText"); }

    #endregion
    #region Completion list methods


    /// <summary>
    /// Shorthand for the full overload that passes -1 as the type parameter index.
    /// </summary>
    public static void FormatHeader(
      StringBuilder sb,
      ObjectResolutionItem resolutionItem,
      int moreOverloadCount,
      int formalParameterIndex,
      bool fullName,
      bool grayDeclaringType)
    {
      FormatHeader(sb, resolutionItem, moreOverloadCount, -1, formalParameterIndex, fullName, grayDeclaringType);
    }


    ///<summary>Formats the specified object resolution to a string builder
    ///which is used for the information shown in completion list.</summary>
    ///<param name="sb">String builder to append format data.</param>
    ///<param name="resolutionItem">Object resolution to process.</param>
    ///<param name="moreOverloadCount">Specifies the number of additional available overloads for
    ///conditionally appending appropriate text about e.g. number of available overloads.</param>
    ///<param name="typeParameterIndex">Index of generic type parameter for highlighting.</param>
    ///<param name="formalParameterIndex">Index of formal parameter for highlighting.</param>
    ///<param name="grayDeclaringType">Specifies whether the header text for a type member
    ///should be formatted gray before output for the containing type.</param>
    public static void FormatHeader(
      StringBuilder sb,
      ObjectResolutionItem resolutionItem,
      int moreOverloadCount,
      int typeParameterIndex,
      int formalParameterIndex,
      bool fullName,
      bool grayDeclaringType)
    {
      // Appends one header line for the resolved object and picks the layout from its
      // classification; a null builder or item is rejected before anything is written.
      if (sb == null)
      {
        throw new ArgumentNullException("sb");
      }
      if (resolutionItem == null)
      {
        throw new ArgumentNullException("resolutionItem");
      }

      var c = resolutionItem.Object.Classification;

      switch (c)
      {
        case CodeCompletionClassification.Namespace:

          // Type kinds share one shape: the keyword, then the namespace-qualified name between
          // bold and regular tokens.
          sb.Append(@"namespace \style:Bold\");
          FormatTypeName(sb, resolutionItem, true);
          sb.Append(@"\style:Regular\");

          break;

        case CodeCompletionClassification.Class:

          sb.Append(@"class \style:Bold\");
          FormatTypeName(sb, resolutionItem, true);
          sb.Append(@"\style:Regular\");

          break;

        case CodeCompletionClassification.Struct:

          sb.Append(@"struct \style:Bold\");
          FormatTypeName(sb, resolutionItem, true);
          sb.Append(@"\style:Regular\");

          break;

        case CodeCompletionClassification.Interface:

          sb.Append(@"interface \style:Bold\");
          FormatTypeName(sb, resolutionItem, true);
          sb.Append(@"\style:Regular\");

          break;

        case CodeCompletionClassification.Delegate:

          sb.Append(@"delegate \style:Bold\");
          FormatTypeName(sb, resolutionItem, true);
          sb.Append(@"\style:Regular\");

          break;

        case CodeCompletionClassification.Enum:

          sb.Append(@"enum \style:Bold\");
          FormatTypeName(sb, resolutionItem, true);
          sb.Append(@"\style:Regular\");

          break;

        #region Type parameter

      case CodeCompletionClassification.TypeParameter:

          // Shows "T in Owner", where the owner is the method or type that declares the type
          // parameter; a method owner goes through FormatMemberName and any other owner through
          // FormatTypeName, both with the scope parent map of the item's substitution map.
          sb.AppendFormat(CultureInfo.InvariantCulture, 
            @"\style:Bold\{0}\style:Regular\ in \style:Bold\", resolutionItem.Object.Name);

          var typeParent = resolutionItem.Object.Parent;
        var typeScopeMap = resolutionItem.SubstitutionMap.ScopeParentMap;
          if (typeParent.Classification == CodeCompletionClassification.Method)
          {
            FormatMemberName(sb, typeParent, typeScopeMap, false);
          }
          else
          {
            FormatTypeName(sb, typeParent, typeScopeMap, false);
          }

		  sb.Append(@"\style:Regular\");

          var constraints = resolutionItem.Object.Constraints;

          bool constructorConstraint = constraints.ConstructorConstraint;
          bool sep;

          // The where clause is written only when at least one constraint exists. sep stays true
          // while nothing follows the colon yet, so the first item gets a single space and later
          // items a comma. For example, a class constraint plus constraint type IFoo plus new()
          // gives " where T: object, IFoo, new()", while only new() gives " where T: new()".
          if (constructorConstraint ||
              constraints.TypeConstraint != TypeConstraint.None ||
              constraints.ConstraintTypes.Count > 0)
          {
            sb.AppendFormat(CultureInfo.InvariantCulture, @" where {0}:", resolutionItem.Object.Name);

            switch (constraints.TypeConstraint)
            {
              case TypeConstraint.Class:
                sb.Append(" object");
                sep = false;
                break;

              case TypeConstraint.Struct:
                sb.Append(" struct");
                sep = false;
                break;

              default:
                sep = true;
                break;
            }

            foreach (var ctype in constraints.ConstraintTypes)
            {
              sb.Append(sep ? " " : ", ");
              // Constraint types are formatted with the item's substitution map and the current
              // language's built-in type names, honoring fullName.
              sb.Append(
                Utility.Format(ctype, resolutionItem.SubstitutionMap, fullName, 
                  LanguageManager.CurrentLanguage.BuiltinTypes, true));
              sep = false;
            }

            if (constructorConstraint)
            {
              sb.Append(sep ? " new()" : ", new()");
            }
          }

          break;

        #endregion

        #region Alias

        case CodeCompletionClassification.Alias:
        {
          var aliasResolution = Resolver.ResolveAlias(resolutionItem.Object);

          // The alias is expanded only when it resolved to at least one object and all of them
          // share one classification; the recursive call goes through the shorthand overload, so
          // the type parameter index resets to -1. Otherwise the header reports, in red, that the
          // alias was not found and shows the target name on a new line.
          if (aliasResolution.Count > 0 && aliasResolution.IsClassificationConsistent)
          {
            // Just call itself for the representant, which can resolve to any kind
            // of object.
            FormatHeader(sb, aliasResolution.Representant, 
              moreOverloadCount, formalParameterIndex, fullName, grayDeclaringType);
          }
          else
          {
            sb.AppendFormat(
              CultureInfo.InvariantCulture, 
              @"alias \style:Bold\{0}\style:Regular\ \color:Red\({1})\color:Black\" + 
              @"\nl\\style:Bold\{2}\style:Regular\",
              resolutionItem.Object.Name,
              AliasNotFoundText,
              Utility.Format(resolutionItem.Object.NamespaceOrTypeName));
          }
        }
          break;

        #endregion

        case CodeCompletionClassification.ExternAlias:

          // An extern alias is shown like a namespace, with a dim-gray note from ExternAliasText
          // after its name.
          sb.AppendFormat(
            CultureInfo.InvariantCulture, 
            @"namespace \style:Bold\{0}\style:Regular\ \color:DimGray\({1})\color:Black\",
            resolutionItem.Object.Name, ExternAliasText);

          break;

        #region Variables and values

        case CodeCompletionClassification.Parameter:
        case CodeCompletionClassification.LocalVariable:

          // Layout is "(kind) Type name" with the name in bold; parameters show the localized
          // name, while local variable names are shown as declared.
          sb.AppendFormat(
            CultureInfo.InvariantCulture, 
            @"\color:DimGray\({0})\color:Black\ {1} \style:Bold\{2}\style:Regular\",
            c == CodeCompletionClassification.Parameter ? ParameterText : LocalVariableText,
            Utility.Format(
              resolutionItem.Object.Type, resolutionItem.SubstitutionMap, 
              fullName, LanguageManager.CurrentLanguage.BuiltinTypes, true),
            c ==
              CodeCompletionClassification.Parameter
              ? MELMEREN.SourceCode.Localization.Localization.GetLocalizedParameterName(resolutionItem.Object.Name)
              : resolutionItem.Object.Name
            );

          break;

          #endregion

        #region Members

          case CodeCompletionClassification.Field:
            case CodeCompletionClassification.MethodGroup:
            case CodeCompletionClassification.Event:
            {
              // Fields, method groups and events print "Type DeclaringType.Name". When
              // grayDeclaringType is set, the gray color covers the declaring type and the dot
              // until the DarkGreen token before the name, and an unresolved declaring type is
              // shown as "?".
              sb.AppendFormat(CultureInfo.InvariantCulture, "{0} ", 
                Utility.Format(
                resolutionItem.Object.Type, resolutionItem.SubstitutionMap, fullName, 
                LanguageManager.CurrentLanguage.BuiltinTypes, true));

            TypeSubstitutionMap declaringTypeMap;

            var declaringType =
              Utility.GetNamespaceOrTypeDeclaration(
                resolutionItem.Object, resolutionItem.SubstitutionMap,
                out declaringTypeMap);

            if (declaringType != null)
            {
              if (grayDeclaringType)
              {
                sb.Append(@"\color:Gray\");
              }

              FormatTypeName(sb, declaringType, declaringTypeMap, false);
            }
            else
            {
              sb.Append("?");
            }

            sb.AppendFormat(
              CultureInfo.InvariantCulture, 
              @".\color:DarkGreen\\style:Bold\{0}\style:Regular\\color:Black\",
              resolutionItem.Object.Name);
          }
          break;

        case CodeCompletionClassification.Method:
          {
            // A parameter index is "active" here when it is negative or past the end of the list;
            // only then is the method name bolded, so bold moves to the name when no real
            // parameter is highlighted. For example, with 2 parameters, index 1 bolds the second
            // parameter, while index 2 or -1 bolds the name, as does any index when the parameter
            // list is unknown (null).
            bool activeFormalParameter =
              formalParameterIndex < 0 || 
              !(resolutionItem.Object.FormalParameters != null && resolutionItem.Object.FormalParameters.Count > formalParameterIndex);

            // The return type comes first, formatted with the item's substitution map; the
            // declaring type is formatted with the map that GetNamespaceOrTypeDeclaration returns
            // for it.
            sb.AppendFormat(CultureInfo.InvariantCulture, "{0} ", 
              Utility.Format(
                resolutionItem.Object.Type, resolutionItem.SubstitutionMap, fullName,
                LanguageManager.CurrentLanguage.BuiltinTypes, true));

            TypeSubstitutionMap declaringTypeMap;

            var declaringType =
              Utility.GetNamespaceOrTypeDeclaration(
                resolutionItem.Object, resolutionItem.SubstitutionMap, 
                out declaringTypeMap);

            if (declaringType != null)
            {
              if (grayDeclaringType)
              {
                sb.Append(@"\color:Gray\");
              }

              FormatTypeName(sb, declaringType, declaringTypeMap, false);
              sb.Append(@".\color:DarkGreen\");
            }
            else
            {
              sb.Append(@"?.\color:DarkGreen\");
            }

            // Bold goes on the name only when no parameter is highlighted, so either the name or
            // the parameter that FormatCCParameterList highlights is bold, never both.
            if (activeFormalParameter)
            {
              sb.AppendFormat(CultureInfo.InvariantCulture, 
                @"\style:Bold\{0}\style:Regular\", resolutionItem.Object.Name);
            }
            else
            {
              sb.Append(resolutionItem.Object.Name);
            }

            sb.Append(@"\color:Black\");

            var fParams = resolutionItem.Object.FormalParameters;

            // A null parameter list means the parameters are unknown and is shown as "(?)", while
            // an empty list gives "()".
            if (fParams != null)
            {
              sb.Append(" (");
              FormatCCParameterList(sb, fParams, resolutionItem.SubstitutionMap,
                formalParameterIndex, fullName);
              sb.Append(")");
            }
            else
            {
              sb.Append(" (?)");
            }

            // The overload note appears only for a positive count; for example, 2 further
            // overloads formats OverloadsFormatText with 2, in dim gray after the closing
            // parenthesis.
            if (moreOverloadCount > 0)
            {
              sb.Append(@" \color:DimGray\");
              sb.AppendFormat(
                CultureInfo.InvariantCulture, OverloadsFormatText, moreOverloadCount);
              sb.Append(@"\color:Black\");
            }
          }

          break;

        case CodeCompletionClassification.OperatorSpecificTypesCombination:
          {
            // Same active-parameter rule as for methods; a constructor is shown under the declaring
            // type's name.
            bool activeFormalParameter =
              formalParameterIndex < 0 || 
              !(resolutionItem.Object.FormalParameters != null && resolutionItem.Object.FormalParameters.Count > formalParameterIndex);

            TypeSubstitutionMap declaringTypeMap;

            var declaringType =
              Utility.GetNamespaceOrTypeDeclaration(
                resolutionItem.Object, resolutionItem.SubstitutionMap, 
                out declaringTypeMap);

            if (declaringType != null)
            {
              if (grayDeclaringType)
              {
                sb.Append(@"\color:Gray\");
              }

              FormatTypeName(sb, declaringType, declaringTypeMap, false);
              sb.Append(@".\color:DarkGreen\");

              if (activeFormalParameter)
              {
                sb.AppendFormat(CultureInfo.InvariantCulture, 
                  @"\style:Bold\{0}\style:Regular\", declaringType.Name);
              }
              else
              {
                sb.Append(declaringType.Name);
              }
            }
            else
            {
              // Without a declaring type, both the qualifier and the name become "?", and the bold
              // tokens are kept when the name is active.
              sb.Append(@"?.\color:DarkGreen\");
              sb.Append(activeFormalParameter ? @"\style:Bold\?\style:Regular\" : @"?");
            }

            sb.Append(@"\color:Black\");

            var fParams = resolutionItem.Object.FormalParameters;

            if (fParams != null)
            {
              sb.Append(" (");
              FormatCCParameterList(sb, fParams, resolutionItem.SubstitutionMap,
                formalParameterIndex, fullName);
              sb.Append(")");
            }
            else
            {
              sb.Append(" (?)");
            }

            if (moreOverloadCount > 0)
            {
              sb.Append(@" \color:DimGray\");
              sb.AppendFormat(
                CultureInfo.InvariantCulture, OverloadsFormatText, moreOverloadCount);
              sb.Append(@"\color:Black\");
            }
          }

          break;

        case CodeCompletionClassification.Indexer:
        {
          // Indexers put the declaring type's name in the name position and wrap their parameters
          // in square brackets, using the same active-parameter rule as methods.
          bool activeFormalParameter =
            formalParameterIndex < 0 || 
            !(resolutionItem.Object.FormalParameters != null && resolutionItem.Object.FormalParameters.Count > formalParameterIndex);

          sb.AppendFormat(
            "{0} ", Utility.Format(
              resolutionItem.Object.Type, resolutionItem.SubstitutionMap, fullName,
              LanguageManager.CurrentLanguage.BuiltinTypes, true));

          TypeSubstitutionMap declaringTypeMap;

          var declaringType =
            Utility.GetNamespaceOrTypeDeclaration(
              resolutionItem.Object, resolutionItem.SubstitutionMap, out declaringTypeMap);

          // Unlike the other member cases, a missing declaring type adds no "?." qualifier here;
          // only the name position shows "?".
          if (declaringType != null)
          {
            if (grayDeclaringType)
            {
              sb.Append(@"\color:Gray\");
            }

            FormatTypeName(sb, declaringType, declaringTypeMap, false);
            sb.Append('.');
          }

          sb.Append(@"\color:DarkGreen\");

          if (activeFormalParameter)
          {
            sb.AppendFormat(@"\style:Bold\{0}\style:Regular\", declaringType != null ? declaringType.Name : "?");
          }
          else
          {
            sb.Append(declaringType != null ? declaringType.Name : "?");
          }

          var fParams = resolutionItem.Object.FormalParameters;

          if (fParams != null)
          {
            sb.Append(" [");
            FormatCCParameterList(sb, fParams, resolutionItem.SubstitutionMap,
              formalParameterIndex, fullName);
            sb.Append("]");
          }
          else
          {
            sb.Append(" [?]");
          }

          // The accessor block lists only the accessors flagged in Additionals; a get-only indexer
          // ends with " { get; }" in dim gray, and one with neither flag gets " { }".
          var add = resolutionItem.Object.Additionals;

          sb.Append(@"\color:DimGray\ { ");

          if ((add & CodeCompletionAdditionals.HasGetAccessor) != 0)
          {
            sb.Append("get; ");
          }

          if ((add & CodeCompletionAdditionals.HasSetAccessor) != 0)
          {
            sb.Append("set; ");
          }

          sb.Append(@"}\color:Black\");

          if (moreOverloadCount > 0)
          {
            sb.Append(@" \color:DimGray\");
            sb.AppendFormat(OverloadsFormatText, moreOverloadCount);
            sb.Append(@"\color:Black\");
          }
        }

          break;

        #endregion

        #region Property

        case CodeCompletionClassification.Property:
        {
          // Properties follow the member layout, but the name is always bold because a property
          // has no parameter to highlight.
          sb.AppendFormat(CultureInfo.InvariantCulture, "{0} ",
            Utility.Format(
              resolutionItem.Object.Type, resolutionItem.SubstitutionMap, fullName,
              LanguageManager.CurrentLanguage.BuiltinTypes, true));

          TypeSubstitutionMap declaringTypeMap;

          var declaringType =
            Utility.GetNamespaceOrTypeDeclaration(
              resolutionItem.Object, resolutionItem.SubstitutionMap, out declaringTypeMap);

          if (declaringType != null)
          {
            if (grayDeclaringType)
            {
              sb.Append(@"\color:Gray\");
            }

            FormatTypeName(sb, declaringType, declaringTypeMap, false);
            sb.Append(@".\color:DarkGreen\");
          }
          else
          {
            sb.Append(@"?.\color:DarkGreen\");
          }

          sb.AppendFormat(CultureInfo.InvariantCulture, 
            @"\style:Bold\{0}\style:Regular\", resolutionItem.Object.Name);

          var add = resolutionItem.Object.Additionals;

          sb.Append(@"\color:DimGray\ { ");

          if ((add & CodeCompletionAdditionals.HasGetAccessor) != 0)
          {
            sb.Append("get; ");
          }

          if ((add & CodeCompletionAdditionals.HasSetAccessor) != 0)
          {
            sb.Append("set; ");
          }

          sb.Append(@"}\color:Black\");

          if (moreOverloadCount > 0)
          {
            sb.Append(@" \color:DimGray\");
            sb.AppendFormat(OverloadsFormatText, moreOverloadCount);
            sb.Append(@"\color:Black\");
          }
        }

          break;

        #endregion

        // Any classification without a case above, None included, is rejected here.
        default:
          throw new ArgumentException();
      }
    }

    #endregion
    #region Ambience methods


    ///<summary>Format the specified object resolution to a string builder.</summary>
    ///<param name="sb">String builder to append format data.</param>
    ///<param name="resolutionItem">Object resolution to process.</param>
    ///<param name="includeNamespace">Specifies whether namespace qualifier should be
    ///included in type name output.</param>
    public static void FormatTypeName(
      StringBuilder sb, ObjectResolutionItem resolutionItem, bool includeNamespace)
    {
      // Writes the namespace or type that the resolution stands for, after resolving the object to
      // its declaration and the matching substitution map. Variables and values have no type name
      // of their own and are rejected with an ArgumentException.
      if (sb == null)
      {
        throw new ArgumentNullException("sb");
      }
      if (resolutionItem == null)
      {
        throw new ArgumentNullException("resolutionItem");
      }

      if (Utility.IsVariableOrValue(resolutionItem.Object.Classification))
      {
        throw new ArgumentException(string.Empty, "resolutionItem");
      }

      TypeSubstitutionMap map;

      var typeDecl = 
        Utility.GetNamespaceOrTypeDeclaration(
          resolutionItem.Object, resolutionItem.SubstitutionMap, out map);

      FormatTypeNameAlgorithm(sb, typeDecl, map, includeNamespace);
    }


    /// <summary>
    /// Same as the overload above, but for a bare object and map; the map is replaced by the one
    /// GetNamespaceOrTypeDeclaration returns, so type arguments are looked up against the
    /// declaration that is actually printed.
    /// </summary>
    public static void FormatTypeName(StringBuilder sb, ICodeCompletionObject ccObject,
      TypeSubstitutionMap map, bool includeNamespace)
    {
      if (sb == null)
      {
        throw new ArgumentNullException("sb");
      }
      if (ccObject == null)
      {
        throw new ArgumentNullException("ccObject");
      }

      if (Utility.IsVariableOrValue(ccObject.Classification))
      {
        throw new ArgumentException(string.Empty, "ccObject");
      }

      ccObject = Utility.GetNamespaceOrTypeDeclaration(ccObject, map, out map);

      FormatTypeNameAlgorithm(sb, ccObject, map, includeNamespace);
    }


    ///<summary>Format the specified object resolution to a string builder.</summary>
    ///<param name="sb">String builder to append format data.</param>
    ///<param name="ccObject">Object to process.</param>
    ///<param name="map">Appropriate substitution map for the specified object.</param>
    ///<param name="includeNamespace">Specifies whether namespace qualifier should be
    ///included in member name output.</param>
    public static void FormatMemberName(
      StringBuilder sb, ICodeCompletionObject ccObject, TypeSubstitutionMap map,
      bool includeNamespace)
    {
      // Accepts only non-type members and, unlike FormatTypeName, prints the member itself without
      // resolving it to a declaration, prefixed by its parents as FormatTypeNameAlgorithm decides.
      if (sb == null)
      {
        throw new ArgumentNullException("sb");
      }
      if (ccObject == null)
      {
        throw new ArgumentNullException("ccObject");
      }

      if (!Utility.IsNontypeMember(ccObject.Classification))
      {
        throw new ArgumentException(string.Empty, "ccObject");
      }

      FormatTypeNameAlgorithm(sb, ccObject, map, includeNamespace);
    }


    ///<param name="sb">String builder to append format data.</param>
    ///<param name="typeDecl">Type declaration (class, interface, enum, etc.)
    ///or irregular types (arrays, any etc.).</param>
    ///<param name="map">Appropriate substitution map for the specified object.</param>
    private static void FormatTypeNameAlgorithm(StringBuilder sb,
      ICodeCompletionObject typeDecl, TypeSubstitutionMap map, bool includeNamespace)
    {
      // Parent decl map (optimization)
      var pds = map != null ? map.ScopeParentMap : null;

      // Walks up the parents recursively, writing outer names first and each followed by a dot;
      // the parent is formatted with the map's scope parent map. With includeNamespace, every
      // parent whose classification isn't None is written; otherwise only type-declaration parents
      // are, so namespaces drop out. For Inner<T> nested in Outer inside namespace A.B, this gives
      // "A.B.Outer.Inner<T>" or "Outer.Inner<T>".
      var parent = typeDecl.Parent;

      if (parent != null)
      {
        if (includeNamespace ?
          parent.Classification != CodeCompletionClassification.None :
          Utility.IsTypeDeclaration(parent.Classification))
        {
          FormatTypeNameAlgorithm(sb, parent, pds, includeNamespace);
          sb.Append('.');
        }
      }

      sb.Append(typeDecl.Name);

      // Type parameters are joined with ',' and no space. Each is replaced by the type argument
      // the map holds for its name, formatted against map.ValueMap with short names and no
      // built-in type table. It stays as the parameter name when the map is null or has no entry.
      var typeParams = typeDecl.TypeParameters;
      int typeParamCount = typeParams.Count;

      if (typeParamCount > 0)
      {
        sb.Append('<');
        for (int i = 0; i < typeParamCount; i++)
        {
          if (i > 0)
          {
            sb.Append(',');
          }

          var tp = typeParams[i];
          if (map != null)
          {
            ITypeLiteral atl;

            if ((atl = map[tp.Name]) != null)
            {
              sb.Append(
                Utility.Format(atl, map.ValueMap, false, null, true));
            }
            else
            {
              sb.Append(tp.Name);
            }
          }
          else
          {
            sb.Append(tp.Name);
          }
        }
        sb.Append('>');
      }
    }


    ///<summary>Formats constraints of the specified type parameter
    ///to a string builder.</summary>
    ///<param name="sb">String builder to append format data.</param>
    ///<param name="typeParameterObject">Type parameter object to process.
    ///Its classification value must be
    ///"<see cref="CodeCompletionClassification.TypeParameter">TypeParameter</see>".</param>
    public static void FormatGenericsConstraints(
      StringBuilder sb, ICodeCompletionObject typeParameterObject)
    {
      // Checks that the object is a type parameter, then appends the head of its where clause, "
      // where T :" for a parameter named T.
      if (sb == null)
      {
        throw new ArgumentNullException("sb");
      }
      if (typeParameterObject == null)
      {
        throw new ArgumentNullException("typeParameterObject");
      }

      if (typeParameterObject.Classification != CodeCompletionClassification.TypeParameter)
      {
        throw new ArgumentException(string.Empty, "typeParameterObject");
      }

      var baseType = typeParameterObject.BaseTypes;

      sb.AppendFormat(CultureInfo.InvariantCulture, " where {0} :", typeParameterObject.Name);
    }


    ///<summary>Formats the specified parameter list to a string builder.</summary>
    ///<param name="sb">String builder to append format data.</param>
    ///<param name="parList">Parameter list to process.</param>
    ///<param name="map">Appropriate substitution map for the parameter list.</param>
    public static void FormatCCParameterList(StringBuilder sb,
      ICodeCompletionParameters parList, TypeSubstitutionMap map)
    {
      // Shorthand with no highlighted parameter.
      FormatCCParameterList(sb, parList, map, -1);
    }


    ///<summary>Formats the specified parameter list to a string builder.</summary>
    ///<param name="sb">String builder to append format data.</param>
    ///<param name="parList">Parameter list to process.</param>
    ///<param name="map">Appropriate substitution map for the parameter list.</param>
    ///<param name="formalParameterIndex">Index of a parameter which should be highlighted.
    ///Use -1 if no parameter should be highlighted.</param>
    public static void FormatCCParameterList(StringBuilder sb,
      ICodeCompletionParameters parList, TypeSubstitutionMap map, int formalParameterIndex)
    {
      // Shorthand that keeps type names short, passing false for fullName.
      FormatCCParameterList(sb, parList, map, formalParameterIndex, false);
    }


    ///<summary>Formats the specified parameter list to a string builder.</summary>
    ///<param name="sb">String builder to append format data.</param>
    ///<param name="parList">Parameter list to be checked.</param>
    ///<param name="map">Appropriate substitution map for the parameter list.</param>
    ///<param name="formalParameterIndex">Index of a parameter which should be highlighted.
    ///Use -1 if no parameter should be highlighted.</param>
    ///<param name="fullName">Specifies whether the full name format shall be used.</param>
    public static void FormatCCParameterList(StringBuilder sb,
      ICodeCompletionParameters parList, TypeSubstitutionMap map, int formalParameterIndex,
      bool fullName)
    {
      // Writes each parameter as "modifier Type name", separated by ", ", with the localized name
      // in medium blue. The entry whose index equals formalParameterIndex, modifier included, is
      // wrapped in bold tokens. A negative index or one at or past Count matches no entry: with
      // two parameters, index 1 bolds the second and index 2 bolds none.
      if (sb == null)
      {
        throw new ArgumentNullException("sb");
      }
      if (parList == null)
      {
        throw new ArgumentNullException("parList");
      }

      int pars = parList.Count;

      for (int i = 0; i < pars; i++)
      {
        if (i > 0)
        {
          sb.Append(", ");
        }

        var fpr = parList[i];

        if (i == formalParameterIndex)
        {
          sb.Append(@"\style:Bold\");
        }

        var add = fpr.Additionals;

        // params wins over SpecialParam; a SpecialParam entry becomes "ref " when RefKeyword is
        // also set and "out " otherwise.
        if ((add & CodeCompletionAdditionals.Params) != 0)
        {
          // This should be before special parameter modifiers.
          sb.Append(@"params ");
        }
        else if ((add & CodeCompletionAdditionals.SpecialParam) != 0)
        {
          // Unknown additional (should be some parameter modifier).
          sb.Append((add & CodeCompletionAdditionals.RefKeyword) != 0 ? "ref " : "out ");
        }

        sb.AppendFormat(@"{0} \color:MediumBlue\{1}\color:Black\",
          Utility.Format(
            fpr.Type, map, fullName, LanguageManager.CurrentLanguage.BuiltinTypes, true),
          MELMEREN.SourceCode.Localization.Localization.GetLocalizedParameterName(fpr.Name));

        if (i == formalParameterIndex)
        {
          sb.Append(@"\style:Regular\");
        }
      }
    }

    #endregion
    #region Xml documentation (xslt) transformation


    /// <summary>
    /// Renders only the summary section, and a null reader appends nothing. addNewLine reaches the
    /// stylesheet as the string "true" or "false", which DoXmlDocTransformation also reads back on
    /// failure.
    /// </summary>
    public static void FormatXmlDocSummary(
      StringBuilder sb, Xml.XmlReader xmlDoc, bool addNewLine)
    {
      if (xmlDoc != null)
      {
        var args =
          new Xsl.XsltArgumentList();

        args.AddParam("selector", string.Empty, "summary");
        args.AddParam("addNewLine", string.Empty, addNewLine ? "true" : "false");

        DoXmlDocTransformation(sb, xmlDoc, args);
      }
    }


    /// <summary>
    /// Same as FormatXmlDocSummary, but selects the remarks section.
    /// </summary>
    public static void FormatXmlDocRemarks(
      StringBuilder sb, Xml.XmlReader xmlDoc, bool addNewLine)
    {
      if (xmlDoc != null)
      {
        var args =
          new Xsl.XsltArgumentList();

        args.AddParam("selector", string.Empty, "remarks");
        args.AddParam("addNewLine", string.Empty, addNewLine ? "true" : "false");

        DoXmlDocTransformation(sb, xmlDoc, args);
      }
    }


    /// <summary>
    /// Shorthand with no extra parameter lines.
    /// </summary>
    public static void FormatXmlDocParam(
      StringBuilder sb, Xml.XmlReader xmlDoc, string paramNames, bool addNewLine)
    {
      FormatXmlDocParam(sb, xmlDoc, paramNames, addNewLine, 0);
    }


    /// <summary>
    /// Renders the param entries named by paramNames, which goes to the stylesheet as one string,
    /// and passes parameterExtraLineCount as an integer parameter. Nothing is appended when either
    /// the reader or paramNames is null.
    /// </summary>
    public static void FormatXmlDocParam(
      StringBuilder sb, Xml.XmlReader xmlDoc, string paramNames, bool addNewLine,
      int parameterExtraLineCount)
    {
      if (xmlDoc != null && paramNames != null)
      {
        var args =
          new Xsl.XsltArgumentList();

        args.AddParam("selector", string.Empty, "param");
        args.AddParam("parameterNames", string.Empty, paramNames);
        args.AddParam("addNewLine", string.Empty, addNewLine ? "true" : "false");
        args.AddParam("parameterExtraLineCount", string.Empty, parameterExtraLineCount);

        DoXmlDocTransformation(sb, xmlDoc, args);
      }
    }


    /// <summary>
    /// These shorthands pass "*" as the parameter names, handed to the stylesheet as is, and 0
    /// extra lines where no count is given.
    /// </summary>
    public static void FormatXmlMethodDoc(
      StringBuilder sb, Xml.XmlReader xmlDoc, bool addNewLine)
    {
      FormatXmlMethodDoc(sb, xmlDoc, "*", addNewLine, 0);
    }


    public static void FormatXmlMethodDoc(
      StringBuilder sb, Xml.XmlReader xmlDoc, bool addNewLine, int parameterExtraLineCount)
    {
      FormatXmlMethodDoc(sb, xmlDoc, "*", addNewLine, parameterExtraLineCount);
    }


    public static void FormatXmlMethodDoc(
      StringBuilder sb, Xml.XmlReader xmlDoc, string paramNames, bool addNewLine)
    {
      FormatXmlMethodDoc(sb, xmlDoc, paramNames, addNewLine, 0);
    }


    /// <summary>
    /// Renders the whole method documentation. Besides the parameter arguments, it passes the three
    /// localized headings, which the static constructor fills before any call here can run.
    /// </summary>
    public static void FormatXmlMethodDoc(
      StringBuilder sb, Xml.XmlReader xmlDoc, string paramNames, bool addNewLine,
      int parameterExtraLineCount)
    {
      if (xmlDoc != null && paramNames != null)
      {
        Xsl.XsltArgumentList args = new Xsl.XsltArgumentList();

        args.AddParam("selector", string.Empty, "methodDoc");
        args.AddParam("summaryText", string.Empty, summaryText);
        args.AddParam("remarksText", string.Empty, remarksText);
        args.AddParam("returnsText", string.Empty, returnsText);

        args.AddParam("parameterNames", string.Empty, paramNames);
        args.AddParam("addNewLine", string.Empty, addNewLine ? "true" : "false");
        args.AddParam(
          "parameterExtraLineCount", string.Empty, parameterExtraLineCount);

        DoXmlDocTransformation(sb, xmlDoc, args);
      }
    }


    /// <summary>
    /// Runs the shared compiled stylesheet with the given arguments, writing through a StringWriter
    /// straight into sb, so output lands after its current content and remains there after the
    /// writer is disposed.
    /// </summary>
    private static void DoXmlDocTransformation(
      StringBuilder sb, Xml.XmlReader xmlDoc, Xsl.XsltArgumentList args)
    {
      try
      {
        using (var tw = new System.IO.StringWriter(sb))
        {
          // Each public caller builds a fresh argument list, so the extension object is added once
          // per list; XsltArgumentList rejects a second object for the same namespace.
          args.AddExtensionObject("urn:ExternalMethods", XmlDocXsltMethods.Instance);
          xsltSummary.Transform(xmlDoc, args, tw);
        }
      }
      catch(Exception xe)
      {
        // Any failure, such as a malformed document, is turned into text instead of propagating.
        // Whatever the transform already wrote stays in sb, and the error starts on a new line
        // when addNewLine was "true".
        var an = args.GetParam("addNewLine", string.Empty);

        if (an is string && (string)an == "true")
        {
          sb.Append(@"\nl\");
        }

        // The localized failure heading is shown in red, then the exception message on the next
        // line with every backslash doubled, so it is kept apart from the backslash-delimited
        // tokens.
        sb.AppendFormat(
          @"\color:Red\{0}\color:Black\" +
          @"\nl\{1}",
          LocalizationManager.GetString(
            "MELMEREN.IDE.TextEditorBase.CCFormatting.XmlDocFailure"),
          xe.Message.Replace(@"\", @"\\"));
      }
    }

    #endregion


    /// <summary>
    /// Prepares the shared state, the compiled stylesheet and the localized headings, before any
    /// member is used. If the embedded stylesheet is missing or fails to load, this throws and the
    /// type can't be used afterwards.
    /// </summary>
    static CodeCompletionUIFormatting()
    {
      // The TimeDiagnostics instance is disposed once stylesheet loading and handler registration
      // are done.
      using (new TimeDiagnostics("Loading CCFormatting xslt transforms"))
      {
        // Load xslt transforms
        // The stylesheet XmlDocTransform.xslt is embedded in this assembly.
        using (var reader = Xml.XmlReader.Create(typeof(CodeCompletionUIFormatting).Assembly.GetManifestResourceStream(
          "MELMEREN.IDE.TextEditor.XmlDocTransform.xslt")))
        {
          (xsltSummary = new Xsl.XslCompiledTransform()).Load(reader);
        }

        // Subscribing before the first manual call lets later culture changes refresh the
        // headings; the handler ignores its arguments, so passing null sender and args is fine.
        LocalizationManager.CurrentUICultureChanged +=
          new EventHandler(LocalizationManager_CurrentUICultureChanged);

        LocalizationManager_CurrentUICultureChanged(null, null);
      }
    }


    /// <summary>
    /// Reloads the three headings used by FormatXmlMethodDoc for the current UI culture.
    /// </summary>
    private static void LocalizationManager_CurrentUICultureChanged(
      object sender, EventArgs e)
    {
      summaryText = LocalizationManager.GetString(
        "MELMEREN.IDE.TextEditorBase.CCFormatting.SummaryText");

      remarksText = LocalizationManager.GetString(
        "MELMEREN.IDE.TextEditorBase.CCFormatting.RemarksText");

      returnsText = LocalizationManager.GetString(
        "MELMEREN.IDE.TextEditorBase.CCFormatting.ReturnsText");
    }


  }
}
