/*
 * Models dotted names for code completion. A SimpleName holds an identifier and a list of type
 * arguments, a QualName links one SimpleName to the rest of the name through Tail, and GeneralName
 * heads that chain and adds an alias. Type argument lists come only from
 * TypeArgumentCollection.Create, which copies its input and returns the shared EmptyTypeArguments
 * when there are none. Walking Tail from a GeneralName until it is null gives the parts in order.
 */
namespace MELMEREN.CodeCompletion
{
    using System;
    using System.Collections;
    using System.Diagnostics;

    [DebuggerStepThrough]
    public sealed class SimpleName
    {
        private readonly string identifier;
        private readonly SimpleName.TypeArgumentCollection typeArguments;
        
        /// <summary>
        /// The other constructors chain here first, so a null identifier is rejected before their
        /// type arguments are read, and typeArguments starts as the empty list until they replace
        /// it.
        /// </summary>
        public SimpleName(string identifier)
        {
            if (identifier == null)
            {
                throw new ArgumentNullException("identifier");
            }
            this.identifier = identifier;
            this.typeArguments = SimpleName.TypeArgumentCollection.EmptyTypeArguments;
        }
        public SimpleName(string identifier, params ITypeLiteral[] typeArguments)
            : this(identifier)
        {
            if (typeArguments == null)
            {
                throw new ArgumentNullException("typeArguments");
            }
            this.typeArguments = SimpleName.TypeArgumentCollection.Create(typeArguments, 0, typeArguments.Length);
        }
        /// <summary>
        /// A null array or a bad range is rejected by Create rather than here.
        /// </summary>
        public SimpleName(string identifier, ITypeLiteral[] typeArguments, int index, int count)
            : this(identifier)
        {
            this.typeArguments = SimpleName.TypeArgumentCollection.Create(typeArguments, index, count);
        }
        /// <summary>
        /// The elements must be assignable to ITypeLiteral, because Create copies them into an
        /// ITypeLiteral array.
        /// </summary>
        public SimpleName(string identifier, ICollection typeArguments)
            : this(identifier)
        {
            this.typeArguments = SimpleName.TypeArgumentCollection.Create(typeArguments);
        }

        public string Identifier
        {
            get
            {
                return this.identifier;
            }
        }
        public SimpleName.TypeArgumentCollection TypeArguments
        {
            get
            {
                return this.typeArguments;
            }
        }

        [DebuggerStepThrough]
        public sealed class TypeArgumentCollection
        {
            public static SimpleName.TypeArgumentCollection Create(params ITypeLiteral[] typeArguments)
            {
                if (typeArguments == null)
                {
                    throw new ArgumentNullException("typeArguments");
                }
                return SimpleName.TypeArgumentCollection.Create(typeArguments, 0, typeArguments.Length);
            }
            public static SimpleName.TypeArgumentCollection Create(ITypeLiteral[] typeArguments, int index, int count)
            {
                if (typeArguments == null)
                {
                    throw new ArgumentNullException("typeArguments");
                }
                int length = typeArguments.Length;
                // index may equal the length only when count is zero. For example, with a length
                // of 3, index 3 and count 0 give the empty list, index 1 and count 2 copy elements
                // 1 and 2, and index 1 with count 3 fails because 4 > 3.
                if (index < 0 || index > length)
                {
                    throw new ArgumentOutOfRangeException("index");
                }
                if (count < 0 || index + count > length)
                {
                    throw new ArgumentOutOfRangeException("count");
                }
                // Every empty result is the same shared instance, so no new array is allocated for
                // it.
                if (count == 0)
                {
                    return SimpleName.TypeArgumentCollection.EmptyTypeArguments;
                }
                // Copying means later changes to the caller's array do not reach the collection.
                ITypeLiteral[] args = new ITypeLiteral[count];
                Array.Copy(typeArguments, index, args, 0, count);
                return new SimpleName.TypeArgumentCollection(args);
            }
            public static SimpleName.TypeArgumentCollection Create(ICollection typeArguments)
            {
                if (typeArguments == null)
                {
                    throw new ArgumentNullException("typeArguments");
                }
                int count = typeArguments.Count;
                if (count == 0)
                {
                    return SimpleName.TypeArgumentCollection.EmptyTypeArguments;
                }
                ITypeLiteral[] args = new ITypeLiteral[count];
                typeArguments.CopyTo(args, 0);
                return new SimpleName.TypeArgumentCollection(args);
            }

