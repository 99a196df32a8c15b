/*
 * Turns animation icons into C# code patterns. AnimationCommand allows every animation icon only
 * in 2D and 3D templates. By default it reports no inverse call and no return type. Each subclass
 * overrides GetMethodCall, and usually also GetReturnType, PrototypeType and DynamicHelp.
 * Property-style commands read a member for one argument and assign it, or call a setter, for
 * more. Method-style commands add an argument list only beyond the first argument. The table and
 * definition commands choose a BaltieSpace or BaltieArea path from CurrentTemplateCategory, and
 * their help strategies must name that same path.
 */
namespace MELMEREN.Baltie4.IconCode
{
    /// <summary>
    /// Shared base of every animation command below. Subclasses that do not override GetReturnType
    /// inherit null from here, which is what Join, Stop, Go and Rewind report for every argument
    /// count.
    /// </summary>
    [System.Serializable()]
    public abstract class AnimationCommand : FunctionalCommand
    {
        /// <summary>
        /// Loader constructor used when a command is rebuilt from XmlLoaderInfo. Every subclass
        /// forwards its own loader constructor here, so the chain reaches IconCommand through
        /// FunctionalCommand.
        /// </summary>
        protected AnimationCommand(MELMEREN.SourceCode.UserData.XmlLoaderInfo info)
            : base(info)
        {
        }

        #region Public Members

        public AnimationCommand()
        {
        }

        /// <summary>
        /// No animation command has an inverse call: null is returned for every count, and no
        /// subclass in this file overrides it.
        /// </summary>
        public override string GetInverseMethodCall(int argumentCount)
        {
            return null;
        }

        /// <summary>
        /// Null means no known return type. Subclasses either replace this outright or fall back to
        /// it through base.GetReturnType for counts they do not map, such as the setter form of the
        /// position and colour commands.
        /// </summary>
        public override string GetReturnType(int argumentCount)
        {
            return null;
        }

        /// <summary>
        /// A null template throws instead of returning false. The category test is exact and
        /// case-sensitive, so a category of "3d" or "Console" makes every animation icon
        /// unsupported.
        /// </summary>
        public override bool IsCommandSupported(Template template)
        {
            if (template == null)
                throw new System.ArgumentNullException("template");

            return template.Category == "2D" || template.Category == "3D";
        }

        #endregion
    }

    /// <summary>
    /// Emits an AddAnimation call on the animation table. The result is typed XSimpleSpriteAnimator
    /// whatever the argument count.
    /// </summary>
    [System.Serializable()]
    public class AnimationDefinitionCommand : AnimationCommand
    {
        protected AnimationDefinitionCommand(MELMEREN.SourceCode.UserData.XmlLoaderInfo info)
            : base(info)
        {
        }

        #region Public Members

        public AnimationDefinitionCommand()
        {
        }

        /// <summary>
        /// Only CurrentTemplateCategory decides the target: "3D" selects BaltieSpace, and any other
        /// category, 2D included, selects BaltieArea. The argument count is ignored. The pattern
        /// has only the {0,} slot and no separate {0} target, unlike the object commands further
        /// down.
        /// </summary>
        public override string GetMethodCall(int argumentCount)
        {
            if (CurrentTemplateCategory == "3D")
                return "this.BaltieSpace.AnimationTable.AddAnimation({0,})";
            else
                return "this.BaltieArea.AnimationTable.AddAnimation({0,})";
        }

        public override string GetReturnType(int argumentCount)
        {
            return "MELMEREN.XSpace.XSimpleSpriteAnimator";
        }

        /// <summary>
        /// Must follow the same "3D"/other split as GetMethodCall so that help names the member the
        /// emitted code calls. A new array is built on every read.
        /// </summary>
        public override HelpResolverStrategy[] DynamicHelp
        {
            get
            {
                if (CurrentTemplateCategory == "3D")
                    return new HelpResolverStrategy[] { new HelpResolverStrategyStaticMethod("this.BaltieSpace.AnimationTable.AddAnimation") };
                else
                    return new HelpResolverStrategy[] { new HelpResolverStrategyStaticMethod("this.BaltieArea.AnimationTable.AddAnimation") };
            }
        }

        /// <summary>
        /// Same value as the FunctionalCommand default, restated explicitly.
        /// </summary>
        public override PrototypeType PrototypeType
        {
            get { return PrototypeType.StaticMethod; }
        }

