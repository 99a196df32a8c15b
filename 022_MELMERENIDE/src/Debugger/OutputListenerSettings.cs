/*
 * Stores ten boolean flags, one per kind of debugger event, and exposes each through a matching
 * read/write property. Every flag starts true, so a new instance has all of them switched on until
 * a caller turns one off. The class holds only state: nothing in it reads the flags or acts on
 * them, and no property depends on another, so they can be set in any order.
 */
using System.Diagnostics;

namespace MELMEREN.IDE.Debugger
{
    /// <summary>
    /// OutputListenerSettings container class.
    /// </summary>
    public class OutputListenerSettings
    {
        #region Fields
        /// <summary>
        /// All ten field initializers are true, so an instance reports every kind as enabled until
        /// a caller clears one; a new flag added here must set its own default.
        /// </summary>
        private bool logMessage = true;
        private bool logExceptionUnhandled = true;
        private bool logLoadDebugDocument = true;
        private bool logThreadCreated = true;
        private bool logThreadExited = true;
        private bool logExitProcess = true;
        private bool logLoadAssembly = true;
        private bool logLoadModule = true;
        private bool logUnloadAssembly = true;
        private bool logUnloadModule = true;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Deliberately empty: the defaults come entirely from the field initializers above.
        /// </summary>
        public OutputListenerSettings()
        {
        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// The process-exit flag, read back exactly as last set.
        /// </summary>
        public bool LogExitProcess
        {
            get
            {
                return this.logExitProcess;
            }
            set
            {
                // The equality check only skips a redundant write; assigning true to a field
                // already true leaves it true, so the result is the same as an unconditional
                // store.
                if (value != this.logExitProcess)
                {
                    this.logExitProcess = value;
                }
            }
        }

        /// <summary>
        /// The message flag; like the others it has no side effect when changed.
        /// </summary>
        public bool LogMessage
        {
            get
            {
                return this.logMessage;
            }
            set
            {
                if (value != this.logMessage)
                {
                    this.logMessage = value;
                }
            }
        }

        /// <summary>
        /// The unhandled-exception flag, true by default.
        /// </summary>
        public bool LogExceptionUnhandled
        {
            get
            {
                return this.logExceptionUnhandled;
            }
            set
            {
                if (value != this.logExceptionUnhandled)
                {
                    this.logExceptionUnhandled = value;
                }
            }
        }

        /// <summary>
        /// The debug-document-load flag, true by default.
        /// </summary>
        public bool LogLoadDebugDocument
        {
            get
            {
                return this.logLoadDebugDocument;
            }
            set
            {
                if (value != this.logLoadDebugDocument)
                {
                    this.logLoadDebugDocument = value;
                }
            }
        }

        /// <summary>
        /// The thread-created flag; it is independent of LogThreadExited, so either can be on
        /// alone.
        /// </summary>
        public bool LogThreadCreated
        {
            get
            {
                return this.logThreadCreated;
            }
            set
            {
                if (value != this.logThreadCreated)
                {
                    this.logThreadCreated = value;
                }
            }
        }

        /// <summary>
        /// The assembly-load flag; it is stored separately from LogUnloadAssembly.
        /// </summary>
        public bool LogLoadAssembly
        {
            get
            {
                return this.logLoadAssembly;
            }
            set
            {
                if (value != this.logLoadAssembly)
                {
                    this.logLoadAssembly = value;
                }
            }
        }

        /// <summary>
        /// The assembly-unload flag, true by default.
        /// </summary>
        public bool LogUnloadAssembly
        {
            get
            {
                return this.logUnloadAssembly;
            }
            set
            {
                if (value != this.logUnloadAssembly)
                {
                    this.logUnloadAssembly = value;
                }
            }
        }

        /// <summary>
        /// The module-load flag; it is stored separately from LogUnloadModule.
        /// </summary>
        public bool LogLoadModule
        {
            get
            {
                return this.logLoadModule;
            }
            set
            {
                if (value != this.logLoadModule)
                {
                    this.logLoadModule = value;
                }
            }
        }
        /// <summary>
        /// The module-unload flag, true by default.
        /// </summary>
        public bool LogUnloadModule
        {
            get
            {
                return this.logUnloadModule;
            }
            set
            {
                if (value != this.logUnloadModule)
                {
                    this.logUnloadModule = value;
                }
            }
        }
        /// <summary>
        /// The thread-exited flag, true by default.
        /// </summary>
        public bool LogThreadExited
        {
            get
            {
                return this.logThreadExited;
            }
            set
            {
                if (value != this.logThreadExited)
                {
                    this.logThreadExited = value;
                }
            }
        }
        #endregion Properties
    }
}
