using System;
using System.IO;
using System.Xml;

using MELMEREN.CodeCompletion;
using MELMEREN.CodeCompletion.XmlDoc;
using MELMEREN.IDE.Services;
using static MELMEREN.ObjectBrowser.Controls.NavigatorTree;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Languages;
using MELMEREN.SourceCode.ReflectedData;
using MELMEREN.SourceCode.UserData;
using MELMEREN.SourceCode.Project;
using MELMEREN.Localization;
using MELMEREN.XUtility;

using System.Windows.Forms;

using MELMEREN.IDE.Utilities;

namespace MELMEREN.ObjectBrowser.Services
{
    internal class XmlInfoGenerator
    {
        private static readonly GeneralName FlagsAttributeTypeName =
            new GeneralName(
                new SimpleName("System"),
                new QualName(new SimpleName("FlagsAttribute")));

        private static readonly GeneralName ParamArrayAttributeFullName = new GeneralName(
            "global",
            new SimpleName("System"),
            new QualName(new SimpleName("ParamArrayAttribute")));


        internal const string SchemaVersion = "1.0";


        internal const string CastOperator = "Cast";
        internal const string UnaryOperator = "Unary";
        internal const string BinaryOperator = "Binary";

        internal const string Literal = "Literal";

        internal const string IndexerName = "Item";


        internal const string RequirementElement = "Requirement";

        internal const string RootElement = "MELMERENDoc";

        internal const string RootNamespaceElement = "RootNamespace";

        internal const string NamespaceElement = "Namespace";

        internal const string ClassElement = "Class";

        internal const string XmlDocElement = "XmlDoc";

        internal const string BaseTypeElement = "BaseType";

        internal const string DerivedTypesElement = "DerivedTypes";

        internal const string PositionalParameterElement = "PositionalParameter";

        internal const string NamedParameterElement = "NamedParameter";

        internal const string DerivedTypeElement = "DerivedType";

        internal const string ImplementsElement = "Implements";

        internal const string ConstructorElement = "Constructor";

        internal const string DestructorElement = "Destructor";

        internal const string FieldElement = "Field";

        internal const string PropertyElement = "Property";

        internal const string IndexerElement = "Indexer";

        internal const string AttributeElement = "Attribute";

        internal const string TypeParameterElement = "TypeParameter";

        internal const string ParameterElement = "Parameter";

        internal const string MethodElement = "Method";

        internal const string OperatorElement = "Operator";

        internal const string EventElement = "Event";

        internal const string DelegateElement = "Delegate";

        internal const string EnumerationElement = "Enumeration";

        internal const string SummaryElement = "summary";

        internal const string AssemblyNameAttribute = "AssemblyName";

        internal const string ModuleFileNameAttribute = "ModuleFileName";

        internal const string SchemaVersionAttribute = "SchemaVersion";

        internal const string GeneratorAttribute = "Generator";

        internal const string ExplicitInterfaceAttribute = "ExplicitInterface";

        internal const string ExplicitInterfaceCrefAttribute = "ExplicitInterfaceCref";

        internal const string GeneratorVersion = "GeneratorVersion";

        internal const string AssemblyAttribute = "Assembly";

        internal const string FileAttribute = "File";

        internal const string IsProjectAttribute = "IsProject";

        internal const string CrefAttribute = "Cref";

        internal const string FieldValueAttribute = "FieldValue";

        internal const string NameAttribute = "Name";

        internal const string TargetAttribute = "Target";

        internal const string UnsafeAttribute = "Unsafe";

        internal const string FullNameAttribute = "FullName";

        internal const string AccessAttribute = "Access";

        internal const string ExpressionAttribute = "Expression";

        internal const string InheritanceAttribute = "Inheritance";

        internal const string StereotypeAttribute = "Stereotype";

        internal const string BaseTypeAttribute = "BaseType";

        internal const string IsInheritedAttribute = "IsInherited";

        internal const string CodeLinkageAttribute = "CodeLinkage";

        internal const string ScopeAttribute = "Scope";

        internal const string ModifierAttribute = "Modifier";

        internal const string IsGetAttribute = "IsGet";

        internal const string IsSetAttribute = "IsSet";

        internal const string TypeAttribute = "Type";

        internal const string TypeCrefAttribute = "TypeCref";

        internal const string MulticastAttribute = "Multicast";

        internal const string OperatorTypeAttribute = "OperatorType";

        internal const string IsMainAttribute = "IsMain";

        internal const string ParamsAttribute = "Params";

        internal const string ParameterAccessAttribute = "ParameterAccess";

        internal const string IconAttribute = "Icon";

        internal const string IntentAttribute = "Intent";

        internal const string IsImplicitAttribute = "IsImplicit";

        private readonly ILanguage language;
        private readonly IClassBrowserIconService classBrowserIconService;
        private readonly string supportsDotNetInfrastructure;

        public XmlInfoGenerator(ILanguage language)
        {
            if (language == null)
            {
                throw new ArgumentNullException("language");
            }

            this.language = language;

            classBrowserIconService =
                (IClassBrowserIconService) XServiceManager.Services[typeof (IClassBrowserIconService)];

            supportsDotNetInfrastructure = LocalizationManager.GetString(
#if DEBUG
                "MELMEREN.ObjectBrowser.XslTransform.SupportsDotNetInfrastructure");
#else
                "MELMEREN.ObjectBrowser.XslTransform.SupportsDotNetInfrastructure");
#endif
        }