        #endregion
    }

    /// <summary>
    /// Emits a reference to the animation table itself, typed XAnimationTable, with the
    /// StaticProperty prototype.
    /// </summary>
    [System.Serializable()]
    public class AnimationTableCommand : AnimationCommand
    {
        protected AnimationTableCommand(MELMEREN.SourceCode.UserData.XmlLoaderInfo info)
            : base(info)
        {
        }

        #region Public Members

        public AnimationTableCommand()
        {
        }

        /// <summary>
        /// "3D" maps to BaltieSpace and every other category to BaltieArea, as in
        /// AnimationDefinitionCommand. The pattern has no placeholder, so no argument text appears
        /// in the result.
        /// </summary>
        public override string GetMethodCall(int argumentCount)
        {
            if( CurrentTemplateCategory == "3D" )
                return "this.BaltieSpace.AnimationTable";
            else
                return "this.BaltieArea.AnimationTable";
        }

        public override string GetReturnType(int argumentCount)
        {
            return "MELMEREN.XSpace.XAnimationTable";
        }

        /// <summary>
        /// Uses the static property strategy to match the StaticProperty prototype, and mirrors the
        /// branch in GetMethodCall.
        /// </summary>
        public override HelpResolverStrategy[] DynamicHelp
        {
            get
            {
                if (CurrentTemplateCategory == "3D")
                    return new HelpResolverStrategy[] { new HelpResolverStrategyStaticProperty("this.BaltieSpace.AnimationTable") };
                else
                    return new HelpResolverStrategy[] { new HelpResolverStrategyStaticProperty("this.BaltieArea.AnimationTable") };
            }
        }

        public override PrototypeType PrototypeType
        {
            get { return PrototypeType.StaticProperty; }
        }

        #endregion
    }

    /// <summary>
    /// Reads or sets the start position of the object in the {0} slot. Together with the end
    /// position command, it is the only property command that sets through a method call rather
    /// than an assignment.
    /// </summary>
    [System.Serializable()]
    public class AnimationStartPositionCommand : AnimationCommand
    {

        public override PrototypeType PrototypeType
        {
            get { return PrototypeType.ObjectProperty; }
        }

        protected AnimationStartPositionCommand(MELMEREN.SourceCode.UserData.XmlLoaderInfo info)
            : base(info)
        {
        }

        #region Public Members

        public AnimationStartPositionCommand()
        {
        }

        /// <summary>
        /// Lists both the property and the setter method, because GetMethodCall emits either one
        /// depending on the argument count.
        /// </summary>
        public override HelpResolverStrategy[] DynamicHelp
        {
            get
            {
                return new HelpResolverStrategy[] 
                { 
                    new HelpResolverStrategyProperty("StartPosition"), 
                    new HelpResolverStrategyMethod("SetStartPosition") 
                };
            }
        }

        /// <summary>
        /// Example: one argument gives Microsoft.DirectX.Vector3. Any other count falls through to
        /// AnimationCommand and yields null.
        /// </summary>
        public override string GetReturnType(int argumentCount)
        {
            if (argumentCount == 1)
                return "Microsoft.DirectX.Vector3";
            else
                return base.GetReturnType(argumentCount);
        }

        /// <summary>
        /// Any count other than 1, including 0, takes the setter form. For example, 2 gives
        /// "{0}.SetStartPosition({1,})", while 1 gives the plain property read.
        /// </summary>
        public override string GetMethodCall(int argumentCount)
        {
            if (argumentCount == 1)
                return "{0}.StartPosition";
            else
                return "{0}.SetStartPosition({1,})";
        }

        #endregion
    }

    /// <summary>
    /// Mirror of AnimationStartPositionCommand for the end position. The getter, setter, return
    /// type and both help entries should change together.
    /// </summary>
    [System.Serializable()]
    public class AnimationEndPositionCommand : AnimationCommand
    {
        public override PrototypeType PrototypeType
        {
            get { return PrototypeType.ObjectProperty; }
        }

        public override string GetReturnType(int argumentCount)
        {
            if (argumentCount == 1)
                return "Microsoft.DirectX.Vector3";
            else
                return base.GetReturnType(argumentCount);
        }

