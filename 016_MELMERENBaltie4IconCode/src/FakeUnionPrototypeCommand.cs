using System;
using System.Globalization;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
    /*!
     * \brief Represents a command that contains commands provided by fake union prototypes.
     * 
     * In Icon Code, the command that represents a fake union is \link FakeUnionCommand. This class provides additional
     * support to extensions. It provides support to define new syntax (new <see cref="IconCommand">IconCommand</see> classes)
     * using XML. For more information see \ref PG_ICONCODE_DESCRIPTION.
     *************************************************************************************************/
    public class FakeUnionPrototypeCommand : FakeUnionCommand
    {
        /// <summary>
        /// Shared with clones and compared by reference in Matchs, so two commands match only if
        /// they come from the same prototype instance.
        /// </summary>
        private IconPrototypeManager.FakeUnionPrototype prototype;

        /*!
         * \brief Gets the fake union prototype that creates this instance.
         * 
         * The prototype can be accessed by \link IconPrototypeManager.GetFakeUnionPrototype.
         * 
         * \return Fake union prototype that created this instance.
         *************************************************************************************************/
        public IconPrototypeManager.FakeUnionPrototype Prototype
        {
            get
            {
                return prototype;
            }
        }

        #region Constructors

        //Protected constructors

        protected FakeUnionPrototypeCommand()
        {
        }
        /*!
         * \internal UNTYPED
         * 
         * Creates a \name FakeUnionPrototypeCommand instance with subcommands by the specified fake union prototype.
         * \param prototype The specified fake union prototype.
         * \exception System.ArgumentNullException \c prototype is \c null.
         *************************************************************************************************/
        public FakeUnionPrototypeCommand(IconPrototypeManager.FakeUnionPrototype prototype)
            : base(prototype == null ? null : prototype.Commands)
        {
            // The base constructor has already run with null commands by this point. This check
            // still rejects a null prototype before it is stored.
            if (prototype == null)
            {
                throw new ArgumentNullException("prototype");
            }
            this.prototype = prototype;
        }

        public override IconCommand Clone()
        {
            // The base clone does not carry the prototype. It is copied here, and SetTypes
            // rebuilds the subcommand types from the prototype's commands.
            FakeUnionPrototypeCommand result = (FakeUnionPrototypeCommand)base.Clone();
            result.prototype = prototype;
            result.SetTypes(prototype.Commands);
            return result;
        }


        /*!
         * \brief Indicates whether this instance matchs the specified icon command.
         * \param iconCommand A icon command the value instance is compared to.
         * \param settings A set of options.
         * \return \c true if this instance matchs the specified command.
         *************************************************************************************************/
        public override bool Matchs(IconCommand iconCommand, IconCommandMatchSettings settings)
        {
            if (!base.Matchs(iconCommand, settings))
            {
                return false;
            }
            // The cast relies on base.Matchs returning true only for a FakeUnionPrototypeCommand.
            return prototype == ((FakeUnionPrototypeCommand)iconCommand).prototype;
        }

        #region Load Save

        protected FakeUnionPrototypeCommand(MELMEREN.SourceCode.UserData.XmlLoaderInfo info)
            : base(info)
        {
            // The XML element's local name is used as the prototype key. Loading fails if no
            // prototype with that name is registered.
            prototype = IconPrototypeManager.GetFakeUnionPrototype(info.LocalName);
            if (prototype == null)
            {
                throw new ApplicationException(
                    String.Format(CultureInfo.InvariantCulture, "Cannot locate fake union prototype '{0}'.", info.LocalName));
            }
            SetTypes(prototype.Commands);
        }

        #endregion

        #endregion

        #region Overrides

        protected override String ToolTipBaseKey
        {
            get
            {
                // Falls back to the base key when there is no prototype, as after the protected
                // parameterless constructor, or when the prototype has no tooltip.
                if (prototype != null && prototype.ToolTip != null)
                {
                    return prototype.ToolTip;
                }
                return base.ToolTipBaseKey;
            }
        }

        public override String GetName()
        {
            if (prototype != null && prototype.PrototypeName != null)
            {
                return prototype.PrototypeName;
            }
            return base.GetName();
        }

        #endregion
    }
}