        private void WriteXml_Recursive(XmlWriter wr, XmlInfoItem info)
        {
            ICodeCompletionObjectResolution resolution = info.Resolution;

            if (resolution.Count == 0 || !resolution.IsClassificationConsistent)
            {
                return;
            }

            ICodeCompletionObject ccObject = resolution.Representant.Object;

            if (
                (ccObject.Additionals & CodeCompletionAdditionals.NotEvaluableReferencedDeclaration) ==
                CodeCompletionAdditionals.NotEvaluableReferencedDeclaration)
            {
                return;
            }

            bool wasElementStarted = true;

            switch (ccObject.Classification)
            {
                case CodeCompletionClassification.UnnamedRootNamespace:
                    WriteStartElement(wr, RootNamespaceElement, resolution, info.Mode, info.IsMain);
                    break;
                case CodeCompletionClassification.Namespace:
                    WriteStartElement(wr, NamespaceElement, resolution, info.Mode, info.IsMain);
                    break;
                case CodeCompletionClassification.Class:
                case CodeCompletionClassification.Structure:
                case CodeCompletionClassification.Interface:
                    WriteStartElement(wr, ClassElement, resolution, info.Mode, info.IsMain);
                    break;
                case CodeCompletionClassification.Delegate:
                    WriteStartElement(wr, DelegateElement, resolution, info.Mode, info.IsMain);
                    break;
                case CodeCompletionClassification.Enumeration:
                    WriteStartElement(wr, EnumerationElement, resolution, info.Mode, info.IsMain);
                    break;
                case CodeCompletionClassification.EnumerationMember:
                    WriteStartElement(wr, FieldElement, resolution, info.Mode, info.IsMain);
                    break;
                case CodeCompletionClassification.Method:
                    WriteStartElement(wr, MethodElement, resolution, info.Mode, info.IsMain);
                    break;
                case CodeCompletionClassification.Field:
                    WriteStartElement(wr, FieldElement, resolution, info.Mode, info.IsMain);
                    break;
                case CodeCompletionClassification.Property:
                    WriteStartElement(wr, PropertyElement, resolution, info.Mode, info.IsMain);
                    break;
                case CodeCompletionClassification.Indexer:
                    WriteStartElement(wr, IndexerElement, resolution, info.Mode, info.IsMain);
                    break;
                case CodeCompletionClassification.Event:
                    WriteStartElement(wr, EventElement, resolution, info.Mode, info.IsMain);
                    break;
                case CodeCompletionClassification.InstanceConstructor:
                    WriteStartElement(wr, ConstructorElement, resolution, info.Mode, info.IsMain);
                    break;
                case CodeCompletionClassification.Destructor:
                    WriteStartElement(wr, DestructorElement, resolution, info.Mode, info.IsMain);
                    break;
                case CodeCompletionClassification.TypeConstructor:
                    WriteStartElement(wr, ConstructorElement, resolution, info.Mode, info.IsMain);
                    break;
                case CodeCompletionClassification.Operator:
                case CodeCompletionClassification.ConversionOperator:
                    WriteStartElement(wr, OperatorElement, resolution, info.Mode, info.IsMain);
                    break;
                default:
                    wasElementStarted = false;
                    break;
            }

            foreach (XmlInfoItem child in info.Items)
            {
                WriteXml_Recursive(wr, child);
            }

            if (wasElementStarted)
            {
                wr.WriteEndElement();
            }
        }