        /// <summary>
        /// As with the start position, every count other than 1 produces the SetEndPosition call.
        /// </summary>
        public override string GetMethodCall(int argumentCount)
        {
            if (argumentCount == 1)
                return "{0}.EndPosition";
            else
                return "{0}.SetEndPosition({1,})";
        }

        protected AnimationEndPositionCommand(MELMEREN.SourceCode.UserData.XmlLoaderInfo info)
            : base(info)
        {
        }

        #region Public Members

        public AnimationEndPositionCommand()
        {
        }

        /// <summary>
        /// Names the property and the setter method, matching the two forms GetMethodCall can emit.
        /// </summary>
        public override HelpResolverStrategy[] DynamicHelp
        {
            get
            {
                return new HelpResolverStrategy[] 
                { new HelpResolverStrategyProperty("EndPosition"), 
                    new HelpResolverStrategyMethod("SetEndPosition") };
            }
        }
        #endregion
    }

    /// <summary>
    /// Reads or assigns StartColorFilter, typed System.Drawing.Color when read.
    /// </summary>
    [System.Serializable()]
    public class AnimationStartColorCommand : AnimationCommand
    {

        /// <summary>
        /// Only the one-argument read is typed. The assignment form falls back to null from
        /// AnimationCommand.
        /// </summary>
        public override string GetReturnType(int argumentCount)
        {
            if (argumentCount == 1)
                return "System.Drawing.Color";
            else
                return base.GetReturnType(argumentCount);
        }

        /// <summary>
        /// Unlike the position commands, only counts 1 and 2 are mapped. 1 gives
        /// "{0}.StartColorFilter", 2 gives "{0}.StartColorFilter = {1}", and 0, or 3 and more, give
        /// null.
        /// </summary>
        public override string GetMethodCall(int argumentCount)
        {
            if (argumentCount == 1)
                return "{0}.StartColorFilter";
            else if (argumentCount == 2)
                return "{0}.StartColorFilter = {1}";
            else
                return null;
        }

        public override PrototypeType PrototypeType
        {
            get { return PrototypeType.ObjectProperty; }
        }

        protected AnimationStartColorCommand(MELMEREN.SourceCode.UserData.XmlLoaderInfo info)
            : base(info)
        {
        }

        #region Public Members

        public AnimationStartColorCommand()
        {
        }

        public override HelpResolverStrategy[] DynamicHelp
        {
            get
            {
                return new HelpResolverStrategy[] { new HelpResolverStrategyProperty("StartColorFilter") };
            }
        }
        #endregion
    }

    /// <summary>
    /// Mirror of AnimationStartColorCommand on EndColorFilter.
    /// </summary>
    [System.Serializable()]
    public class AnimationEndColorCommand : AnimationCommand
    {
        public override PrototypeType PrototypeType
        {
            get { return PrototypeType.ObjectProperty; }
        }

        /// <summary>
        /// Counts 1 and 2 map to the read and the assignment. Every other count yields null.
        /// </summary>
        public override string GetMethodCall(int argumentCount)
        {
            if (argumentCount == 1)
                return "{0}.EndColorFilter";
            else if (argumentCount == 2)
                return "{0}.EndColorFilter = {1}";
            else
                return null;
        }

        /// <summary>
        /// Typed as Color only for the one-argument read. The assignment falls back to null.
        /// </summary>
        public override string GetReturnType(int argumentCount)
        {
            if (argumentCount == 1)
                return "System.Drawing.Color";
            else
                return base.GetReturnType(argumentCount);
        }

        protected AnimationEndColorCommand(MELMEREN.SourceCode.UserData.XmlLoaderInfo info)
            : base(info)
        {
        }

        #region Public Members

        public AnimationEndColorCommand()
        {
        }

        public override HelpResolverStrategy[] DynamicHelp
        {
            get
            {
                return new HelpResolverStrategy[] { new HelpResolverStrategyProperty("EndColorFilter") };
            }
        }
        #endregion
    }

    /// <summary>
    /// Reads or assigns PhaseLoop on the object in the {0} slot.
    /// </summary>
    [System.Serializable()]
    public class AnimationPhaseLoopTypeCommand : AnimationCommand
    {
        public override PrototypeType PrototypeType
        {
            get { return PrototypeType.ObjectProperty; }
        }

