using System;
using System.Diagnostics;
using System.Text;

namespace MELMEREN.Parser
{
    /// <summary>
    /// Represents the parse stack.
    /// </summary>
    /// <remarks>
    /// <para>A <see cref="ParseStack"/> stack is associated with a <see cref="Parser.ParseRun"/>. The documentation of that
    /// method contains more information about where it is used and how it behaves differently from
    /// a regular LIFO stack.</para>
    /// </remarks>
    [DebuggerStepThrough]
    public class ParseStack
    {
        /// <summary>
        /// Owning run; Push and Pop report every change to its parser, so it must be set before the
        /// first push.
        /// </summary>
        private Parser.ParseRun run;

        private int storageCount;
        /// <summary>
        /// Starts as the shared empty array; the first Push replaces it with an 8-slot array rather
        /// than writing into it.
        /// </summary>
        private ParseSymbol[] storage = ParseSymbol.EmptyArray;

        public ParseStack(Parser.ParseRun run)
        {
            this.run = run;
        }

        /// <summary>
        /// Gets the <see cref="ParseSymbol"/> at the specified index.
        /// </summary>
        /// <value>The <see cref="ParseSymbol"/> at the specified index.</value>
        /// <exception cref="System.ArgumentOutOfRangeException">The index is out of range.</exception>
        public ParseSymbol this[int index]
        {
            get
            {
                if (index < 0 || index >= storageCount) throw new ArgumentOutOfRangeException("index");
                return storage[index];
            }
        }

        /// <summary>
        /// Gets the <see cref="ParseSymbol"/> that corresponds to the specified rule and a right-hand-side index.
        /// </summary>
        /// <param name="rule">A <see cref="Rule"/> object.</param>
        /// <param name="index"><paramref name="rule"/> will be reduced at <paramref name="index"/> elements from the
        /// stack top. The range must be valid for the current <see cref="ParseStack"/>.</param>
        /// <value>The <see cref="ParseSymbol"/> that corresponds to the specified rule and a right-hand-side index.</value>
        /// <exception cref="System.ArgumentNullException"><paramref name="rule"/> is null.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">The index plus <paramref name="rule"/>'s right-hand-side
        /// count is out of range.</exception>
        public ParseSymbol this[Rule rule, int index]
        {
            get
            {
                if (rule == null) throw new ArgumentNullException("rule");

                // Turns a right-hand-side index into an absolute slot. Example: 10 symbols on the
                // stack and a rule with RhsCount 3 map index 0 to slot 7 and index 2 to slot 9,
                // the top.
                index += storageCount - rule.RhsCount;
                if (index < 0 || index >= storageCount) throw new ArgumentOutOfRangeException("index");
                return storage[index];
            }
        }

        /// <summary>
        /// Gets the number of elements currently on the stack.
        /// </summary>
        /// <value>The number of elements currently on the stack.</value>
        public int Count
        {
            get { return storageCount; }
        }

        /// <summary>
        /// Same mapping as the rule indexer, but reports whether the slot exists instead of
        /// throwing.
        /// </summary>
        public bool SymbolExists(Rule rule, int index)
        {
            if (rule == null) throw new ArgumentNullException("rule");

            lock (this)
            {
                index += storageCount - rule.RhsCount;
                return index >= 0 && index < storageCount;
            }
        }

        /// <summary>
        /// Clears the storage slots above the top of the stack.
        /// </summary>
        public void Flush()
        {
            // Slots above the top keep references to popped symbols until this is called; Pop
            // never clears them.
            Array.Clear(storage, storageCount, storage.Length - storageCount);
        }

        public void Push(ParseSymbol symbol)
        {
            if (symbol == null) throw new ArgumentNullException("symbol");

            // Grows by doubling, so a full stack of 8 becomes 16; an empty array jumps straight to
            // 8 because doubling zero would not grow it.
            if (storageCount == storage.Length)
            {
                if (storageCount <= 0) storage = new ParseSymbol[8];
                else
                {
                    ParseSymbol[] newStorage = new ParseSymbol[storageCount * 2];
                    Array.Copy(storage, 0, newStorage, 0, storageCount);
                    storage = newStorage;
                }
            }

            // The symbol is stored before the callbacks run, so both callbacks already see it on
            // the stack.
            storage[storageCount++] = symbol;
            symbol.OnPushed(run);
            run.Parser.OnStackPush(run, symbol);
        }

        /// <summary>
        /// Pops the specified number of elements off the stack.
        /// </summary>
        /// <param name="count">The number of elements to pop of the stack.</param>
        /// <exception cref="System.ArgumentOutOfRangeException">The <paramref name="count"/> is out of range.</exception>
        public void Pop(int count)
        {
            if (count < 0 || count > storageCount) throw new ArgumentOutOfRangeException("count");

            // The parser is notified before any symbol is removed, so the popped symbols are still
            // readable inside OnStackPop.
            run.Parser.OnStackPop(run, count);
            // Pops top-down; each symbol gets OnPopped after the count has dropped below it. A
            // count of zero does nothing but notify.
            int i = storageCount - count;
            while (i < storageCount) storage[--storageCount].OnPopped(run);
        }

        /// <summary>
        /// Clears the stack.
        /// </summary>
        public void Clear()
        {
            Pop(Count);
        }

        /// <summary>
        /// Peeks at the top element of the stack.
        /// </summary>
        /// <returns>The top element of the stack.</returns>
        public ParseSymbol Peek()
        {
            // Returns null on an empty stack instead of throwing, unlike the indexers.
            return storageCount <= 0 ? null : storage[storageCount - 1];
        }

        /// <summary>
        /// Compiled away unless PARSER_DEBUGGING is defined, including the call sites.
        /// </summary>
        [Conditional("PARSER_DEBUGGING")]
        public void PrintStack()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < storageCount; i++)
            {
                ParseSymbol symbol = storage[i];
                // Terminals show their text data, nonterminals their symbol name.
                sb.AppendFormat(" {0}", symbol.Symbol.Type == SymbolType.Terminal ? symbol.Data : symbol.Symbol.Name);
            }
        }
    }
}
