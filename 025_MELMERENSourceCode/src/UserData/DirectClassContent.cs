/*
 * Holds a block of raw class-member code as a type member, wrapped in a CodeValue that also
 * answers XML custom-field lookups. The text constructor builds a TextCode on a new lock and sets
 * its completion area to MemberClass at once. The XML-load constructor starts with an empty
 * CodeValue, and Initialize sets the same area afterwards on whatever TextCode was loaded into it.
 * IsHiding is fixed to false.
 */
using System;
using System.Reflection;

using MELMEREN.CSharpParser.CodeCompletion;
using MELMEREN.Threading;

namespace MELMEREN.SourceCode.UserData
{
	[Serializable]
	[XMLElement(100, "code", "")]
	public class DirectClassContent : TypeMember, IDirectContent, IXmlCustomFieldDelegator
	{
		#region Interface IXmlCustomFieldDelegator
		bool IXmlCustomFieldDelegator.GetCustomFieldInfo(string fieldName, out object obj, out FieldInfo field, out XMLNameOverrideAttribute[] nameOverrides)
		{
			// Only the "code" field is delegated, to the CodeValue; any other name, or a refusal
			// from the CodeValue, clears all three outputs and returns false.
			if (fieldName == "code")
			{
				if (code.GetCustomFieldInfo(out obj, out field, out nameOverrides))
				{
					return (true);
				}
			}

			obj = null;
			field = null;
			nameOverrides = null;

			return(false);
		}
		#endregion

      protected DirectClassContent(XmlLoaderInfo info) : base(info)
      {
			code = new CodeValue(this, null);
      }

	   /// <summary>
	   /// Runs after XML loading has filled the CodeValue; if the loaded value is not a TextCode,
	   /// the completion area is left as it was.
	   /// </summary>
	   protected internal override void Initialize(XmlLoaderInfo info)
		{
			TextCode tc = code.Value as TextCode;

			if (tc != null)
			{
				tc.Updater.Area = CodeCompletionArea.MemberClass;
			}
		}

		public DirectClassContent( LanguageEntity entity, string code) : base(entity)
		{
			TextCode tc = new TextCode(null, new ReaderWriterLock());
			this.code = new CodeValue(this, tc);
			tc.Updater.Area = CodeCompletionArea.MemberClass;

			tc.Text = code;
		}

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

		/// <summary>
		/// Always false, whatever the owner or content.
		/// </summary>
		public override BooleanValue IsHiding
		{
			get
			{
				return BooleanValue.FalseValue;
			}
		}

		internal CodeValue code;
	}
}
