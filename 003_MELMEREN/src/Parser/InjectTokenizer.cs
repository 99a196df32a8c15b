/*
 * Lets callers push extra tokens in front of a wrapped tokenizer's output at any time. Injected
 * symbols sit in a singly linked FIFO queue, and Get hands them out in injection order, reading
 * from the wrapped tokenizer only while the queue is empty. Location and position come from the
 * wrapped tokenizer, so they ignore queued tokens.
 */
using System;
using System.Collections;

namespace MELMEREN.Parser
{
    public class InjectTokenizer : Tokenizer
    {
        private readonly Tokenizer tokenizer;
        /// <summary>
        /// headNode and tailNode are both null when the queue is empty and otherwise point at its
        /// first and last nodes.
        /// </summary>
        private QueueNode headNode;
        private QueueNode tailNode;

        public InjectTokenizer(Tokenizer tokenizer, params ParseSymbol[] symbols) :
            this(tokenizer, symbols != null ? symbols.GetEnumerator() : null) {}
        public InjectTokenizer(Tokenizer tokenizer, IEnumerator symbols)
        {
            if (tokenizer == null) throw new ArgumentNullException("tokenizer");

            this.tokenizer = tokenizer;
            InjectInternal(symbols);
        }
        private class QueueNode
        {
            public readonly ParseSymbol Symbol;
            public QueueNode Next;

            public QueueNode(ParseSymbol symbol)
            {
                if (symbol == null) throw new ArgumentNullException("symbol");

                this.Symbol = symbol;
            }
        }

        public override ParseLocation CurrentLocation
        {
            get { return tokenizer.CurrentLocation; }
        }

        public override int CurrentPosition
        {
            get { return tokenizer.CurrentPosition; }
        }
        
        public override ParseSymbol Get()
        {
            if (headNode != null)
            {
                ParseSymbol ret = headNode.Symbol;

                headNode = headNode.Next;
				// Clearing tailNode on the last dequeue keeps that invariant, so the next Inject
				// starts a fresh queue.
				if (headNode == null) tailNode = null;

                return ret;
            }
            return tokenizer.Get();
        }

        public void Inject(ParseSymbol symbol)
        {
            if (symbol == null) throw new ArgumentNullException("symbol");

            QueueNode node = new QueueNode(symbol);
            if (headNode != null)
            {
                tailNode.Next = node;
                tailNode = node;
            }
            else
                headNode = tailNode = node;
        }

        /// <summary>
        /// A null array is ignored here, while the IEnumerator overload rejects null.
        /// </summary>
        public void Inject(params ParseSymbol[] symbols)
        {
            InjectInternal(symbols != null ? symbols.GetEnumerator() : null);
        }

        public void Inject(IEnumerator symbols)
        {
            if (symbols == null) throw new ArgumentNullException("symbols");

            InjectInternal(symbols);
        }

        private void InjectInternal(IEnumerator symbols)
        {
            // Each element is cast to ParseSymbol and queued in turn; a null element throws from
            // Inject, and the elements before it stay queued.
            if (symbols != null)
                while (symbols.MoveNext())
                    Inject((ParseSymbol)symbols.Current);
        }

        protected internal override void ReduceAction(Rule rule, ParseSymbol lhsSymbol, ParseStack stack, ref ParseSymbol laSymbol)
        {
            base.ReduceAction(rule, lhsSymbol, stack, ref laSymbol);
            tokenizer.ReduceAction(rule, lhsSymbol, stack, ref laSymbol);
        }
    }
}
