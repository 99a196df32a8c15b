using System;

namespace MELMEREN.Baltie4.IconCode
{
    /*!
     * \brief Represents language constructions.
     *************************************************************************************************/
    [Serializable]
    public class LanguageConstructionCommand : FakeUnionCommand
    {
        // Protected constructors
        protected LanguageConstructionCommand() : this(String.Empty)
        {
        }
        /*!
         * \brief Creates a \name LanguageConstructionCommand with the specified value.
         *************************************************************************************************/
        public LanguageConstructionCommand(String value)
            : base(value)
        {
        }
    }
}
