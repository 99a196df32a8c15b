/*
 * Represents a namespace member that holds a block of raw code text. The text lives in a TextCode
 * wrapped by a CodeValue, and the TextCode's updater is set to the NamespaceGlobal code completion
 * area. When loading from XML, the constructor creates an empty CodeValue for the loader to fill,
 * and Initialize then sets the area. The public constructor builds the TextCode directly. The
 * "code" field is handed to the XML machinery through IXmlCustomFieldDelegator.
 */
using System;
using System.Reflection;
using MELMEREN.CSharpParser.CodeCompletion;
using MELMEREN.Threading;

namespace MELMEREN.SourceCode.UserData
{
    [Serializable]
    [XMLElement(100, "code", "")]
    public class DirectNamespaceContent : NamespaceMember, IDirectContent, IXmlCustomFieldDelegator
    {
        #region initialization
        /// <summary>
        /// The value is left empty here and filled by the XML loader before Initialize runs.
        /// </summary>
        protected DirectNamespaceContent(XmlLoaderInfo info)
            : base(info)
        {
            code = new CodeValue(this, null);
        }
        protected internal override void Initialize(XmlLoaderInfo info)
        {
            // If the loaded value is not a TextCode, the area is left untouched.
            TextCode textCode = code.Value as TextCode;
            if (textCode != null)
            {
                textCode.Updater.Area = CodeCompletionArea.NamespaceGlobal;
            }
        }
        public DirectNamespaceContent(LanguageEntity entity, string code)
            : base(entity)
        {
            // Each instance gets its own ReaderWriterLock for its TextCode.
            TextCode textCode = new TextCode(this, new ReaderWriterLock());
            this.code = new CodeValue(this, textCode);
            textCode.Updater.Area = CodeCompletionArea.NamespaceGlobal;
            textCode.Text = code;
        }
        /// <summary>
        /// The copy has no owner and its own TextCode holding the source's text.
        /// </summary>
        public static DirectNamespaceContent CreateDeepClone(DirectNamespaceContent content)
        {
            if (content == null)
            {
                throw new ArgumentNullException("content");
            }
            TextCode textCode = content.code.Value as TextCode;
            // A source whose value is not a TextCode produces a clone with empty text.
            DirectNamespaceContent clone = new DirectNamespaceContent(null, textCode == null ? string.Empty : textCode.Text);
            clone.OnCreateDeepClone(content);
            return clone;
        }
        #endregion initialization

        #region IDirectContent implementation
        ICodeValue IDirectContent.DirectCodeValue
        {
            get
            {
                return code;
            }
        }

        public CodeValue DirectCodeValue
        {
            get
            {
                return code;
            }
        }
        #endregion IDirectContent implementation

        #region IXmlCustomFieldDelegator implementation
        bool IXmlCustomFieldDelegator.GetCustomFieldInfo(string fieldName,
            out object obj, out FieldInfo field, out XMLNameOverrideAttribute[] names)
        {
            // Only the field named "code" is delegated, and only when the CodeValue supplies field
            // info. All other cases return false with the out values nulled.
            if (fieldName == "code" && code.GetCustomFieldInfo(out obj, out field, out names))
            {
                return true;
            }
            obj = null;
            field = null;
            names = null;
            return false;
        }
        #endregion
        /// <summary>
        /// Internal so same-assembly code reaches the CodeValue directly.
        /// </summary>
        internal CodeValue code;
    }
}