        /// <summary>
        /// Returns XAnimationLoop for every count, the assignment form included, unlike the colour
        /// commands, which report null there.
        /// </summary>
        public override string GetReturnType(int argumentCount)
        {
            return "MELMEREN.XSpace.XAnimationLoop";
        }

        /// <summary>
        /// Same mapping as the colour commands: 1 reads, 2 assigns, and anything else yields null.
        /// </summary>
        public override string GetMethodCall(int argumentCount)
        {
            if (argumentCount == 1)
                return "{0}.PhaseLoop";
            else if (argumentCount == 2)
                return "{0}.PhaseLoop = {1}";
            else
                return null;
        }


        protected AnimationPhaseLoopTypeCommand(MELMEREN.SourceCode.UserData.XmlLoaderInfo info)
            : base(info)
        {

        }
        
        #region Public Members
        
        public AnimationPhaseLoopTypeCommand()
        {
        }

        public override HelpResolverStrategy[] DynamicHelp
        {
            get { return new HelpResolverStrategy[] { new HelpResolverStrategyProperty("PhaseLoop") }; }
        }
        #endregion
    }

    /// <summary>
    /// Reads or assigns PhaseLoopCount as an Int32.
    /// </summary>
    [System.Serializable()]
    public class AnimationPhaseLoopCountCommand : AnimationCommand
    {
        public override PrototypeType PrototypeType
        {
            get { return PrototypeType.ObjectProperty; }
        }

        /// <summary>
        /// The type is fixed for all counts, so the assignment form is also reported as
        /// System.Int32.
        /// </summary>
        public override string GetReturnType(int argumentCount)
        {
            return "System.Int32";
        }

        public override string GetMethodCall(int argumentCount)
        {
            if (argumentCount == 1)
                return "{0}.PhaseLoopCount";
            else if (argumentCount == 2)
                return "{0}.PhaseLoopCount = {1}";
            else
                return null;
        }

        protected AnimationPhaseLoopCountCommand(MELMEREN.SourceCode.UserData.XmlLoaderInfo info)
            : base(info)
        {

        }
        
        #region Public Members
        
        public AnimationPhaseLoopCountCommand()
        {
        }

        public override HelpResolverStrategy[] DynamicHelp
        {
            get { return new HelpResolverStrategy[] { new HelpResolverStrategyProperty("PhaseLoopCount") }; }
        }
        #endregion
    }

    /// <summary>
    /// Reads or assigns Loop, with the same XAnimationLoop type as the phase loop command but on
    /// the whole-animation member.
    /// </summary>
    [System.Serializable()]
    public class AnimationLoopTypeCommand : AnimationCommand
    {
        public override PrototypeType PrototypeType
        {
            get { return PrototypeType.ObjectProperty; }
        }

        public override string GetReturnType(int argumentCount)
        {
            return "MELMEREN.XSpace.XAnimationLoop";
        }

        /// <summary>
        /// 1 gives "{0}.Loop", 2 gives "{0}.Loop = {1}", and any other count gives null.
        /// </summary>
        public override string GetMethodCall(int argumentCount)
        {
            if (argumentCount == 1)
                return "{0}.Loop";
            else if (argumentCount == 2)
                return "{0}.Loop = {1}";
            else
                return null;
        }


        protected AnimationLoopTypeCommand(MELMEREN.SourceCode.UserData.XmlLoaderInfo info)
            : base(info)
        {

        }
        
        #region Public Members
        
        public AnimationLoopTypeCommand()
        {
        }

        public override HelpResolverStrategy[] DynamicHelp
        {
            get { return new HelpResolverStrategy[] { new HelpResolverStrategyProperty("Loop") }; }
        }
        #endregion
    }

    /// <summary>
    /// Reads or assigns LoopCount as an Int32. This is the whole-animation counterpart of
    /// PhaseLoopCount.
    /// </summary>
    [System.Serializable()]
    public class AnimationLoopCountCommand : AnimationCommand
    {
        public override PrototypeType PrototypeType
        {
            get { return PrototypeType.ObjectProperty; }
        }

        public override string GetReturnType(int argumentCount)
        {
            return "System.Int32";
        }

        public override string GetMethodCall(int argumentCount)
        {
            if (argumentCount == 1)
                return "{0}.LoopCount";
            else if (argumentCount == 2)
                return "{0}.LoopCount = {1}";
            else
                return null;
        }

