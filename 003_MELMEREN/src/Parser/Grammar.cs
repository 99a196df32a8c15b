namespace MELMEREN.Parser
{
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

/// <summary>
/// Provides access to grammar rule objects.
/// </summary>
public class Grammar {
    /// <summary>
    /// Represents an array of symbols of the grammar.
    /// </summary>
    internal Symbol[] symbols;

    /// <summary>
    /// Represents the class of a symbol loaded from the grammar table.
    /// </summary>
    internal class TableSymbol : Symbol {
        /// <summary>
        /// Represents unique number of the symbol.
        /// </summary>
        private readonly int symbolConstant;

        /// <summary>
        /// Represents the name of the symbol.
        /// </summary>
        private readonly string name;

        /// <summary>
        /// Represents the type of the symbol.
        /// </summary>
        private readonly SymbolType type;

        /// <summary>
        /// Initializes an instance.
        /// </summary>
        public TableSymbol(int symbolConstant, string name, SymbolType type) {
            // symbolConstant is the position in the grammar's symbol list; LRState uses it as an
            // array index.
            this.symbolConstant = symbolConstant;
            this.name = name;
            this.type = type;
        }

        /// <summary>
        /// Represents the name of the symbol.
        /// </summary>
        public override string Name {
            get {
                return name;
            }
        }

        /// <summary>
        /// Represents the type of the symbol.
        /// </summary>
        public override SymbolType Type {
            get {
                return type;
            }
        }

        /// <summary>
        /// Returns the hash code of the object.
        /// </summary>
        /// <returns>A 32-bit signed integer hash code.</returns>
        public override int GetHashCode() {
            // Only GetHashCode is overridden here; Symbol equality comes from the base class.
            return symbolConstant.GetHashCode();
        }

        /// <summary>
        /// Represents an unique integer number.
        /// </summary>
        internal override int SymbolConstant {
            get {
                return symbolConstant;
            }
        }
    }

    /// <summary>
    /// Represents an initial DFA state.
    /// </summary>
    internal FAState initDfaState;

    /// <summary>
    /// Represents an initial LR state.
    /// </summary>
    internal LRState initLrState;

    /// <summary>
    /// Represents a hash table of user selected LR states.
    /// </summary>
    internal Dictionary<int, LRState> selectedLrStates;

    /// <summary>
    /// Represents a hash table of LR states and corresponding integer numbers.
    /// </summary>
    internal Dictionary<LRState, int> lrStateMarks;

    /// <summary>
    /// Represents a hash table of LR state and its corresponding error message code.
    /// </summary>
    internal Dictionary<LRState, ErrorMessageSet> errorMessageCodes;

    /// <summary>
    /// Represents the class for an error message code set.
    /// </summary>
    internal class ErrorMessageSet {
        /// <summary>
        /// Represents default error message code.
        /// </summary>
        internal int defaultErrorCode;

        /// <summary>
        /// Represents a list of specific error message codes.
        /// </summary>
        internal Hashtable specificErrorCodes;

        /// <summary>
        /// Initializes an instance.
        /// </summary>
        public ErrorMessageSet() {
            // -1 means no default code; AddErrorCode uses it to detect a second assignment.
            defaultErrorCode = -1;
        }

        /// <summary>
        /// Gets corresponding error message code for the lookahead symbol or -1.
        /// </summary>
        public int this[Symbol lookaheadSymbol] {
            get {
                if(lookaheadSymbol != null && specificErrorCodes != null) {
                    object errorCodeObj = specificErrorCodes[lookaheadSymbol];
                    // A symbol with no entry reads back as null and falls through to the default
                    // code.
                    if(errorCodeObj is int) {
                        return (int) errorCodeObj;
                    }
                }

                return defaultErrorCode;
            }
        }

        /// <summary>
        /// Adds error message code.
        /// </summary>
        public void AddErrorCode(Symbol lookaheadSymbol, int errorCode) {
            // Negative codes are ignored silently; the loader maps the stored value 65535 to -1
            // before it gets here.
            if(errorCode >= 0) {
                if(lookaheadSymbol != null) {
                    if(specificErrorCodes == null) {
                        specificErrorCodes = new Hashtable();
                    }

                    // A second code for the same lookahead is an error, not an overwrite.
                    if(specificErrorCodes.ContainsKey(lookaheadSymbol)) {
                        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The error code already assigned (current error code {0}).", specificErrorCodes[lookaheadSymbol]));
                    }

                    specificErrorCodes.Add(lookaheadSymbol, errorCode);
                }
                else {
                    if(defaultErrorCode >= 0) {
                        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The error code already assigned (current error code {0}).", defaultErrorCode));
                    }

                    defaultErrorCode = errorCode;
                }
            }
        }
    }

    /// <summary>
    /// Represents the class for loader of the grammar table.
    /// </summary>
    private class GrammarLoader {
        /// <summary>
        /// Represents a string list of the grammar table.
        /// </summary>
        private FastArray<string> stringList;

        /// <summary>
        /// Represents a symbol list of the grammar table.
        /// </summary>
        private FastArray<TableSymbol> symbolList;

        /// <summary>
        /// Represents FA state list of the grammar table.
        /// </summary>
        private FastArray<object> faStateList;

        /// <summary>
        /// Represents FA edge list of the grammar table.
        /// </summary>
        private FastArray<object> faEdgeList;

        /// <summary>
        /// Represents LR state list of the grammar table.
        /// </summary>
        private FastArray<object> lrStateList;

        /// <summary>
        /// Represents LR action list of the grammar table.
        /// </summary>
        private FastArray<object> lrActionList;

        /// <summary>
        /// Represents a rule list of the grammar table.
        /// </summary>
        private FastArray<Rule> ruleList;

        /// <summary>
        /// Represents a table of user selected LR state inside the grammar table.
        /// </summary>
        private FastArray<ushort[]> selectedLRStateList;

        /// <summary>
        /// Represents a mark table of the LR state.
        /// </summary>
        private object[] lrStateMarks;

        /// <summary>
        /// Represents a code table of the error message.
        /// </summary>
        private object[] errorMessageCodes;

        /// <summary>
        /// Represents the class for LR state list holder while loading.
        /// </summary>
        private class LRStateListHolder {
            public Symbol Symbol;
            public ushort Index;

            public LRStateListHolder(Symbol symbol, ushort index) {
                this.Symbol = symbol;
                this.Index = index;
            }
        }

        /// <summary>
        /// Initializes an instance.
        /// </summary>
        public GrammarLoader() {
            stringList = new FastArray<string>(256);
            symbolList = new FastArray<TableSymbol>(256);
            faStateList = new FastArray<object>(1024);
            faEdgeList = new FastArray<object>(1024);
            lrStateList = new FastArray<object>(1024);
            lrActionList = new FastArray<object>(1024);
            ruleList = new FastArray<Rule>(256);
            selectedLRStateList = new FastArray<ushort[]>();
        }

        /// <summary>
        /// Loads the grammar table from the reader.
        /// </summary>
        public void Load(BinaryReader reader) {
            // The order must match the stream layout exactly: each section assumes the one before
            // it has been read, and rules and states refer to symbols by index.
            LoadStrings(reader);
            LoadSymbols(reader);
            LoadRules(reader);
            LoadFAEdges(reader);
            LoadFAStates(reader);
            LoadLRActions(reader);
            LoadLRStates(reader);
            LoadSelectedLRStates(reader);
            LoadLRStateMarks(reader);
            LoadErrorMessageCodes(reader);
        }

        /// <summary>
        /// Builds the grammar objects.
        /// </summary>
        public Grammar Build() {
            // Build can run only once: it clears and releases the loader's lists at the end.
            Grammar intoGrammar = new Grammar(symbolList.ToArray());

            // Resolves DFA state 0 and, recursively, every state it can reach; unreachable states
            // stay unresolved.
            intoGrammar.initDfaState = GetDfaState(0);
            // LR states must be built before GetLrState(0) returns an LRState and not a raw entry.
            BuildLRStates();
            intoGrammar.initLrState = GetLrState(0);

            AddSelectedLRStates(intoGrammar);
            AddLRStateMarks(intoGrammar);
            AddErrorMessageCodes(intoGrammar);

            intoGrammar.FinishCreate();

            lrActionList.Clear(true);
            lrStateList.Clear(true);
            ruleList.Clear(true);
            symbolList.Clear(true);

            ruleList = null;
            faEdgeList.Clear(true);
            faStateList.Clear(true);
            faEdgeList = null;
            faStateList = null;
            symbolList = null;

            lrActionList = null;
            lrStateList = null;
            lrStateMarks = null;

            return intoGrammar;
        }

        /// <summary>
        /// Gets an LR state object from the index.
        /// </summary>
        public LRState GetLRState(int index) {
            if(index < 0 || index >= lrStateList.Count) {
                throw new ArgumentException("There is no LR state for the index specified.");
            }

            return (LRState) lrStateList[index];
        }

        /// <summary>
        /// Loads string table from the reader.
        /// </summary>
        private void LoadStrings(BinaryReader reader) {
            string s;
            // An empty string ends the table, so the table itself can never contain one.
            // BinaryReader reads a length-prefixed UTF-8 string.
            while((s = reader.ReadString()).Length > 0) {
                stringList.Add(s);
            }
        }

        /// <summary>
        /// Gets a string from an index.
        /// </summary>
        private string GetString(int index) {
            // A negative index stands for the empty string; ReadInt16 in LoadFAEdges can produce
            // one.
            return (index >= 0) ? stringList[index] : "";
        }

        /// <summary>
        /// Loads symbol list from the reader.
        /// </summary>
        private void LoadSymbols(BinaryReader reader) {
            int count = reader.ReadUInt16();
            while(count-- > 0) {
                string name = GetString(reader.ReadUInt16());
                // Each symbol's constant is its position in the list, starting at 0.
                symbolList.Add(new TableSymbol(symbolList.Count, name, (SymbolType) reader.ReadByte()));
            }
        }

        /// <summary>
        /// Loads rule list from the reader.
        /// </summary>
        private void LoadRules(BinaryReader reader) {
            int count = reader.ReadUInt16();
            while(count-- > 0) {
                ushort extra = reader.ReadUInt16();
                Symbol nonTerminal = symbolList[reader.ReadUInt16()];
                // C# evaluates arguments left to right, so extra is read first, then the
                // nonterminal, then the last ushort. The field order comes from the stream.
                ruleList.Add(new Rule(nonTerminal, extra, reader.ReadUInt16()));
            }
        }

        /// <summary>
        /// Loads DFA edges from the reader.
        /// </summary>
        private void LoadFAEdges(BinaryReader reader) {
            int count = reader.ReadUInt16();
            while(count-- > 0) {
                // Signed read so that -1 becomes the empty string and gives an edge with no
                // characters.
                string characters = GetString(reader.ReadInt16());
                faEdgeList.Add(
                    new object[] {
                        characters,
                        reader.ReadUInt16(),
                    });
            }
        }

        /// <summary>
        /// Loads DFA states from the reader.
        /// </summary>
        private void LoadFAStates(BinaryReader reader) {
            int count = reader.ReadUInt16();
            while(count-- > 0) {
                // A negative accepting index means the state accepts no symbol.
                short accepting = reader.ReadInt16();
                ushort edgeCount = reader.ReadUInt16();
                ushort[] edges = new ushort[edgeCount];
                for(int i = 0; i < edgeCount; i++) {
                    edges[i] = reader.ReadUInt16();
                }

                faStateList.Add(
                    new object[] {
                        (accepting >= 0) ? symbolList[accepting] : null,
                        edges,
                });
            }
        }

        /// <summary>
        /// Loads LR actions from the reader.
        /// </summary>
        private void LoadLRActions(BinaryReader reader) {
            int count = reader.ReadUInt16();
            while(count-- > 0) {
                Action action = (Action) reader.ReadByte();
                ushort index = 0;
                // Only shift, reduce and goto carry an operand; any other kind occupies just its
                // action byte.
                switch(action) {
                case Action.Shift:
                case Action.Reduce:
                case Action.Goto:
                    index = reader.ReadUInt16();
                    break;
                }

                lrActionList.Add(new object[] {
                    action,
                    index,
                });
            }
        }

        /// <summary>
        /// Loads LR states from the reader.
        /// </summary>
        private void LoadLRStates(BinaryReader reader) {
            int count = reader.ReadUInt16();
            byte[] buffer = null;
            while(count-- > 0) {
                int n = reader.ReadUInt16();
                // Each entry is two ushorts, 4 bytes. The buffer grows to twice the size needed,
                // so nearby larger states reuse it: n = 10 allocates 80 bytes.
                if(buffer == null || buffer.Length < n * sizeof(ushort) * 2) {
                    buffer = new byte[n * sizeof(ushort) * 2 * 2];
                }

                // Read may return fewer bytes than requested, so it is repeated until all entries
                // are filled.
                int total = n * sizeof(ushort) * 2;
                for(int read = 0; read < total; ) {
                    int got = reader.Read(buffer, read, total - read);
                    if(got <= 0) {
                        throw new EndOfStreamException();
                    }

                    read += got;
                }
                LRStateListHolder[] list = new LRStateListHolder[n];
                for(int i = 0; i < n; i++) {
                    // Decoded little-endian, the same byte order BinaryReader uses.
                    ushort symbol = (ushort) (buffer[i * 4] | (buffer[i * 4 + 1] << 8));
                    ushort index = (ushort) (buffer[i * 4 + 2] | (buffer[i * 4 + 3] << 8));
                    list[i] = new LRStateListHolder(symbolList[symbol], index);
                }

                lrStateList.Add(list);
            }
        }

        /// <summary>
        /// Loads LR state selections from the reader.
        /// </summary>
        private void LoadSelectedLRStates(BinaryReader reader) {
            int count = reader.ReadUInt16();
            while(count-- > 0) {
                ushort index = reader.ReadUInt16();
                // Stored as {key, state index}; AddSelectedLRStates reads them in that order.
                selectedLRStateList.Add(
                    new ushort[] {
                        index,
                        reader.ReadUInt16(),
                });
            }
        }

        /// <summary>
        /// Loads LR state marks from the reader.
        /// </summary>
        private void LoadLRStateMarks(BinaryReader reader) {
            int count = reader.ReadUInt16();
            lrStateMarks = new object[count];
            for(int i = 0; i < count; i++) {
                ushort index = reader.ReadUInt16();
                lrStateMarks[i] = new ushort[] {
                    index,
                    reader.ReadUInt16(),
                };
            }
        }

        /// <summary>
        /// Loads error message codes from the reader.
        /// </summary>
        private void LoadErrorMessageCodes(BinaryReader reader) {
            int count = reader.ReadUInt16();
            errorMessageCodes = new object[count];
            for(int i = 0; i < count; i++) {
                ushort stateIndex = reader.ReadUInt16();
                ushort errorCode = reader.ReadUInt16();

                int extraLength = reader.ReadUInt16();
                // Layout: [state, default code, then symbol and code pairs]. For example 2 extras
                // give 2 + 4 = 6 slots.
                object[] array = new object[2 + extraLength * 2];
                array[0] = stateIndex;
                array[1] = errorCode;
                for(int j = 2; extraLength-- > 0; ) {
                    array[j++] = reader.ReadUInt16();
                    array[j++] = reader.ReadUInt16();
                }

                errorMessageCodes[i] = array;
            }
        }

        /// <summary>
        /// Gets an DFA state from the index in the loaded lists.
        /// </summary>
        private FAState GetDfaState(int index) {
            object obj = faStateList[index];
            FAState state = obj as FAState;
            if(state != null) {
                return state;
            }

            object[] entry = (object[]) obj;
            ushort[] edgeTable = (ushort[]) entry[1];
            FAEdge[] edges = new FAEdge[edgeTable.Length];
            // The state is stored before its edges are resolved, so a cycle back to it finds the
            // FAState and does not recurse forever.
            faStateList[index] = state = new FAState((Symbol) entry[0], edges);
            for(int i = 0; i < edgeTable.Length; i++) {
                edges[i] = GetDfaEdge(edgeTable[i]);
            }

            return state;
        }

        /// <summary>
        /// Gets an DFA edge from the index in the loaded lists.
        /// </summary>
        private FAEdge GetDfaEdge(int index) {
            object obj = faEdgeList[index];
            FAEdge edge = obj as FAEdge;
            if(edge != null) {
                return edge;
            }

            object[] entry = (object[]) obj;
            // The edge is cached only after its target resolves, but the target state is already
            // stored, so cycles end there.
            faEdgeList[index] = edge = new FAEdge((string) entry[0], GetDfaState((ushort) entry[1]));
            return edge;
        }

        /// <summary>
        /// Builds LR states.
        /// </summary>
        private void BuildLRStates() {
            // replaces objects array.
            FastArray<object> objectLrStateList = new FastArray<object>(lrStateList.Count);
            for(int i = 0, n = lrStateList.Count; i < n; i++) {
                // Every LRState object exists before any action is resolved, so shift and goto
                // actions can point at states not yet filled.
                objectLrStateList.Add(new LRState());
            }

            // swaps buffers.
            FastArray<object> cachedLrStateList = lrStateList;
            lrStateList = objectLrStateList;
            
            // One builder sized by the symbol count serves all states; Clear resets it for each
            // one.
            LRState.LRStateBuilder builder = new LRState.LRStateBuilder(symbolList.Count);
            for(int i = 0, n = lrStateList.Count; i < n; i++) {
                LRStateListHolder[] list = (LRStateListHolder[]) cachedLrStateList[i];
                builder.Clear((LRState) lrStateList[i]);
                for(int j = 0, m = list.Length; j < m; j++) {
                    builder.Add(list[j].Symbol, GetLrAction(list[j].Index));
                }

                builder.Finish();
            }

            cachedLrStateList.Clear(true);
        }

        /// <summary>
        /// Gets an LR state from the index in the loaded lists.
        /// </summary>
        private LRState GetLrState(int index) {
            object obj = lrStateList[index];
            LRState state = obj as LRState;
            // Returns null while the slot still holds raw data, that is, before BuildLRStates has
            // run.
            return (state != null) ? state : null;
        }

        /// <summary>
        /// Gets an LR action from the index in the loaded lists.
        /// </summary>
        private LRAction GetLrAction(int index) {
            object obj = lrActionList[index];
            {
            LRAction action = obj as LRAction;
            if(action != null) {
                return action;
            }
            }

            object[] entry = (object[]) obj;
            Action kind = (Action) entry[0];
            LRAction result;
            switch(kind) {
            case Action.Reduce:
                // A reduce operand indexes the rule list; shift and goto operands index the LR
                // state list.
                result = new LRAction(kind, null, ruleList[(ushort) entry[1]]);
                break;
            case Action.Shift:
            case Action.Goto:
                result = new LRAction(kind, GetLrState((ushort) entry[1]), null);
                break;
            default:
                result = new LRAction(kind, null, null);
                break;
            }

            // Caching makes states that share an action index share one LRAction instance.
            lrActionList[index] = result;
            return result;
        }

        /// <summary>
        /// Add user selected states.
        /// </summary>
        private void AddSelectedLRStates(Grammar intoGrammar) {
            foreach(ushort[] entry in selectedLRStateList) {
                intoGrammar.InternalSelectLRState(GetLrState(entry[1]), entry[0]);
            }
        }

        /// <summary>
        /// Adds LR state marks.
        /// </summary>
        private void AddLRStateMarks(Grammar intoGrammar) {
            foreach(ushort[] array in lrStateMarks) {
                intoGrammar.InternalSetLRStateMark(GetLrState(array[0]), array[1]);
            }
        }

        /// <summary>
        /// Adds error message codes.
        /// </summary>
        private void AddErrorMessageCodes(Grammar intoGrammar) {
            if(errorMessageCodes != null) {
                for(int i = 0; i < errorMessageCodes.Length; i++) {
                    object[] array = (object[]) errorMessageCodes[i];
                    LRState state = GetLrState((ushort) array[0]);
                    int errorCode = (ushort) array[1];
                    // 65535 in the file means no code; mapped to -1, AddErrorCode ignores it.
                    if(errorCode == ushort.MaxValue) {
                        errorCode = -1;
                    }

                    // The null lookahead sets the state's default code.
                    intoGrammar.InternalAddErrorMessageCode(state, null, errorCode);
                    for(int j = 2; j < array.Length; ) {
                        ushort symbolIndex = (ushort) array[j++];
                        errorCode = (ushort) array[j++];
                        if(errorCode == ushort.MaxValue) {
                            errorCode = -1;
                        }

                        intoGrammar.InternalAddErrorMessageCode(state, symbolList[symbolIndex], errorCode);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Gets a grammar from a stream.
    /// </summary>
    public static Grammar FromStream(Stream stream) {
        if(stream == null) {
            throw new ArgumentNullException("stream");
        }

        // Disposing the reader and the buffered stream also closes the caller's stream.
        using(BufferedStream bufferedStream = new BufferedStream(stream, 4 * 4096 + 64)) {
            using(BinaryReader reader = new BinaryReader(bufferedStream, Encoding.UTF8)) {
                GrammarLoader context = new GrammarLoader();
                context.Load(reader);
                return context.Build();
            }
        }
    }

    /// <summary>
    /// Initializes an instance.
    /// </summary>
    internal Grammar(Symbol[] symbols) {
        // The array is cloned so the loader clearing symbolList afterward cannot empty the
        // grammar's symbols.
        this.symbols = (Symbol[]) symbols.Clone();
    }

    /// <summary>
    /// Symbol of special end-of-file.
    /// </summary>
    private Symbol specialSymbolEOF;

    /// <summary>
    /// Represents special error symbol.
    /// </summary>
    private Symbol specialSymbolError;
            
    /// <summary>
    /// Finishes creating items.
    /// </summary>
    internal void FinishCreate() {
        foreach(Symbol symbol in symbols) {
            switch(symbol.Type) {
            case SymbolType.End:
                this.specialSymbolEOF = symbol;
                break;
            case SymbolType.Error:
                this.specialSymbolError = symbol;
                break;
            default:
                continue;
            }

            // Stops once both are found; if a type appears more than once before that point, the
            // last one seen is kept.
            if(specialSymbolEOF != null && specialSymbolError != null) {
                break;
            }
        }
    }

    /// <summary>
    /// Gets an initial DFA state.
    /// </summary>
    public FAState InitDFAState {
        get {
            return initDfaState;
        }
    }

    /// <summary>
    /// Gets an initial LR state.
    /// </summary>
    public LRState InitLRState {
        get {
            return initLrState;
        }
    }

    /// <summary>
    /// Gets a symbol by the index.
    /// </summary>
    public Symbol GetSymbol(int index) {
        return symbols[index];
    }

    /// <summary>
    /// Gets a symbol by the special symbol type.
    /// </summary>
    /// <param name="symbol">A special symbol type.</param>
    public Symbol GetSymbol(SpecialSymbol symbol) {
        switch(symbol) {
        case SpecialSymbol.EOF:
            return this.specialSymbolEOF;
        case SpecialSymbol.Error:
            return this.specialSymbolError;
        default:
            throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// Gets a symbol by the name.
    /// </summary>
    /// <param name="name">A symbol name.</param>
    public Symbol GetSymbol(string name) {
        return GetSymbol(name, false, true);
    }

    /// <summary>
    /// Gets a symbol by the name whose option is specified.
    /// </summary>
    /// <param name="name">A symbol name.</param>
    /// <param name="ignoreSensitive">Whether or not ignore case sensitive.</param>
    /// <param name="throwIfNotExists">Whether or not throw when the symbol not exists.</param>
    public Symbol GetSymbol(string name, bool ignoreSensitive, bool throwIfNotExists) {
        Symbol result = null;
        foreach(Symbol symbol in symbols) {
            if(string.Compare(symbol.Name, name, ignoreSensitive, CultureInfo.InvariantCulture) == 0) {
                if(result != null) {
                    // The name is passed but the format string has no placeholder, so it does not
                    // appear in the message.
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "More than one symbol matches the specified name.", name), "name");
                }

                result = symbol;
            }
        }

        if(result == null && throwIfNotExists) {
            throw new ArgumentException(string.Format("No such symbol found. [{0}]", name));
        }

        return result;
    }

    /// <summary>
    /// Gets a first symbol which name and symbol type match at specified options.
    /// </summary>
    /// <param name="name">A symbol name.</param>
    /// <param name="ignoreSensitive">Whether or not ignore case sensitive.</param>
    /// <param name="throwIfNotExists">Whether or not throw when the symbol not exists.</param>
    /// <param name="terminal">Whether or not require the symbol to be terminal.</param>
    public Symbol GetSymbol(string name, bool ignoreSensitive, bool throwIfNotExists, bool terminal) {
        Symbol result = null;
        foreach(Symbol symbol in symbols) {
            // With terminal false, every symbol type is searched, the same as the three-argument
            // overload.
            if(!terminal || symbol.Type == SymbolType.Terminal) {
                if(string.Compare(symbol.Name, name, ignoreSensitive, CultureInfo.InvariantCulture) == 0) {
                    if(result != null) {
                        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "More than one symbol matches the specified name.", name), "name");
                    }

                    result = symbol;
                }
            }
        }

        if(result == null && throwIfNotExists) {
            throw new ArgumentException(string.Format("No such symbol found. [{0}]", name));
        }

        return result;
    }

    /// <summary>
    /// Gets an LR state selected by user with an index.
    /// </summary>
    /// <param name="key">An integer number to select.</param>
    public LRState GetLRState(int key) {
        return GetLRState(key, true);
    }

    /// <summary>
    /// Gets an LR state selected by user with an index.
    /// </summary>
    /// <param name="key">An integer number to select.</param>
    /// <param name="throwIfNotExists">Whether or not throw when the state not exists.</param>
    public LRState GetLRState(int key, bool throwIfNotExists) {
        LRState state = null;
        if(selectedLrStates != null) {
            selectedLrStates.TryGetValue(key, out state);
        }

        if(state == null && throwIfNotExists) {
            throw new ArgumentException();
        }

        return state;
    }

    /// <summary>
    /// Gets whether or not an LR has a number.
    /// </summary>
    public bool GetLRStateMark(LRState state, out int mark) {
        if(lrStateMarks != null && lrStateMarks.TryGetValue(state, out mark)) {
            return true;
        }

        mark = -1;
        return false;
    }

    /// <summary>
    /// Gets an error message code.
    /// </summary>
    public int GetErrorMessage(LRState state, Symbol lookaheadSymbol) {
        ErrorMessageSet errorMessage;
        if(errorMessageCodes != null && errorMessageCodes.TryGetValue(state, out errorMessage)) {
            return errorMessage[lookaheadSymbol];
        }

        return -1;
    }

    /// <summary>
    /// Adds an LR state made by the parser.
    /// </summary>
    internal void InternalSelectLRState(LRState lrState, int key) {
        if(selectedLrStates == null) {
            selectedLrStates = new Dictionary<int, LRState>();
        }
        
        LRState oldLRState;
        // Assigning the same state to the same key again is allowed; only a different state
        // throws.
        if(selectedLrStates.TryGetValue(key, out oldLRState)) {
            if(!object.ReferenceEquals(oldLRState, lrState)) {
                throw new ArgumentException(string.Format("Another state already assigned to the key #{0}.", key));
            }
        }
        else {
            selectedLrStates.Add(key, lrState);
        }
    }

    /// <summary>
    /// Sets an LR state mark made by the parser.
    /// </summary>
    internal void InternalSetLRStateMark(LRState lrState, int mark) {
        if(mark < 0) {
            throw new ArgumentOutOfRangeException("mark", "LR state mark is required to be non-negative value.");
        }

        if(lrStateMarks == null) {
            lrStateMarks = new Dictionary<LRState, int>();
        }

        // A later mark for the same state replaces the earlier one.
        lrStateMarks[lrState] = mark;
    }

    /// <summary>
    /// Adds an error message code made by the parser.
    /// </summary>
    internal void InternalAddErrorMessageCode(LRState lrState, Symbol lookaheadSymbol, int errorCode) {
        if(errorMessageCodes == null) {
            errorMessageCodes = new Dictionary<LRState, ErrorMessageSet>();
        }

        ErrorMessageSet errorMessage;
        if(!errorMessageCodes.TryGetValue(lrState, out errorMessage)) {
            errorMessage = new ErrorMessageSet();
            errorMessageCodes.Add(lrState, errorMessage);
        }

        errorMessage.AddErrorCode(lookaheadSymbol, errorCode);
    }
}
}
