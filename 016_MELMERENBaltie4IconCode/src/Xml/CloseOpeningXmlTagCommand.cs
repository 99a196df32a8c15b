/*
 * An HTML-only command that closes an XML opening tag and acts as one side of a parenthesis pair.
 * Its closing flag decides whether it only ends a pair or both ends and starts one, and its
 * parenthesis owner string serves as the pair type. Both values persist as XML attributes, and
 * Clone copies them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode.Xml
{
	[XMLAttribute("parenthesisOwner", "ParenthesisOwner")]
	[XMLAttribute("closing", "Closing", Default = false)]
	public class CloseOpeningXmlTagCommand : IconCommand, IParenthesisCommand, ICommandsProvider
	{
		protected BooleanValue closing;
		protected StringValue parenthesisOwner;

		//-----------Constructors---------------
		protected CloseOpeningXmlTagCommand(XmlLoaderInfo info)
			: base(info)
		{
		}

		/// <summary>
		/// Whether this command is closing.
		/// </summary>	
		public BooleanValue IsClosing
		{
			get
			{
				return this.closing;
			}
		}
		
		/// <summary>
		/// A parenthesis type.
		/// </summary>
		public StringValue ParenthesisOwner
		{
			get
			{
				return this.parenthesisOwner;
			}
		}

		//--------------------------------------
		public CloseOpeningXmlTagCommand()
			: base()
		{
			closing			= new BooleanValue(this, false);
			// The owner starts null, so ParenthesisType is null until one is set.
			parenthesisOwner= new StringValue(this, null);				
		}
		
		public override IconCommand Clone()
		{
			CloseOpeningXmlTagCommand newCmd = (CloseOpeningXmlTagCommand) base.Clone();
			newCmd.closing.Value			 = this.closing.Value;
			newCmd.parenthesisOwner.Value	 = this.parenthesisOwner.Value;
 	
			return newCmd;
		}

		//-----------IIconCommand Members-------
		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
			{
				throw new ArgumentNullException("template");
			}
			return template.Category == "HTML";
		}


		//-----------IParenthesisCommand Members-------
		public IconDirection IconDirection
		{
			get
			{
				// A closing command only ends a pair; otherwise it reports StartEnd.
				if (this.IsClosing.Value)
					return IconDirection.End;
				return IconDirection.StartEnd;
			}
		}

		public string ParenthesisType
		{
			get
			{
				return this.parenthesisOwner.Value;
			}
		}

		//-----------CompositionCommand Members-------
		public IEnumerable Commands
		{
			get
			{
				// Provides no child commands and reports itself as the real command.
				return null;
			}
		}
		
		public bool RealCommandItself
		{
			get
			{
				return true;
			}
		}
	}
}