        protected AnimationLoopCountCommand(MELMEREN.SourceCode.UserData.XmlLoaderInfo info)
            : base(info)
        {

        }
        
        #region Public Members
        
        public AnimationLoopCountCommand()
        {
        }

        public override HelpResolverStrategy[] DynamicHelp
        {
            get { return new HelpResolverStrategy[] { new HelpResolverStrategyProperty("LoopCount") }; }
        }
        #endregion
    }

    /// <summary>
    /// The loop time icon maps to Duration, the length of one loop (a double); help must name that same property.
    /// </summary>
    [System.Serializable()]
    public class AnimationLoopTimeCommand : AnimationCommand
    {
        public override PrototypeType PrototypeType
        {
            get { return PrototypeType.ObjectProperty; }
        }

        /// <summary>
        /// The type is fixed for every count, so the assignment form is also reported as
        /// System.Double.
        /// </summary>
        public override string GetReturnType(int argumentCount)
        {
            return "System.Double";
        }

        public override string GetMethodCall(int argumentCount)
        {
            if (argumentCount == 1)
                return "{0}.Duration";
            else if (argumentCount == 2)
                return "{0}.Duration = {1}";
            else
                return null;
        }

        protected AnimationLoopTimeCommand(MELMEREN.SourceCode.UserData.XmlLoaderInfo info)
            : base(info)
        {

        }
        
        #region Public Members
        
        public AnimationLoopTimeCommand()
        {
        }

        public override HelpResolverStrategy[] DynamicHelp
        {
            get { return new HelpResolverStrategy[] { new HelpResolverStrategyProperty("Duration") }; }
        }
        #endregion
    }

    /// <summary>
    /// Reaches through the Sprite member, so the emitted code reads or assigns Sprite.Visible
    /// rather than a member of the object itself.
    /// </summary>
    [System.Serializable()]
    public class AnimationVisibilityCommand : AnimationCommand
    {
        public override PrototypeType PrototypeType
        {
            get { return PrototypeType.ObjectProperty; }
        }

        public override string GetReturnType(int argumentCount)
        {
            return "System.Boolean";
        }

        /// <summary>
        /// Example: 1 gives "{0}.Sprite.Visible", 2 gives "{0}.Sprite.Visible = {1}", and any other
        /// count yields null.
        /// </summary>
        public override string GetMethodCall(int argumentCount)
        {
            if (argumentCount == 1)
                return "{0}.Sprite.Visible";
            else if (argumentCount == 2)
                return "{0}.Sprite.Visible = {1}";
            else
                return null;
        }

        protected AnimationVisibilityCommand(MELMEREN.SourceCode.UserData.XmlLoaderInfo info)
            : base(info)
        {

        }

        #region Public Members

        public AnimationVisibilityCommand()
        {
        }

        /// <summary>
        /// The help path keeps the Sprite prefix so that it names the member the code actually
        /// touches.
        /// </summary>
        public override HelpResolverStrategy[] DynamicHelp
        {
            get { return new HelpResolverStrategy[] { new HelpResolverStrategyProperty("Sprite.Visible") }; }
        }
        #endregion
    }

    /// <summary>
    /// The phase icon maps to CurrentFrame, an Int32. Help names that same property.
    /// </summary>
    [System.Serializable()]
    public class AnimationPhaseCommand : AnimationCommand
    {
        public override PrototypeType PrototypeType
        {
            get { return PrototypeType.ObjectProperty; }
        }

        public override string GetReturnType(int argumentCount)
        {
            return "System.Int32";
        }

        /// <summary>
        /// Counts 1 and 2 map to the read and the assignment of CurrentFrame. Other counts yield
        /// null.
        /// </summary>
        public override string GetMethodCall(int argumentCount)
        {
            if (argumentCount == 1)
                return "{0}.CurrentFrame";
            else if (argumentCount == 2)
                return "{0}.CurrentFrame = {1}";
            else
                return null;
        }

        protected AnimationPhaseCommand(MELMEREN.SourceCode.UserData.XmlLoaderInfo info)
            : base(info)
        {

        }
        
        #region Public Members

        public AnimationPhaseCommand()
        {
        }

        public override HelpResolverStrategy[] DynamicHelp
        {
            get { return new HelpResolverStrategy[] { new HelpResolverStrategyProperty("CurrentFrame") }; }
        }
        #endregion
    }