        protected void WriteStartElement(XmlWriter wr, string elementName, ICodeCompletionObjectResolution resolution,
                                         GeneratorModes mode, bool isMain)
        {
#pragma warning disable IDE0059 // Unnecessary assignment of a value
            ICodeCompletionObject representant = resolution.Representant.Object;
            CodeCompletionClassification objectClassification =
                representant.Classification;
            CodeCompletionAdditionals objectAdds = representant.Additionals;
#pragma warning restore IDE0059 // Unnecessary assignment of a value

            wr.WriteStartElement(elementName);


            WriteAttributes(wr, resolution, isMain);

            switch (mode)
            {
                case GeneratorModes.FullInfo:

                    switch (objectClassification)
                    {
                        case CodeCompletionClassification.Class:
                        case CodeCompletionClassification.Structure:
                        case CodeCompletionClassification.Interface:
                            ICodeCompletionObjectResolution baseTypeResolution;

                            ObjectResolutionItem baseTypeItem;

                            baseTypeResolution = WriteBaseType_Recursive(wr, resolution, out baseTypeItem);

                            foreach (ObjectResolutionItem item in resolution)
                            {
                                WriteImplementedInterfaces(wr, item, item ==baseTypeItem
                                                                         ? baseTypeResolution
                                                                         : null);
                            }

                            break;
                    }

                    {
                        #region Generate Attributes

                        GenerateAttributes(resolution, wr);

                        #endregion
                    }

                    wr.WriteStartElement(XmlDocElement);

                    XmlReader xmlDocReader = null;

                    foreach (ObjectResolutionItem item in resolution)
                    {
                        xmlDocReader = item.Object.XmlDocumentation;

                        if (xmlDocReader != null)
                        {
                            break;
                        }
                    }

                    try
                    {
                        if (xmlDocReader != null && xmlDocReader.MoveToContent() == XmlNodeType.Element &&
                            xmlDocReader.LocalName == "member")
                        {
                            wr.WriteRaw(xmlDocReader.ReadInnerXml());
                        }
                        else
                        {
                            bool isSummaryWritten = false;

                            switch (objectClassification)
                            {
                                case CodeCompletionClassification.InstanceConstructor:
                                    ICodeCompletionObject declaringType = representant.Parent;

                                    if (declaringType != null &&
                                        Utility.IsClassOrStructTypeDeclaration(
                                            declaringType.Classification))
                                    {
                                        wr.WriteStartElement(SummaryElement);

                                        if (declaringType.Classification ==
                                            CodeCompletionClassification.Structure)
                                        {
                                            wr.WriteRaw(
                                                LocalizationManager.GetString(
#if DEBUG
                                                    "MELMEREN.ObjectBrowser.XslTransform.CreateANewInstanceOfStructure",
#else                                         
                                                    "MELMEREN.ObjectBrowser.XslTransform.CreateANewInstanceOfStructure",
#endif
                                                    ComposeCref(declaringType)));
                                        }
                                        else
                                        {
                                            wr.WriteRaw(
                                                LocalizationManager.GetString(
#if DEBUG
                                                    "MELMEREN.ObjectBrowser.XslTransform.CreateANewInstanceOfClass",
#else                                         
                                                    "MELMEREN.ObjectBrowser.XslTransform.CreateANewInstanceOfClass",
#endif
                                                    ComposeCref(declaringType)));
                                        }
                                        wr.WriteEndElement();

                                        isSummaryWritten = true;
                                    }
                                    break;

                                case CodeCompletionClassification.TypeConstructor:
                                    declaringType = representant.Parent;

                                    if (declaringType != null &&
                                        Utility.IsClassOrStructTypeDeclaration(
                                            declaringType.Classification))
                                    {
                                        wr.WriteStartElement(SummaryElement);
                                        wr.WriteRaw(
                                            LocalizationManager.GetString(
#if DEBUG
                                                "MELMEREN.ObjectBrowser.XslTransform.TypeConstructorOfClass",
#else                                         
                                                "MELMEREN.ObjectBrowser.XslTransform.TypeConstructorOfClass",
#endif
                                                ComposeCref(declaringType)));
                                        wr.WriteEndElement();

                                        isSummaryWritten = true;
                                    }
                                    break;
                            }

                            if (!isSummaryWritten)
                            {
                                wr.WriteStartElement(SummaryElement);
                                wr.WriteString(supportsDotNetInfrastructure);
                                wr.WriteEndElement();


                                if (Utility.IsFormalParametrized(objectClassification) &&
                                    objectClassification != CodeCompletionClassification.Delegate)
                                {
                                    ICodeCompletionParameters paramCollection = representant.FormalParameters;

                                    for (int i = 0, count = paramCollection.Count; i < count; i++)
                                    {
                                        ICodeCompletionObject paramObject = paramCollection[i];

                                        wr.WriteStartElement("param");

                                        wr.WriteAttributeString("name", paramObject.Name);

                                        wr.WriteString(supportsDotNetInfrastructure);

                                        wr.WriteEndElement();
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        if (xmlDocReader != null)
                        {
                            xmlDocReader.Close();
                        }
                    }


                    if (objectClassification == CodeCompletionClassification.Enumeration)
                    {
                        wr.WriteStartElement("members");
                        wr.WriteStartElement("list");

                        wr.WriteAttributeString("type", "table");

                        wr.WriteStartElement("listheader");

                        wr.WriteStartElement("term");
                        wr.WriteString(LocalizationManager.GetString(
#if DEBUG
                            "MELMEREN.ObjectBrowser.XslTransform.MemberName"
#else                                          
                            "MELMEREN.ObjectBrowser.XslTransform.MemberName"
#endif
                                           ));
                        wr.WriteEndElement();
                        wr.WriteStartElement("description");
                        wr.WriteString(LocalizationManager.GetString(
#if DEBUG
                            "MELMEREN.ObjectBrowser.XslTransform.Description"
#else
                            "MELMEREN.ObjectBrowser.XslTransform.Description"
#endif
                                           ));
                        wr.WriteEndElement();

                        bool enumHasFlags = false;

                        foreach (ObjectResolutionItem item in resolution)
                        {
                            if (item.Object.Attributes.Contains(FlagsAttributeTypeName))
                            {
                                enumHasFlags = true;

                                wr.WriteStartElement("description");
                                wr.WriteString(LocalizationManager.GetString(
#if DEBUG
                                    "MELMEREN.ObjectBrowser.XslTransform.Value"
#else                                   
                                    "MELMEREN.ObjectBrowser.XslTransform.Value"
#endif
                                                   ));
                                wr.WriteEndElement();

                                break;
                            }
                        }

                        wr.WriteEndElement();


                        EnumMembersWriterResult res = new EnumMembersWriterResult(this, wr, enumHasFlags);

                        foreach (ObjectResolutionItem item in resolution)
                        {
                            ICodeCompletionContainer enumObject = item.Object.Container;

                            enumObject.ListNontypeMembers(null, res);
                        }

                        wr.WriteEndElement();
                        wr.WriteEndElement();
                    }

                    wr.WriteEndElement(); // XmlDoc



                    {
                        ICodeCompletionParameters parameterCollection = representant.TypeParameters;

                        for (int i = 0, count = parameterCollection.Count; i < count; i++)
                        {
                            ICodeCompletionObject typeParameterObject = parameterCollection[i];

                            WriteTypeParameter(wr, typeParameterObject, TypeSubstitutionMap.EmptyMap);
                        }
                    }


                    switch (objectClassification)
                    {
                        case CodeCompletionClassification.Delegate:
                        case CodeCompletionClassification.Method:
                        case CodeCompletionClassification.Indexer:
                        case CodeCompletionClassification.Operator:
                        case CodeCompletionClassification.ConversionOperator:
                        case CodeCompletionClassification.InstanceConstructor:
                            {
                                ICodeCompletionParameters parameterCollection = representant.FormalParameters;

                                for (int i = 0, count = parameterCollection.Count; i < count; i++)
                                {
                                    ICodeCompletionObject parameterObject = parameterCollection[i];

                                    WriteParameter(wr, parameterObject, TypeSubstitutionMap.EmptyMap);
                                }
                            }
                            break;
                    }

                    ICodeCompletionObject typeObject;

                    if (Utility.IsTypeDeclaration(objectClassification))
                    {
                        typeObject = representant;
                    }
                    else
                    {
                        typeObject = representant.Parent;

                        if (typeObject != null &&
                            !Utility.IsTypeDeclaration(typeObject.Classification))
                        {
                            typeObject = null;
                        }
                    }

                    ITypeDeclaration typeDeclaration = typeObject != null
                                                           ? typeObject.UnderlyingObject as ITypeDeclaration
                                                           : null;

                    if (typeDeclaration != null)
                    {
                        wr.WriteStartElement(RequirementElement);

                        wr.WriteAttributeString(AssemblyNameAttribute,
                                                typeDeclaration.Assembly != null
                                                    ? FileNameUtility.GetSafeProjectName(typeDeclaration.Assembly.Name.Value)
                                                    : "???");

                        wr.WriteAttributeString(ModuleFileNameAttribute,
                                                typeDeclaration.Module != null
                                                    ? FileNameUtility.GetSafeProjectName(typeDeclaration.Module.Name.Value)
                                                    : "???");
                        
                        wr.WriteEndElement();
                    }


                    break;

                case GeneratorModes.BasicInfo:

                    if (isMain && Utility.IsNamespace(objectClassification))
                    {
                        GenerateAttributes(resolution, wr);
                    }

                    XmlReader xmlDocSummaryReader = null;

                    foreach (ObjectResolutionItem item in resolution)
                    {
                        xmlDocSummaryReader = item.Object.XmlDocumentation;

                        if (xmlDocSummaryReader != null)
                        {
                            break;
                        }
                    }

                    if (xmlDocSummaryReader != null)
                    {
                        try
                        {
                            while (!xmlDocSummaryReader.EOF && xmlDocSummaryReader.Read())
                            {
                                if (xmlDocSummaryReader.NodeType == XmlNodeType.Element &&
                                    xmlDocSummaryReader.LocalName ==
                                    SummaryElement)
                                {
                                    wr.WriteStartElement(XmlDocElement);
                                    wr.WriteStartElement(SummaryElement);

                                    wr.WriteRaw(xmlDocSummaryReader.ReadInnerXml());
                                    wr.WriteEndElement();
                                    wr.WriteEndElement();

                                    break;
                                }
                            }
                        }
                        finally
                        {
                            xmlDocSummaryReader.Close();
                        }
                    }
                    else
                    {
                        switch (objectClassification)
                        {
                            case CodeCompletionClassification.InstanceConstructor:
                                ICodeCompletionObject typeDecl = representant.Parent;

                                if (typeDecl != null &&
                                    Utility.IsClassOrStructTypeDeclaration(
                                        typeDecl.Classification))
                                {
                                    wr.WriteStartElement(XmlDocElement);
                                    wr.WriteStartElement(SummaryElement);

                                    if (
                                        typeDecl.Classification ==
                                        CodeCompletionClassification.Structure)
                                    {
                                        wr.WriteRaw(
                                            LocalizationManager.GetString(
#if DEBUG
                                                "MELMEREN.ObjectBrowser.XslTransform.CreateANewInstanceOfStructure",
#else                                       
                                                "MELMEREN.ObjectBrowser.XslTransform.CreateANewInstanceOfStructure",
#endif
                                                ComposeCref(typeDecl)));
                                    }
                                    else
                                    {
                                        wr.WriteRaw(
                                            LocalizationManager.GetString(
#if DEBUG
                                                "MELMEREN.ObjectBrowser.XslTransform.CreateANewInstanceOfClass",
#else                                          
                                                "MELMEREN.ObjectBrowser.XslTransform.CreateANewInstanceOfClass",
#endif
                                                ComposeCref(typeDecl)));
                                    }
                                    wr.WriteEndElement();
                                    wr.WriteEndElement();

                                    break;
                                }
                                break;

                            case CodeCompletionClassification.TypeConstructor:
                                typeDecl = representant.Parent;

                                if (typeDecl != null &&
                                    Utility.IsClassOrStructTypeDeclaration(
                                        typeDecl.Classification))
                                {
                                    wr.WriteStartElement(XmlDocElement);
                                    wr.WriteStartElement(SummaryElement);
                                    wr.WriteRaw(
                                        LocalizationManager.GetString(
#if DEBUG
                                            "MELMEREN.ObjectBrowser.XslTransform.TypeConstructorOfClass",
#else                                        
                                            "MELMEREN.ObjectBrowser.XslTransform.TypeConstructorOfClass",
#endif
                                            ComposeCref(typeDecl)));
                                    wr.WriteEndElement();
                                    wr.WriteEndElement();

                                    break;
                                }
                                break;

                            default:
                                return;
                        }
                    }

                    break;

                default:
                    throw new InvalidOperationException();
            }
        }

        private void GenerateAttributes(ICodeCompletionObjectResolution resolution, XmlWriter wr)
        {
            if (Utility.IsAttributed(resolution.Representant.Object.Classification))
            {
                foreach (ObjectResolutionItem item in resolution)
                {
                    GenerateAttributes(item.Object, item.SubstitutionMap, wr);
                }
            }
        }

        private void GenerateAttributes(ICodeCompletionObject ccObject, TypeSubstitutionMap map, XmlWriter wr)
        {
            foreach (ICodeCompletionAttribute ccAttribute in ccObject.Attributes.GetAttributes(null))
            {
                GeneralName attributeName = ccAttribute.TypeName;

                ICodeCompletionObject resolutionObject;

                resolutionObject = ccObject.Classification ==
                                   CodeCompletionClassification.UnnamedRootNamespace
                                       ? ccObject
                                       : ccObject.Parent;

#pragma warning disable 612
                ICodeCompletionObjectResolution resolution =
                    new Resolver(new ResolutionContext(resolutionObject), map).ResolveNamespaceOrTypeName(attributeName);
#pragma warning restore 612

                if (resolution != null && resolution.Count > 0 && resolution.IsClassificationConsistent)
                {
                    ObjectResolutionItem item = resolution.Representant;

                    if (Utility.IsTypeDeclaration(item.Object.Classification))
                    {
                        if (
                            Utility.LexicallyEquals(
                                Utility.BuildTypeName(item.Object, item.SubstitutionMap, true, true),
                                ParamArrayAttributeFullName))
                        {
                            continue;
                        }
                    }
                }

                wr.WriteStartElement(AttributeElement);


                ILanguage language = LanguageManager.CurrentLanguage;

                AttributeTarget target = ccAttribute.Target;

                if (target != AttributeTarget.EMPTY)
                {
                    wr.WriteAttributeString(TargetAttribute, language.CreateFormatter().FormatAttributeTarget(target));
                }

                string attributeLocalName = language.FormatNameShort(attributeName);

                wr.WriteAttributeString(NameAttribute,
                                        attributeLocalName.Length > AttributeElement.Length &&
                                        attributeLocalName.EndsWith(AttributeElement)
                                            ? attributeLocalName.Substring(0,
                                                                           attributeLocalName.Length -
                                                                           AttributeElement.Length)
                                            : attributeLocalName);

                wr.WriteAttributeString(TypeCrefAttribute, _CheckCref(resolutionObject, attributeName));

                foreach (ICodeCompletionAttributeParameter attributeParameter in ccAttribute.Parameters)
                {
                    string parameterName = attributeParameter.Name;

                    if (parameterName == null)
                    {
                        wr.WriteStartElement(PositionalParameterElement);
                    }
                    else
                    {
                        wr.WriteStartElement(NamedParameterElement);
                        wr.WriteAttributeString(NameAttribute, parameterName);
                    }

                    wr.WriteAttributeString(ExpressionAttribute, attributeParameter.Expression);

                    wr.WriteEndElement();
                }

                wr.WriteEndElement();
            }
        }

        private void WriteParameter(XmlWriter wr, ICodeCompletionObject parameterObject, TypeSubstitutionMap map)
        {
            wr.WriteStartElement(ParameterElement);

            wr.WriteAttributeString(NameAttribute, parameterObject.Name);

            CodeCompletionAdditionals adds = parameterObject.Additionals;

            if ((adds & CodeCompletionAdditionals.ParamsModifierApplicable) ==
                CodeCompletionAdditionals.ParamsModifierApplicable)
            {
                wr.WriteAttributeString(ParamsAttribute, XmlConvert.ToString(true));
            }
            else
            {
                if ((adds & CodeCompletionAdditionals.NotNormalCLSMethodTerm) ==
                    CodeCompletionAdditionals.NotNormalCLSMethodTerm)
                {
                    wr.WriteAttributeString(ParameterAccessAttribute,
                                            (adds &
                                             CodeCompletionAdditionals.LegacyParameterModifierReferenceApplicable) ==
                                            CodeCompletionAdditionals.LegacyParameterModifierReferenceApplicable
                                                ? "Ref"
                                                : "Out");
                }
                else
                {
                    wr.WriteAttributeString(ParameterAccessAttribute, "In");
                }
            }

            ITypeLiteral type = parameterObject.Type;

            wr.WriteAttributeString(TypeAttribute, LanguageManager.CurrentLanguage.FormatTypeShort(type));
            wr.WriteAttributeString(TypeCrefAttribute, _CheckCref(parameterObject, type));


            {
                #region Generate Attributes

                GenerateAttributes(parameterObject, map, wr);

                #endregion
            }

            wr.WriteEndElement();
        }

        private void WriteTypeParameter(XmlWriter wr, ICodeCompletionObject typeParameterObject, TypeSubstitutionMap map)
        {
            wr.WriteStartElement(TypeParameterElement);

            wr.WriteAttributeString(NameAttribute, typeParameterObject.Name);

            {
                #region Generate Attributes

                GenerateAttributes(typeParameterObject, map, wr);

                #endregion
            }

            wr.WriteEndElement();
        }

        private ICodeCompletionObjectResolution WriteBaseType_Recursive(XmlWriter wr,
                                                                        ICodeCompletionObjectResolution resolution,
                                                                        out ObjectResolutionItem outBaseTypeItem)
        {
            if (resolution.Representant.Object.Classification ==
                CodeCompletionClassification.Class)
            {
                foreach (ObjectResolutionItem resolutionItem in resolution)
                {
                    ICodeCompletionBaseTypes baseTypes = resolutionItem.Object.BaseTypes;

                    if (baseTypes.BaseType != null)
                    {
                        resolution = new Resolver(new ResolutionContext(resolutionItem.Object)).ResolveTypeLiteral(
                            baseTypes.BaseType);

                        if (resolution != null && resolution.Count > 0 && resolution.IsClassificationConsistent)
                        {
                            ICodeCompletionObject baseTypeObject = resolution.Representant.Object;

                            if (baseTypeObject.Classification ==
                                CodeCompletionClassification.Class)
                            {
                                wr.WriteStartElement(BaseTypeElement);
                                wr.WriteAttributeString(CrefAttribute, _CheckCref(resolution));
                                wr.WriteAttributeString(NameAttribute,
                                                        language.FormatName(
                                                            Utility.BuildTypeName(baseTypeObject, false, false)));
                                wr.WriteAttributeString(FullNameAttribute,
                                                        language.ComposeFullName(baseTypeObject));


                                ObjectResolutionItem nestedBaseTypeItem;
                                WriteBaseType_Recursive(wr, resolution, out nestedBaseTypeItem);

                                wr.WriteEndElement();
                            }
                        }

                        outBaseTypeItem = resolutionItem;

                        return resolution;
                    }
                }
            }

            outBaseTypeItem = null;
            return DefaultResolutions.EmptyObjectResolution;
        }

        private void WriteImplementedInterfaces(XmlWriter wr, ObjectResolutionItem item, ICodeCompletionObjectResolution baseTypeResolution)
        {
            Resolver resolver = null;

            ICodeCompletionBaseTypes baseTypes = item.Object.BaseTypes;

            if (baseTypeResolution == null)
            {
                ITypeLiteral baseType = baseTypes.BaseType;

                if (baseType != null)
                {
                    if (resolver == null)
                    {
                        resolver = new Resolver(new ResolutionContext(item.Object));
                    }

                    baseTypeResolution = resolver.ResolveTypeLiteral(baseType);
                }
            }

            WriteImplementedInterface(wr, baseTypeResolution);

            if (resolver == null && baseTypes.Interfaces.Count > 0)
            {
                resolver = new Resolver(new ResolutionContext(item.Object));
            }

            foreach (ITypeLiteral interfaceType in baseTypes.Interfaces)
            {
                baseTypeResolution = resolver.ResolveTypeLiteral(interfaceType);
                WriteImplementedInterface(wr, baseTypeResolution);
            }
        }

        private void WriteImplementedInterface(XmlWriter wr, ICodeCompletionObjectResolution resolution)
        {
            if (resolution != null && resolution.Count > 0 && resolution.IsClassificationConsistent)
            {
                ICodeCompletionObject interfaceObject = resolution.Representant.Object;

                if (interfaceObject.Classification ==
                    CodeCompletionClassification.Interface)
                {
                    wr.WriteStartElement(ImplementsElement);
                    wr.WriteAttributeString(CrefAttribute, _CheckCref(resolution));
                    wr.WriteAttributeString(NameAttribute,
                                            language.FormatName(Utility.BuildTypeName(interfaceObject, false, false)));
                    wr.WriteAttributeString(FullNameAttribute, language.ComposeFullName(interfaceObject));
                    wr.WriteEndElement();
                }
            }
        }

        private void WriteAttributes(XmlWriter wr, ICodeCompletionObjectResolution resolution, bool isMain)
        {
            ICodeCompletionObject representant = resolution.Representant.Object;
            CodeCompletionClassification objectClassification =
                representant.Classification;
            CodeCompletionAdditionals objectAdds = representant.Additionals;


            wr.WriteAttributeString(CrefAttribute,
                                    XmlCrefComposer.Instance.Compose(representant).Replace("#", "@@@"));


            if (isMain)
            {
                wr.WriteAttributeString(IsMainAttribute, XmlConvert.ToString(true));
            }

            string name;

            switch (objectClassification)
            {
                case CodeCompletionClassification.UnnamedRootNamespace:

                    name = string.Empty;

                    object underlyingObject = representant.UnderlyingObject;

                    SourceCode.UserData.RootNamespace dataRootNamespace =
                        underlyingObject as SourceCode.UserData.RootNamespace;

                    if (dataRootNamespace != null)
                    {
                        Project project = dataRootNamespace.Owner.Owner as Project;

                        if (project != null)
                        {
                            name = project.Name;
                        }
                    }
                    else
                    {
                        SourceCode.ReflectedData.RootNamespace reflectedRootNamespace =
                            underlyingObject as SourceCode.ReflectedData.RootNamespace;

                        if (reflectedRootNamespace != null)
                        {
                            name = reflectedRootNamespace.Assembly.Name.Value;
                        }
                    }

                    break;

                case CodeCompletionClassification.InstanceConstructor:
                case CodeCompletionClassification.Destructor:
                case CodeCompletionClassification.TypeConstructor:
                    name = representant.Parent.Name;
                    break;

                case CodeCompletionClassification.Operator:

                    OperatorSymbol operatorSymbol;

                    name = SourceCode.ReflectedData.SymbolOperator.GetOperator(representant.Name, out operatorSymbol)
                               ? language.CreateFormatter().FormatOperatorSymbol(operatorSymbol)
                               : "???";
                    break;

                case CodeCompletionClassification.ConversionOperator:
                    name = "operator " + representant.Name;
                    break;

                default:

                    if (objectClassification == CodeCompletionClassification.Method ||
                        Utility.IsTypeDeclaration(objectClassification))
                    {
                        name = language.FormatNameShort(Utility.BuildTypeOrMemberSimpleName(representant));
                    }
                    else if (Utility.IsNamespace(objectClassification))
                    {
                        name = language.FormatName(Utility.BuildNamespaceName(representant));
                    }
                    else
                    {
                        name = representant.Name;
                    }

                    break;
            }


            if (name.Length > 0)
            {
                wr.WriteAttributeString(NameAttribute, name);
                wr.WriteAttributeString(FullNameAttribute, language.ComposeFullName(representant));
            }


            if ((objectAdds & CodeCompletionAdditionals.Unsafe) == CodeCompletionAdditionals.Unsafe)
            {
                wr.WriteAttributeString(UnsafeAttribute, XmlConvert.ToString(true));
            }


            if (classBrowserIconService != null)
            {
                wr.WriteAttributeString(IconAttribute,
                                        XmlConvert.ToString(classBrowserIconService.GetIcon(representant)));
            }


            if (Utility.IsVisibilityProvided(objectClassification))
            {
                switch (objectClassification)
                {
                    case CodeCompletionClassification.UnnamedRootNamespace:
                    case CodeCompletionClassification.Namespace:
                    case CodeCompletionClassification.EnumerationMember:
                    case CodeCompletionClassification.Destructor:
                    case CodeCompletionClassification.TypeConstructor:
                        break;

                    default:
                        ICodeCompletionObject container = representant.Parent;

                        if (container == null || container.Classification !=
                            CodeCompletionClassification.Interface)
                        {
                            string access;

                            if ((objectAdds & CodeCompletionAdditionals.Public) == CodeCompletionAdditionals.Public)
                            {
                                access = "Public";
                            }
                            else if (
                                (objectAdds &
                                 (CodeCompletionAdditionals.Protected | CodeCompletionAdditionals.Internal)) ==
                                (CodeCompletionAdditionals.Protected | CodeCompletionAdditionals.Internal))
                            {
                                access = "ProtectedInternal";
                            }
                            else if (
                                (objectAdds &
                                 (CodeCompletionAdditionals.Protected | CodeCompletionAdditionals.Internal)) ==
                                CodeCompletionAdditionals.Internal)
                            {
                                access = "Internal";
                            }
                            else if (
                                (objectAdds &
                                 (CodeCompletionAdditionals.Protected | CodeCompletionAdditionals.Internal)) ==
                                CodeCompletionAdditionals.Protected)
                            {
                                access = "Protected";
                            }
                            else
                            {
                                access = "Private";
                            }

                            wr.WriteAttributeString(AccessAttribute, access);
                        }

                        break;
                }
            }

            switch (objectClassification)
            {
                case CodeCompletionClassification.Method:
                case CodeCompletionClassification.Property:
                case CodeCompletionClassification.Event:
                case CodeCompletionClassification.Indexer:
    
                    if ((objectAdds & CodeCompletionAdditionals.Abstract) == CodeCompletionAdditionals.Abstract)
                    {
                        wr.WriteAttributeString(CodeLinkageAttribute, "Abstract");
#pragma warning disable IDE0045 // Convert to conditional expression
                    }
                    else 
                    {
                        if ((objectAdds & CodeCompletionAdditionals.Override) == CodeCompletionAdditionals.Override)
                        {
                            wr.WriteAttributeString(CodeLinkageAttribute,
                                                    (objectAdds & CodeCompletionAdditionals.Sealed) ==
                                                    CodeCompletionAdditionals.Sealed
                                                        ? "OverrideSealed"
                                                        : "Override");
#pragma warning disable IDE0045 // Convert to conditional expression
                        }
                        else 
                        {
                            if ((objectAdds & CodeCompletionAdditionals.Virtual) ==
                                CodeCompletionAdditionals.Virtual)
                            {
                                wr.WriteAttributeString(CodeLinkageAttribute, "Virtual");
#pragma warning disable IDE0045 // Convert to conditional expression
                            }
                            else 
                            {
                                if ((objectAdds & CodeCompletionAdditionals.Sealed) ==
                                    CodeCompletionAdditionals.Sealed)
                                {
                                    wr.WriteAttributeString(CodeLinkageAttribute, "SealedFlag");
#pragma warning disable IDE0045 // Convert to conditional expression
                                }
                                else 
                                {
                                    if ((objectAdds & CodeCompletionAdditionals.External) ==
                                        CodeCompletionAdditionals.External)
                                    {
                                        wr.WriteAttributeString(CodeLinkageAttribute, "External");
                                    }
                                }
                            }
                        }
                    }
#pragma warning restore IDE0045 // Convert to conditional expression
                    break;
            }

            switch (objectClassification)
            {
                case CodeCompletionClassification.Field:
                case CodeCompletionClassification.Method:
                case CodeCompletionClassification.Property:
                case CodeCompletionClassification.Indexer:

                    ITypeLiteral reference = representant.Type;
                    wr.WriteAttributeString(TypeAttribute, LanguageManager.CurrentLanguage.FormatTypeShort(reference));
                    wr.WriteAttributeString(TypeCrefAttribute, _CheckCref(representant, reference));

                    break;
            }

            if (Utility.IsInterfaceImplementable(objectClassification))
            {
                GeneralName implemented = representant.ExplicitlyImplementedInterface;

                if (implemented != null)
                {
                    wr.WriteAttributeString(ExplicitInterfaceAttribute, LanguageManager.CurrentLanguage.FormatNameShort(implemented));
                    wr.WriteAttributeString(ExplicitInterfaceCrefAttribute, _CheckCref(representant, implemented));
                }
            }
            
            if (Utility.IsNontypeMember(objectClassification))
            {
                switch (objectClassification)
                {
                    case CodeCompletionClassification.EnumerationMember:
                        break;

                    default:
                        wr.WriteAttributeString(ScopeAttribute,
                                                (objectAdds & CodeCompletionAdditionals.Instance) ==
                                                CodeCompletionAdditionals.Instance
                                                    ? "Instance"
                                                    : "Class");
                        break;
                }
            }
            
            switch (objectClassification)
            {
                case CodeCompletionClassification.Indexer:

                    wr.WriteAttributeString(NameAttribute, IndexerName);
                    wr.WriteAttributeString(IsGetAttribute,
                                            XmlConvert.ToString((objectAdds & CodeCompletionAdditionals.Getter) !=
                                                                0));
                    wr.WriteAttributeString(IsSetAttribute,
                                            XmlConvert.ToString((objectAdds & CodeCompletionAdditionals.Setter) !=
                                                                0));

                    break;

                case CodeCompletionClassification.Field:

                    if ((objectAdds & CodeCompletionAdditionals.ReadOnly) != CodeCompletionAdditionals.UNSPECIFIED)
                    {
                        wr.WriteAttributeString(ModifierAttribute, "ReadOnly");
                    }
                    else if ((objectAdds & CodeCompletionAdditionals.Const) != CodeCompletionAdditionals.UNSPECIFIED)
                    {
                        wr.WriteAttributeString(ModifierAttribute, "Constant");
                    }

                    break;

                case CodeCompletionClassification.Property:
                    wr.WriteAttributeString(IsGetAttribute,
                                            XmlConvert.ToString((objectAdds & CodeCompletionAdditionals.Getter) !=
                                                                0));
                    wr.WriteAttributeString(IsSetAttribute,
                                            XmlConvert.ToString((objectAdds & CodeCompletionAdditionals.Setter) !=
                                                                0));

                    break;

                case CodeCompletionClassification.Event:

                    ITypeLiteral reference = representant.Type;

                    wr.WriteAttributeString(TypeAttribute, LanguageManager.CurrentLanguage.FormatTypeShort(reference));
                    wr.WriteAttributeString(TypeCrefAttribute, _CheckCref(representant, reference));

                    break;

                case CodeCompletionClassification.ConversionOperator:

                    ITypeLiteral target = representant.Type;

                    wr.WriteAttributeString(OperatorTypeAttribute, CastOperator);
                    wr.WriteAttributeString(TypeAttribute,
                                            LanguageManager.CurrentLanguage.FormatTypeShort(target));
                    wr.WriteAttributeString(TypeCrefAttribute, _CheckCref(representant, target));
                    wr.WriteAttributeString(IsImplicitAttribute, XmlConvert.ToString(representant.Name == "op_Implicit"));
                    
                    break;

                case CodeCompletionClassification.Operator:
                    wr.WriteAttributeString(OperatorTypeAttribute,
                                            representant.FormalParameters.Count > 1 ? BinaryOperator : UnaryOperator);

                    reference = representant.Type;

                    wr.WriteAttributeString(TypeAttribute, LanguageManager.CurrentLanguage.FormatTypeShort(reference));
                    wr.WriteAttributeString(TypeCrefAttribute, _CheckCref(representant, reference));

                    break;

                case CodeCompletionClassification.EnumerationMember:
                    wr.WriteAttributeString(ModifierAttribute, Literal);

                    break;

                case CodeCompletionClassification.Class:
                case CodeCompletionClassification.Structure:
                case CodeCompletionClassification.Interface:

                    if ((objectAdds & (CodeCompletionAdditionals.Sealed | CodeCompletionAdditionals.Abstract)) ==
                        (CodeCompletionAdditionals.Sealed | CodeCompletionAdditionals.Abstract))
                    {
                        wr.WriteAttributeString(InheritanceAttribute, "Static");
                    }
                    else
                    {
                        if ((objectAdds & CodeCompletionAdditionals.Abstract) == CodeCompletionAdditionals.Abstract)
                        {
                            wr.WriteAttributeString(InheritanceAttribute, "Abstract");
                        }
                        else
                        {
                            if ((objectAdds & CodeCompletionAdditionals.Sealed) ==
                                CodeCompletionAdditionals.Sealed)
                            {
                                wr.WriteAttributeString(InheritanceAttribute, "Sealed");
                            }
                            else
                            {
                                wr.WriteAttributeString(InheritanceAttribute, "Normal");
                            }
                        }
                    }

                    switch (objectClassification)
                    {
                        case CodeCompletionClassification.Class:
                            wr.WriteAttributeString(StereotypeAttribute, "Class");
                            break;

                        case CodeCompletionClassification.Structure:
                            wr.WriteAttributeString(StereotypeAttribute, "Structure");
                            break;

                        case CodeCompletionClassification.Interface:
                            wr.WriteAttributeString(StereotypeAttribute, "Interface");
                            break;

                        default:
                            throw new InvalidOperationException();
                    }
                    
                    break;

                case CodeCompletionClassification.Delegate:

                    target = representant.Type;

                    wr.WriteAttributeString(TypeAttribute, LanguageManager.CurrentLanguage.FormatTypeShort(target));
                    wr.WriteAttributeString(TypeCrefAttribute, _CheckCref(representant, target));
                    
                    break;

                case CodeCompletionClassification.Enumeration:

                    reference = representant.Type;

                    if (reference != null)
                    {
                        wr.WriteAttributeString(TypeAttribute,
                                                LanguageManager.CurrentLanguage.FormatTypeShort(reference));
                        wr.WriteAttributeString(TypeCrefAttribute, _CheckCref(representant, reference));
                    }

                    break;
            }
        }

        private string _CheckCref(ICodeCompletionObject resolutionObject, ITypeLiteral type)
        {
            if (
                !Utility.IsResolutionObject(
                     resolutionObject.Classification))
            {
                resolutionObject = resolutionObject.Parent;
            }

            return _CheckCref(new ResolutionContext(resolutionObject), type);
        }

        private string _CheckCref(ResolutionContext resolutionContext, ITypeLiteral type)
        {
            while (true)
            {
                switch (type.Category)
                {
                    case TypeLiteralCategory.Pointer:
                    case TypeLiteralCategory.Nullable:
                    case TypeLiteralCategory.Array:
                        type = type.Type;
                        continue;
                }

                break;
            }

            return _CheckCref(new Resolver(resolutionContext).ResolveTypeLiteral(type));
        }

        private string _CheckCref(ICodeCompletionObject resolutionObject, GeneralName typeName)
        {
            if (
                !Utility.IsResolutionObject(
                     resolutionObject.Classification))
            {
                resolutionObject = resolutionObject.Parent;
            }

            return _CheckCref(new ResolutionContext(resolutionObject), typeName);
        }

        private string _CheckCref(ResolutionContext resolutionContext, GeneralName typeName)
        {
            return _CheckCref(new Resolver(resolutionContext).ResolveNamespaceOrTypeName(typeName));
        }

        private string _CheckCref(ICodeCompletionObjectResolution resolution)
        {
            if (resolution != null && resolution.Count > 0 && resolution.IsClassificationConsistent)
            {
                ICodeCompletionObject ccObject = resolution.Representant.Object;

                if (Utility.IsTypeDeclaration(ccObject.Classification) &&
                    (ccObject.Additionals &
                     CodeCompletionAdditionals.NotEvaluableReferencedDeclaration) ==
                    CodeCompletionAdditionals.NotEvaluableReferencedDeclaration)
                {
                    return "???";
                }

                return ComposeCref(ccObject);
            }

            return string.Empty;
        }

        private string ComposeCref(ICodeCompletionObject ccObject)
        {
            return XmlCrefComposer.Instance.Compose(ccObject).Replace("#", "@@@");
        }


        public void WriteXml(XmlWriter wr, ICodeCompletionObject ccObject, DisplayModes mode,
                             NavigatorTreeSettings settings)
        {
            wr.WriteStartDocument(true);
            wr.WriteStartElement(RootElement);

            wr.WriteAttributeString(SchemaVersionAttribute, SchemaVersion);
            wr.WriteAttributeString(GeneratorAttribute, Application.ProductName);
            wr.WriteAttributeString(GeneratorVersion, Application.ProductVersion);

            IXmlInfoItemCreator creator = null;

            switch (mode)
            {
                case DisplayModes.Members:
                    creator = new MembersXmlInfoItemCreator(ccObject, settings);
                    break;

                case DisplayModes.Overloads:
                    creator = new OverloadsXmlInfoItemCreator(ccObject, settings);
                    break;

                case DisplayModes.Overview:
                    creator = new OverviewXmlInfoItemCreator(ccObject, settings);
                    break;
            }

            if (creator != null)
            {
                WriteXml_Recursive(wr, creator.Create());
            }

            wr.WriteEndElement();
            wr.WriteEndDocument();
        }

        public XmlReader GetXmlInfo(ICodeCompletionObject ccObject, DisplayModes mode, NavigatorTreeSettings settings)
        {
            MemoryStream ms = new MemoryStream();
            XmlTextWriter wr = new XmlTextWriter(ms, System.Text.Encoding.UTF8);
            WriteXml(wr, ccObject, mode, settings);
            wr.Flush();

            ms.Seek(0, SeekOrigin.Begin);
            XmlReader inStream = new XmlTextReader(ms);

            return inStream;
        }

        private class EnumMembersWriterResult : ICodeCompletionResult
        {
            private readonly XmlInfoGenerator owner;
            private readonly XmlWriter wr;
            private readonly bool hasFlags;

            public EnumMembersWriterResult(XmlInfoGenerator owner, XmlWriter writer, bool hasFlags)
            {
                this.owner = owner;
                wr = writer;
                this.hasFlags = hasFlags;
            }

            public void Add(ICodeCompletionObject ccObject)
            {
                if (ccObject.Classification ==
                    CodeCompletionClassification.EnumerationMember)
                {
                    wr.WriteStartElement("item");

                    wr.WriteStartElement("term");
                    wr.WriteString(ccObject.Name);
                    wr.WriteEndElement();

                    wr.WriteStartElement("description");

                    XmlReader reader = ccObject.XmlDocumentation;

                    if (reader != null)
                    {
                        try
                        {
                            while (!reader.EOF && reader.Read())
                            {
                                if (reader.NodeType == XmlNodeType.Element &&
                                    reader.LocalName == SummaryElement)
                                {
                                    wr.WriteRaw(reader.ReadInnerXml());
                                    break;
                                }
                            }
                        }
                        finally
                        {
                            reader.Close();
                        }
                    }
                    else
                    {
                        wr.WriteString(owner.supportsDotNetInfrastructure);
                    }

                    wr.WriteEndElement();

                    if (hasFlags)
                    {
                        wr.WriteStartElement("description");
                        wr.WriteEndElement();
                    }

                    wr.WriteEndElement();
                }
            }
        }
    }
}