            public static readonly SimpleName.TypeArgumentCollection EmptyTypeArguments = new SimpleName.TypeArgumentCollection(new ITypeLiteral[0]);
            
            private ITypeLiteral[] arguments;
            

            /// <summary>
            /// Stores the array without copying it; each Create overload passes in an array that it
            /// has just built.
            /// </summary>
            private TypeArgumentCollection(ITypeLiteral[] typeArguments)
            {
                this.arguments = typeArguments;
            }

            
            public int Count
            {
                get
                {
                    return this.arguments.Length;
                }
            }

            public ITypeLiteral this[int index]
            {
                get
                {
                    // An index outside 0 to Count - 1 throws the array's IndexOutOfRangeException.
                    return this.arguments[index];
                }
            }

            /// <summary>
            /// Writes all Count elements starting at destination[index], so the destination needs
            /// that much room after index.
            /// </summary>
            public void CopyTo(ITypeLiteral[] destination, int index)
            {
                this.arguments.CopyTo(destination, index);
            }
        }
    }
    [DebuggerStepThrough]
    public class QualName
    {
        private readonly SimpleName name;
        /// <summary>
        /// The tail is not readonly, and the Tail setter can relink or cut the chain after
        /// construction; null marks the last part.
        /// </summary>
        private QualName tail;

        public QualName(SimpleName name)
            : this(name, null)
        {
        }
        /// <summary>
        /// The name is required, but the tail may be null for a single-part name.
        /// </summary>
        public QualName(SimpleName name, QualName tail)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            this.name = name;
            this.tail = tail;
        }

        public SimpleName Name
        {
            get
            {
                return this.name;
            }
        }
        public QualName Tail
        {
            get
            {
                return this.tail;
            }
            set
            {
                this.tail = value;
            }
        }
    }
    [DebuggerStepThrough]
    public sealed class GeneralName : QualName
    {
        /// <summary>
        /// The constructors without an alias store string.Empty here, never null.
        /// </summary>
        private readonly string alias;

        public GeneralName(SimpleName name)
            : this(string.Empty, name, null)
        {
        }
        public GeneralName(SimpleName name, QualName tail)
            : this(string.Empty, name, tail)
        {
        }
        public GeneralName(string alias, SimpleName name)
            : this(alias, name, null)
        {
        }
        /// <summary>
        /// Builds a dotted name from its parts, the first part at the head, such as the result of
        /// "System.Threading.ThreadAbortException".Split('.'). No part carries type arguments.
        /// </summary>
        public GeneralName(string[] identifiers)
            : this(string.Empty, new SimpleName(identifiers[0]), TailOf(identifiers))
        {
        }
        /// <summary>
        /// Builds the chain back to front so the parts keep their order. For {"System",
        /// "Threading", "X"}, i = 2 makes X with a null tail, and i = 1 makes Threading pointing to
        /// X. The head, identifiers[0], is set by the constructor. A one-element array gives null.
        /// The array must have at least one element, because the constructor reads identifiers[0].
        /// </summary>
        private static QualName TailOf(string[] identifiers)
        {
            QualName tail = null;
            for (int i = identifiers.Length - 1; i > 0; i--)
            {
                tail = new QualName(new SimpleName(identifiers[i]), tail);
            }
            return tail;
        }
        /// <summary>
        /// The base constructor runs first, so a null name is reported before a null alias.
        /// </summary>
        public GeneralName(string alias, SimpleName name, QualName tail)
            : base(name, tail)
        {
            if (alias == null)
            {
                throw new ArgumentNullException("alias");
            }
            this.alias = alias;
        }

        public string Alias
        {
            get
            {
                return this.alias;
            }
        }
    }
}