    /// <summary>
    /// Method command with the ObjectMethod prototype. Its return type stays null from
    /// AnimationCommand.
    /// </summary>
    [System.Serializable()]
    public class AnimationJoinCommand : AnimationCommand
    {
        public override PrototypeType PrototypeType
        {
            get { return PrototypeType.ObjectMethod; }
        }

        protected AnimationJoinCommand(MELMEREN.SourceCode.UserData.XmlLoaderInfo info)
            : base(info)
        {
        }
        #region Public Members

        public AnimationJoinCommand()
        {
        }

        public override HelpResolverStrategy[] DynamicHelp
        {
            get { return new HelpResolverStrategy[] { new HelpResolverStrategyMethod("Join") }; }
        }

        /// <summary>
        /// One argument gives "{0}.Join()" with empty parentheses. Every other count, 0 included,
        /// gives "{0}.Join({1,})".
        /// </summary>
        public override string GetMethodCall(int argumentCount)
        {
            if (argumentCount == 1)
                return "{0}.Join()";
            else
                return "{0}.Join({1,})";
        }
        #endregion
    }

    /// <summary>
    /// Emits Stop on the object in the {0} slot, using the same one-argument rule as the other
    /// method commands.
    /// </summary>
    [System.Serializable()]
    public class AnimationStopCommand : AnimationCommand
    {
        public override PrototypeType PrototypeType
        {
            get { return PrototypeType.ObjectMethod; }
        }

        protected AnimationStopCommand(MELMEREN.SourceCode.UserData.XmlLoaderInfo info)
            : base(info)
        {
        }
        #region Public Members

        public AnimationStopCommand()
        {
        }

        public override HelpResolverStrategy[] DynamicHelp
        {
            get { return new HelpResolverStrategy[] { new HelpResolverStrategyMethod("Stop") }; }
        }

        /// <summary>
        /// 1 gives "{0}.Stop()". Any other count adds the {1,} argument list.
        /// </summary>
        public override string GetMethodCall(int argumentCount)
        {
            if (argumentCount == 1)
                return "{0}.Stop()";
            else
                return "{0}.Stop({1,})";
        }
        #endregion
    }

    /// <summary>
    /// The go icon emits and documents Start; nothing here is named Go. GetMethodCall and
    /// DynamicHelp must keep naming the same member.
    /// </summary>
    [System.Serializable()]
    public class AnimationGoCommand : AnimationCommand
    {
        public override PrototypeType PrototypeType
        {
            get { return PrototypeType.ObjectMethod; }
        }

        protected AnimationGoCommand(MELMEREN.SourceCode.UserData.XmlLoaderInfo info)
            : base(info)
        {
        }
        #region Public Members

        public AnimationGoCommand()
        {
        }

        public override HelpResolverStrategy[] DynamicHelp
        {
            get { return new HelpResolverStrategy[] { new HelpResolverStrategyMethod("Start") }; }
        }

        /// <summary>
        /// 1 gives "{0}.Start()". Any other count gives "{0}.Start({1,})".
        /// </summary>
        public override string GetMethodCall(int argumentCount)
        {
            if (argumentCount == 1)
                return "{0}.Start()";
            else
                return "{0}.Start({1,})";
        }
        #endregion
    }

    /// <summary>
    /// Emits Rewind. Like the other method commands, it has no return type.
    /// </summary>
    [System.Serializable()]
    public class AnimationRewindCommand : AnimationCommand
    {
        public override PrototypeType PrototypeType
        {
            get { return PrototypeType.ObjectMethod; }
        }

        /// <summary>
        /// 1 gives "{0}.Rewind()". Any other count, 0 included, gives "{0}.Rewind({1,})".
        /// </summary>
        public override string GetMethodCall(int argumentCount)
        {
            if (argumentCount == 1)
                return "{0}.Rewind()";
            else
                return "{0}.Rewind({1,})";
        }

        protected AnimationRewindCommand(MELMEREN.SourceCode.UserData.XmlLoaderInfo info)
            : base(info)
        {
        }
        #region Public Members

        public AnimationRewindCommand()
        {
        }

        public override HelpResolverStrategy[] DynamicHelp
        {
            get { return new HelpResolverStrategy[] { new HelpResolverStrategyMethod("Rewind") }; }
        }

        #endregion
    }
    
}
