namespace MELMEREN.Baltie4.IconCode
{
    using System;
    using System.Collections;

    using MELMEREN.SourceCode;

    /// <summary>
    /// Holds code-generation state for one icon collection: two positions in its command chain,
    /// named attributes, and named handlers grouped by event name.
    /// </summary>
    public sealed class IconCodeContext
    {
        #region Constants

        public const string MethodHeadersEvent = "MethodHeaders";

        public const string DefineFieldsEvent = "DefineFields";

        public const string ClassInitializeEvent = "ClassInitialize";

        #endregion

        #region Fields

        private IconCollection collection;

        private IconCommand temporaryCommand;

        private IconCommand currentCommand;

        private Hashtable attributes = new Hashtable();

        private Hashtable events = new Hashtable();

        private CheckAbortCallback checkAbortCallback;
        
        #endregion

        #region Properties

        public void CheckAbort()
        {
            // Abort is signalled by throwing, so a long run stops wherever CheckAbort is called,
            // with no return value to test. A missing callback means the run is never aborted.
            if (checkAbortCallback != null && checkAbortCallback())
                throw new System.Threading.ThreadStateException();
        }

        public object GetAttribute(string name)
        {
            // Returns null for an unknown name, so an unknown name and a stored null look the
            // same.
            return attributes[name];
        }

        public void SetAttribute(string name, object value)
        {
            attributes[name] = value;
        }

        #endregion

        #region Constructors

        public IconCodeContext(IconCollection collection) :
            this(collection, null)
        {
        }

        public IconCodeContext(IconCollection collection, CheckAbortCallback callback)
        {
            this.checkAbortCallback = callback;
            if (collection == null)
                throw new ArgumentNullException("collection");

            this.collection = collection;
            // Both positions start at the first command. If the collection has no first command,
            // Current is null from the start.
            this.currentCommand = this.collection.FirstCommand;
            this.temporaryCommand = this.collection.FirstCommand;
        }

        #endregion

        #region Nested struct CallbackProvider

        /// <summary>
        /// Pairs a callback with the extra argument passed back when the event is raised. The
        /// constructor rejects a null callback, so every stored entry has one.
        /// </summary>
        private struct CallbackProvider
        {
            #region Fields

            private object obj;

            private GenerateCodeCallback callback;

            #endregion

            #region Properties

            public object Argument
            {
                get { return obj; }
            }

            public GenerateCodeCallback Callback
            {
                get { return callback; }
            }

            #endregion

            #region Constructors

            public CallbackProvider(GenerateCodeCallback callback, object obj)
            {
                if (callback == null)
                    throw new ArgumentNullException("callback");

                this.callback = callback;
                this.obj = obj;
            }

            #endregion
        }

        #endregion

        #region Steps

        /// <summary>
        /// Gets an icon command which described code to be generated.
        /// </summary>
        public IconCommand Current
        {
            // Returns the lookahead position, not currentCommand. StepIn moves this value on its
            // own.
            get { return temporaryCommand; }
        }

        /// <summary>
        /// Moves context to the next icon command.
        /// </summary>
        /// <returns>True if there is a current command; false if context has passed the last command.</returns>
        public bool StepIn()
        {
            // Only the lookahead moves, and currentCommand stays where it was. Once the lookahead
            // is null it stays null and this returns false.
            if (temporaryCommand != null)
                temporaryCommand = temporaryCommand.FollowingCommand;

            return Current != null;
        }

        /// <summary>
        /// Resets pointer of the context back to the last command loaded.
        /// </summary>
        public void ResetSteps()
        {
            // Copies currentCommand into the lookahead, so both positions point at the same
            // command again.
            temporaryCommand = currentCommand;
        }

        public void GenerateCurrent(GeneratorWriter writer)
        {
        }

        #endregion

        #region Events

        /// <summary>
        /// Registers global event having only name of the handler.
        /// </summary>
        /// <param name="eventName">Name of the event.</param>
        /// <param name="name">Name of the handler.</param>
        /// <param name="callback">The callback of this handler.</param>
        /// <returns>True if the handler was registered; false if it already exists.</returns>
        public bool RegisterEvent(string eventName, string name, GenerateCodeCallback callback)
        {
            return RegisterEvent(eventName, name, callback, null);
        }

        /// <summary>
        /// Registers global event having name of the handler and additional argument specified when handler is raised.
        /// </summary>
        /// <param name="eventName">Name of the event.</param>
        /// <param name="name">Name of the handler.</param>
        /// <param name="callback">The callback of this handler.</param>
        /// <param name="obj">An additional argument of the handler.</param>
        /// <returns>True if the handler was registered; false if it already exists.</returns>
        public bool RegisterEvent(string eventName, string name, GenerateCodeCallback callback, object obj)
        {
            // Each event's table is created on first registration. It is kept even if that
            // registration then throws for a null callback.
            Hashtable eventList = events[eventName] as Hashtable;
            if (eventList == null)
            {
                eventList = new Hashtable();
                events[eventName] = eventList;
            }

            // A name that is already registered is left as it is and returns false, without
            // checking its callback. Each name counts once per event. Entries are boxed structs
            // and never null, so "== null" means absent. Hashtable throws for a null key, so a
            // null name or event name is rejected.
            bool registered = eventList[name] == null;
            if (registered)
            {
                if (callback == null)
                    throw new ArgumentNullException("callback");

                eventList[name] = new CallbackProvider(callback, obj);
            }
            return registered;
        }

