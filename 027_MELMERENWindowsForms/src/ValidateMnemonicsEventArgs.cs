/*
 * Carries an item index and its mnemonic text to handlers, which report through Matchs whether the
 * item matches. Matchs starts false, so an event no handler answers means no match.
 */
using System;

namespace MELMEREN.Windows.Forms
{
    public class ValidateMnemonicsEventArgs : EventArgs
    {
        #region Fields

        private readonly int index;
        private bool matchs;
        private string mnemonics;

        #endregion Fields

        #region Properties

        public int Index
        {
            get
            {
                return index;
            }
        }

        public bool Matchs
        {
            get
            {
                return matchs;
            }
            set
            {
                matchs = value;
            }
        }

        public string Mnemonics
        {
            get
            {
                return mnemonics;
            }
        }

        #endregion Properties

        #region Constructors

        public ValidateMnemonicsEventArgs(int index, string mnemonics)
        {
            // A negative index or null text is refused, but empty text is allowed.
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            if (mnemonics == null)
            {
                throw new ArgumentNullException("mnemonics");
            }
            this.index = index;
            this.mnemonics = mnemonics;
        }

        #endregion Constructors
    }
}
