using System;
using System.Security.Permissions;


namespace MELMEREN.Windows.Forms
{

    /// <summary>
    /// Provides data for the <see cref="ValidatePath.ValidateFailed"/> event.
    /// </summary>
    public class ValidateFailedEventArgs : EventArgs
    {
        #region Private Member Variables

        /// <summary>
        /// Stored exactly as supplied, with no null or format check.
        /// </summary>
        private string invalidText;
        /// <summary>
        /// Starts false and changes only when a handler sets it.
        /// </summary>
        private bool dismissDialog;

        #endregion

        #region Construction

        /// <summary>
        /// Constructs a new EventArgs object with supplied parameters
        /// </summary>
        /// <param name="invalidText"> Text failed supplied in most recent call to <see cref="ValidatePath.Validate"/> </param>
        internal ValidateFailedEventArgs( string invalidText )
        {
            // Internal, so only code in this assembly can raise the event with a given text.
            this.invalidText = invalidText;
        }

        #endregion

        #region Exposed Interfaces

        /// <summary>
        /// Access to text that failed validation in most recent call to <see cref="ValidatePath.Validate"/>
        /// </summary>
        /// <value> String </value>
        public string InvalidText { get { return invalidText; } }

        /// <summary>
        /// Access to whether validate failed dialog box should be dismissed, client can set this value appropriately to cancel or continue.
        /// </summary>
        /// <value> bool </value>
        public bool DismissDialog { get { return dismissDialog; } set{ dismissDialog = value; } }

        #endregion
    };
}