        /// <summary>
        /// Registers the class initializer.<br />
        /// An additional argument of the callback could be specified.
        /// </summary>
        /// <param name="name">Name of a handler.</param>
        /// <param name="callback">The callback to be executed when event is raised.</param>
        /// <param name="obj">An additional argument of the callback.</param>
        /// <returns>True if the handler was registered; false if it already exists.</returns>
        public bool RegisterClassInitialize(string name, GenerateCodeCallback callback, object obj)
        {
            return RegisterEvent(ClassInitializeEvent, name, callback, obj);
        }

        /// <summary>
        /// Registers the class initializer.
        /// </summary>
        /// <param name="name">Name of a handler.</param>
        /// <param name="callback">The callback to be executed when event is raised. It generates additional code of class initializer.</param>
        /// <returns>True if the handler was registered; false if it already exists.</returns>
        public bool RegisterClassInitialize(string name, GenerateCodeCallback callback)
        {
            return RegisterEvent(ClassInitializeEvent, name, callback);
        }

        /// <summary>
        /// Registers the method header.<br />
        /// An additional argument of the callback could be specified.
        /// </summary>
        /// <param name="name">Name of a handler.</param>
        /// <param name="callback">The callback to be executed when event is raised. It generates additional headers of methods like properties, methods, etc.</param>
        /// <param name="obj">An additional argument of the callback.</param>
        /// <returns>True if the handler was registered; false if it already exists.</returns>
        public bool RegisterMethodHeader(string name, GenerateCodeCallback callback, object obj)
        {
            return RegisterEvent(MethodHeadersEvent, name, callback, obj);
        }

        /// <summary>
        /// Registers the method header.
        /// </summary>
        /// <param name="name">Name of a handler.</param>
        /// <param name="callback">The callback to be executed when event is raised. It generates additional headers of methods like properties, methods, etc.</param>
        /// <returns>True if the handler was registered; false if it already exists.</returns>
        public bool RegisterMethodHeader(string name, GenerateCodeCallback callback)
        {
            return RegisterEvent(MethodHeadersEvent, name, callback);
        }

        /// <summary>
        /// Registers the field.<br />
        /// An additional argument of the callback could be specified.
        /// </summary>
        /// <param name="name">Name of a handler.</param>
        /// <param name="callback">The callback to be executed when event is raised.</param>
        /// <param name="obj">An additional argument of the callback.</param>
        /// <returns>True if the handler was registered; false if it already exists.</returns>
        public bool RegisterField(string name, GenerateCodeCallback callback, object obj)
        {
            return RegisterEvent(DefineFieldsEvent, name, callback, obj);
        }

        /// <summary>
        /// Registers the field.
        /// </summary>
        /// <param name="name">Name of a handler.</param>
        /// <param name="callback">The callback to be executed when event is raised. It generates field definitions.</param>
        /// <returns>True if the handler was registered; false if it already exists.</returns>
        public bool RegisterField(string name, GenerateCodeCallback callback)
        {
            return RegisterEvent(DefineFieldsEvent, name, callback);
        }

        /// <summary>
        /// Raises an event specified.
        /// </summary>
        /// <param name="eventName">Name of the event.</param>
        /// <param name="writer">Target writer of code generating.</param>
        public void RaiseEvent(string eventName, GeneratorWriter writer)
        {
            Hashtable eventList = events[eventName] as Hashtable;
            if (eventList != null)
            {
                // Hashtable order is not registration order, so handlers run in no fixed sequence.
                // A handler that registers into the same event while it is being raised changes
                // the table during enumeration, and the enumerator then throws.
                foreach (DictionaryEntry item in eventList)
                {
                    CallbackProvider callback = (CallbackProvider)item.Value;
                    // Each handler gets a fresh args object carrying this context, the shared
                    // writer and its own stored argument.
                    callback.Callback(new GenerateCodeCallbackArgs(this, writer, callback.Argument));
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="DefineFieldsEvent" /> event.
        /// </summary>
        /// <param name="writer">Target writer of code generating.</param>
        public void RaiseDefineFieldsEvent(GeneratorWriter writer)
        {
            RaiseEvent(DefineFieldsEvent, writer);
        }

        /// <summary>
        /// Raises the <see cref="MethodHeadersEvent" /> event.
        /// </summary>
        /// <param name="writer">Target writer of code generating.</param>
        public void RaiseMethodHeadersEvent(GeneratorWriter writer)
        {
            RaiseEvent(MethodHeadersEvent, writer);
        }

        /// <summary>
        /// Raises the <see cref="ClassInitializeEvent" /> event.
        /// </summary>
        /// <param name="writer">Target writer of code generating.</param>
        public void RaiseClassInitializeEvent(GeneratorWriter writer)
        {
            RaiseEvent(ClassInitializeEvent, writer);
        }

        #endregion

        #region Moving operations

        /// <summary>
        /// Moves context to the specific command.
        /// </summary>
        /// <param name="command">Command to whom context should move.</param>
        public void MoveTo(IconCommand command)
        {
            // Only commands of this context's collection are accepted. Any other command throws.
            if (command.IconCode.Icons != collection)
                throw new ArgumentOutOfRangeException();

            // Both positions are set, so any lookahead made through StepIn is dropped.
            temporaryCommand = currentCommand = command;
        }

        /// <summary>
        /// Moves context to the next command.
        /// </summary>
        /// <returns>True if there is a current command after the move; false if context has passed the last command.</returns>
        public bool MoveNext()
        {
            // Both positions move one step each. If StepIn has moved them apart, they stay the
            // same number of commands apart, and a null position stays null.
            if (currentCommand != null)
                currentCommand = currentCommand.FollowingCommand;
            if (temporaryCommand != null)
                temporaryCommand = temporaryCommand.FollowingCommand;

            // The result follows the lookahead. For example, after one StepIn from the first
            // command, the lookahead is two commands in after a MoveNext while currentCommand is
            // one in.
            return Current != null;
        }

        #endregion
    }
}
