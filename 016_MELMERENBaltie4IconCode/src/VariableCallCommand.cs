/*
 * Icon command that refers to a variable by name, type, modifier and scope, or to a predefined
 * constant described by a ConstantPrototype. Setting a prototype rewrites the modifier to Constant
 * and takes the type and constant name from the prototype, and any type-related change raises
 * TypeInfoChanged. The prototype also drives the tooltip, the name, the help entry and which
 * templates accept the command. A constant without a prototype offers the full prototype list as
 * alternative commands through ICommandsProvider.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Xml.Serialization;

namespace MELMEREN.Baltie4.IconCode
{
	using MELMEREN.IDE;
	using MELMEREN.Localization;
	using MELMEREN.SourceCode;
	using MELMEREN.SourceCode.UserData;

	[Serializable]
	[XMLAttribute("memberScope", "Scope", Default = MemberScope.Object)]
	[XMLAttribute("modifier", "Modifier", Default = FieldModifier.None)]
	[XMLAttribute("name", "Name", Default = "")]
	[XMLAttribute("type", "Type", Default = "")]
	[XMLAttribute("local", "Local", Default = true)]
	[XMLAttribute("constant", "Constant", Default = "")]
	public class VariableCallCommand : IconCommand, ICommandsProvider
	{
		#region Valueholder

		protected BooleanValue local;

		#endregion // Valueholder

		public override string ToolTipName
		{
			get
			{
				if (ConstantPrototype.Value != null)
				{
					if(ConstantPrototype.Value.ToolTip != null && ConstantPrototype.Value.ToolTip.Length > 0)
					{
						// The prototype tooltip is a comma-separated list whose first item is the
						// localization key and whose rest are its arguments; e.g. "Key,a,b" gives
						// GetString("Key", {"a","b"}).
						string[] args = ConstantPrototype.Value.ToolTip.Split(','), newArgs;

						newArgs = new string[args.Length - 1];
						Array.Copy(args, 1, newArgs, 0, args.Length - 1);

						return LocalizationManager.GetString(args[0], newArgs);
					}
					return LocalizationManager.GetString(ToolTipBaseKey + ".ToolTip");
				}
				else
					return base.ToolTipName;
			}
		}

		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
				throw new ArgumentNullException("template");

			// Without a prototype, or with one that has no category list, every template is
			// accepted; otherwise the template's category must appear in that list.
			if (constantPrototype != null)
			{
				ConstantPrototypeManager.ConstantPrototype prototype = constantPrototype.Value;
				if (prototype == null || prototype.ConstraintTemplateCategory == null)
					return true;

				for (int m = 0; m < prototype.ConstraintTemplateCategory.Length; m++)
				{
					if (template.Category == prototype.ConstraintTemplateCategory[m])
						return true;
				}

				return false;
			}

			return true;
		}

		public override string ToolTip
		{
			get
			{
				// Constants, design mode and the "Constant" editor use the base tooltip; otherwise
				// the editable tooltip shows the variable name in bold.
				if (ConstantPrototype.Value != null || DesignMode || editorType == "Constant")
					return base.ToolTip;
				else
					return LocalizationManager.GetString(ToolTipBaseKey + ".ToolTip.Editable", MakeBoldTooltip(MakeToolTipSafeString(name.Value)));
			}
		}

		public static VariableCallCommand FromVariableHeaderCommand(VariableHeaderCommand cmd)
		{
			VariableCallCommand call = new VariableCallCommand();
			call.Name.Value = cmd.Name.Value;
			// The declaration hint wins over the declared type unless it is null or empty.
			call.type = cmd.HintDeclarationType;
			if (cmd.HintDeclarationType == null || cmd.HintDeclarationType.Length == 0)
				call.type = cmd.Type.Value;
			call.Modifier = cmd.Modifier.Value;
			call.Scope = cmd.Scope.Value;
			// Only an owner whose exact type is IconCodeClassContent makes the call non-local, so
			// a subclass counts as local; with no owner the default true stays.
			if (cmd.Owner != null)
				call.local.Value = cmd.Owner.GetType().Equals(typeof(IconCodeClassContent)) == false;
			return call;
		}

		public BooleanValue IsLocalVariable
		{
			get { return local; }
		}

		public StringValue Name
		{
			get { return name; }
		}

		protected StringValue name;

		public VariableCallCommand(ConstantPrototypeManager.ConstantPrototype prototype)
			: this()
		{
			// Replaces the empty holder made by the parameterless constructor, then copies the
			// prototype's type and name into the command.
			this.constantPrototype = new ConstantPrototypeManager.ConstantPrototypeValue(this, prototype);
			UpdateConstant();
		}

		public void SetConstantPrototype(string fromName)
		{
			if (fromName == null)
				throw new ArgumentNullException("fromName");

			// Stores the looked-up prototype through the holder, which OnChanged watches to update
			// the constant fields.
			this.ConstantPrototype.Value = ConstantPrototypeManager.GetConstantPrototype(fromName);
		}

		public override string GetName()
		{
			// With editor type "Date" the result is the base name plus "_Date", with none it ends
			// in "_Variable", and with a prototype it ends in "_Constant~" followed by the
			// prototype's name.
			if (ConstantPrototype.Value == null)
			{
				if (editorType != null && editorType.Length > 0)
					return base.GetName() + "_" + editorType;

				return base.GetName() + "_Variable";
			}

			return base.GetName() + "_Constant~" + ConstantPrototype.Value.PrototypeName;
		}

		protected internal override void Initialize(XmlLoaderInfo info)
		{
			// After loading, a loaded constant name is turned back into a prototype while the
			// holder is still empty.
			if (constantPrototype.Value == null && constant != null)
				ConstantPrototype.Value = ConstantPrototypeManager.GetConstantPrototype(constant);
		}

		/// <summary>
		/// Stays "void" for commands built by the loader constructor; the parameterless constructor
		/// sets "int".
		/// </summary>
		private string type = "void";
		protected VariableCallCommand(XmlLoaderInfo info)
			: base(info)
		{
			// The holder starts empty here; Initialize later fills it from the constant field if a
			// name was loaded.
			this.constantPrototype = new ConstantPrototypeManager.ConstantPrototypeValue(this, null);
			UpdateConstant();
		}

		#region Events

		public event EventHandler TypeInfoChanged;
		protected void OnTypeInfoChanged(EventArgs e)
		{
			if (TypeInfoChanged != null)
				TypeInfoChanged(this, e);
		}

		#endregion Events

		private string editorType;

		public string EditorType
		{
			get { return editorType; }
			set { editorType = value; }
		}

		public VariableCallCommand(string name, string typeName)
			: this()
		{
			this.name.Value = name;
			this.type = typeName;
		}

		public VariableCallCommand(string editorType)
			: this()
		{
			if (editorType != null)
			{
				// A value such as "Constant~Pi" selects the constant editor and, when a name
				// follows the '~', its prototype; only the part before the first '~' is kept as
				// the editor type. A null value takes the current type, which is "int" at this
				// point.
				string[] args = editorType.Split('~');
				this.editorType = args[0];
				if(this.editorType == "Constant" && args.Length > 1)
				{
					SetConstantPrototype(args[1]);
				}
			}
			else
				this.editorType = this.type;
		}
		
		public VariableCallCommand()
			: base()
		{
			name = new StringValue(this, String.Empty);
			local = new BooleanValue(this, true);
			constantPrototype = new ConstantPrototypeManager.ConstantPrototypeValue(this, null);
			type = "int";
		}

		public override IconCommand Clone()
		{
			VariableCallCommand clone = (VariableCallCommand)base.Clone();

			clone.name.Value = this.name.Value;
			clone.local.Value = this.local.Value;
			clone.constantPrototype.Value = this.constantPrototype.Value;
			clone.constant = this.constant;
			clone.editorType = this.editorType;
			clone.modifier = this.modifier;
			clone.type = this.type; 
			return clone;
		}

		public override bool Matchs(IconCommand iconCommand, IconCommandMatchSettings settings)
		{
			if (!base.Matchs(iconCommand, settings))
				return false;

			// Even type-only matching requires the same prototype and editor type, so different
			// constants never count as the same icon.
			if (settings.MatchIconTypeOnly)
				return this.constantPrototype.Value == ((VariableCallCommand)iconCommand).constantPrototype.Value &&
					this.editorType == ((VariableCallCommand)iconCommand).editorType;

			// Full matching adds the name (compared with case per MatchCase), locality and
			// modifier; type and scope are not compared.
			return (String.Compare(name.Value, ((VariableCallCommand)iconCommand).name.Value, !settings.MatchCase) == 0)
					&& local.Value == ((VariableCallCommand)iconCommand).local.Value &&
					this.constantPrototype.Value == ((VariableCallCommand)iconCommand).constantPrototype.Value
					&& this.editorType == ((VariableCallCommand)iconCommand).editorType
					&& this.modifier == ((VariableCallCommand)iconCommand).modifier;


		}

		public string Type
		{
			get { return type; }
			// Each of these setters raises TypeInfoChanged only when the value actually changes.
			set { if (type != value) { type = value; OnTypeInfoChanged(EventArgs.Empty); } }
		}

		FieldModifier modifier;
		public FieldModifier Modifier
		{
			get { return modifier; }
			set { if (modifier != value) { modifier = value; OnTypeInfoChanged(EventArgs.Empty); } }
		}

		#region Scope

		MemberScope memberScope;
		public MemberScope Scope
		{
			get { return memberScope; }
			set { if (memberScope != value) { memberScope = value; OnTypeInfoChanged(EventArgs.Empty); } }
		}

		#endregion Scope



		#region IHelpCommand implementation

		public override HelpResolverStrategy[] DynamicHelp
		{
			get
			{
				if(this.constantPrototype != null && this.constantPrototype.Value != null)
				{
					string result = constantPrototype.Value.TextCode;
					if (this.CurrentTemplate != null)
					{
						// A template may supply its own code for the prototype name, replacing
						// TextCode. A cref-style result must start with "F:" or "P:", which is
						// stripped, e.g. "P:A.B" becomes "A.B"; any other cref result, and an
						// empty plain result, falls back to the base help.
						string templateSpecific = this.CurrentTemplate.GetTemplateSpecificCode(this.constantPrototype.Value.PrototypeName);
						if (templateSpecific != null)
							result = templateSpecific;
					}
					if (this.constantPrototype.Value.IsCrefSyntax)
					{
						if (result != null && (result.StartsWith("F:") || result.StartsWith("P:")))
						{
							return new HelpResolverStrategy[] { new HelpResolverStrategyStaticProperty(result.Substring(2)) };
						}
					}
					else if (result != null && result.Length != 0)
						return new HelpResolverStrategy[] { new HelpResolverStrategyStaticProperty(result) };
				}

				return base.DynamicHelp;
			}
		}

		#endregion

		#region ICommandsProvider Member

		/// <summary>
		/// Shared by all instances, built on the first request and reused afterwards.
		/// </summary>
		private static IEnumerable enumerable;

		bool ICommandsProvider.RealCommandItself
		{
			get { return true; }
		}

		IEnumerable ICommandsProvider.Commands
		{
			get
			{
				// Offered only for a constant that has no prototype yet.
				if (constantPrototype.Value == null && modifier == FieldModifier.Constant)
				{
					if(enumerable == null)
						enumerable = new ConstantCommandEnumerator(ConstantPrototypeManager.GetEnumerator);

					return enumerable;
				}
				return null;
			}
		}

		/// <summary>
		/// Wraps the manager's prototype enumerator and acts as its own enumerator. Each
		/// GetEnumerator call resets the shared underlying enumerator. Current reuses one command
		/// and gives it the current prototype each time, so results taken earlier change as the
		/// enumeration moves on.
		/// </summary>
		private class ConstantCommandEnumerator : IEnumerable, IEnumerator
		{
			private IEnumerator enumerator;
			private VariableCallCommand cmd;

			public ConstantCommandEnumerator(IEnumerator enumerator)
			{
				this.enumerator = enumerator;
				this.cmd = new VariableCallCommand();
			}
			#region IEnumerable Member

			public IEnumerator GetEnumerator()
			{
				enumerator.Reset();
				return this;
			}

			#endregion

			#region IEnumerator Member

			public void Reset()
			{
				enumerator.Reset();
			}

			public object Current
			{
				get
				{
					cmd.ConstantPrototype.Value = (ConstantPrototypeManager.ConstantPrototype)enumerator.Current;
					return cmd;
				}
			}

			public bool MoveNext()
			{
				return enumerator.MoveNext();
			}

			#endregion
		}

		#endregion

		#region VariableCallConstant

		public ConstantPrototypeManager.ConstantPrototypeValue ConstantPrototype { get { return constantPrototype; } }
		protected override void OnChanged(ChangeEventArgs e)
		{
			// A change to the prototype holder rewrites modifier, type and constant before the
			// base handles the change.
			if(e.ChangedObject == constantPrototype)
			{
				UpdateConstant();
			}
			base.OnChanged (e);
		}

		private void UpdateConstant()
		{
			if(constantPrototype.Value == null)
			{
				constant = null;
			}
			else
			{
				// Fields are set directly rather than through the setters, so TypeInfoChanged is
				// raised once below instead of once per field.
				modifier = FieldModifier.Constant;
				type = constantPrototype.Value.Type;
				constant = constantPrototype.Value.PrototypeName;
			}
			OnTypeInfoChanged(EventArgs.Empty);
		}

		private string constant;
        private ConstantPrototypeManager.ConstantPrototypeValue constantPrototype;

		#endregion

		public bool IsArray
		{
			// Any ']' in the type name marks an array, e.g. "int[]"; a null type is not an array.
			get { return type != null && type.IndexOf(']') != -1; }
		}

		#region VariableCallCommandCommand

		/// <summary>
		/// Undoable type change. Both directions go through Type, so TypeInfoChanged fires whenever
		/// the type really changes; its Name is the text given by the caller.
		/// </summary>
		public class ChangeVariableCallTypeCommand : MELMEREN.IDE.CommandManager.Command
		{
			public ChangeVariableCallTypeCommand( CommandManager commandManager, string name, VariableCallCommand command, string oldType, string newType)
				: base( commandManager )
			{
				this.oldType = oldType;
				this.newType = newType;
				this.command = command;
				this.name = name;
			}

			public override string Name { get { return name; } }

			protected internal override void Perform()
			{
				command.Type = newType;
			}

			protected internal override void Reverse()
			{
				command.Type = oldType;
			}

			protected override void Dispose(bool disposing)
			{
				command = null;
			}

			
			string oldType;
			string newType;
			string name;
			VariableCallCommand command;

		}

		#endregion
	}
}
