namespace MELMEREN.Parser
{
    // FAState for deterministic finite automaton (DFA).

using System;

/// <summary>
/// Provides access to a DFA state.
/// </summary>
public class FAState {
    /// <summary>
    /// Represents prime number for hash computation.
    /// </summary>
    const int prime = 257;

    /// <summary>
    /// Represents symbol accepted by this state.
    /// </summary>
    public readonly Symbol Accepting;

    /// <summary>
    /// Represents DFA edges out of the state.
    /// </summary>
    internal FAEdge[] edges;

    /// <summary>
    /// Gets or sets DFA edges out of the state.
    /// </summary>
    internal FAEdge[] Edges {
        get {
            return edges;
        }
        set {
            edges = value;
        }
    }

    /// <summary>
    /// Represents a table of edges.
    /// </summary>
    private volatile FastArray<CacheItem>[] table;

    /// <summary>
    /// Represents an array of edge for brute-force search.
    /// </summary>
    private FastArray<FAEdge> bruteForceSearchArray;

    /// <summary>
    /// Represents a table size.
    /// </summary>
    private int tableSize;

    /// <summary>
    /// Builds the table.
    /// </summary>
    private void BuildTable() {
        // Locking on the instance stops two threads from building the table at once; the check
        // below makes the losing thread return.
        lock(this) {
            if(table != null) {
                return;
            }
            // estimates for table size.
            tableSize = 0;
            // Allocates five slots per character across all edges; for example 3 edges with 4
            // characters each give 12 * 5 = 60 buckets.
            for(int i = 0, n = edges.Length; i < n; i++) {
                tableSize += edges[i].Characters.Length;
            }

            // Zero characters give a zero size; the indexer checks tableSize before it computes a
            // modulo.
            tableSize *= 5;
            FastArray<CacheItem>[] newTable = new FastArray<CacheItem>[tableSize];
            for(int i = 0, n = edges.Length; i < n; i++) {
                string characters = edges[i].Characters;
                for(int j = 0, m = characters.Length; j < m; j++) {
                    char ch = characters[j];
                    // white spaces, any character of double quoted string or any character of single quoted string.
                    if(ch == (char) 0x01 || ch == (char) 0x02 || ch == (char) 0x03) {
                        if(bruteForceSearchArray == null) {
                            bruteForceSearchArray = new FastArray<FAEdge>(4);
                        }

                        if(bruteForceSearchArray.IndexOf(edges[i]) == -1) {
                            bruteForceSearchArray.Add(edges[i]);
                        }
                        break;
                    }

                    // The char is promoted to int, so the largest product, 65535 * 257, still fits
                    // without overflow. For example 'A' (65) gives 16705 % 60 = 25.
                    int index = (ch * prime) % tableSize;
                    FastArray<CacheItem> edgeList = newTable[index];
                    if(edgeList == null) {
                        edgeList = newTable[index] = new FastArray<CacheItem>(4);
                    }

                    CacheItem item = new CacheItem(ch, edges[i]);
                    // CacheItem equality compares the character and the edge reference, so the
                    // same pair is not stored twice.
                    if(edgeList.IndexOf(item) == -1) {
                        edgeList.Add(item);
                    }
                }
            }
            table = newTable;
        }
    }

    /// <summary>
    /// Initializes an instance.
    /// </summary>
    /// <param name="accepting">An accepting symbol for the state.</param>
    /// <param name="edges">DFA edges of the state.</param>
    public FAState(Symbol accepting, FAEdge[] edges) {
        this.edges = edges;
        this.Accepting = accepting;
    }

    /// <summary>
    /// Gets a next state with an input character.
    /// </summary>
    public FAState this[char c] {
        get {
            // The table is built lazily on first lookup, so states that are never reached never
            // pay for it.
            if(table == null) {
                BuildTable();
            }

            // Hashed characters are tried first; when several edges share a character, the edge
            // added first wins.
            if(tableSize != 0) {
                int index = (c * prime) % tableSize;
                FastArray<CacheItem> list = table[index];
                if(list != null) {
                    if(list.Count == 1) {
                        if(list[0].Character == c) {
                            return list[0].Edge.Target;
                        }
                    }
                    else {
                        for(int i = 0; i < list.Count; i++) {
                            CacheItem item = list[i];
                            if(item.Character == c) {
                                return item.Edge.Target;
                            }
                        }
                    }
                }
            }

            // Class edges are tried only when no literal character matched, in the order they were
            // first seen.
            if(bruteForceSearchArray != null) {
                for(int i = 0, n = bruteForceSearchArray.Count; i < n; i++) {
                    FAEdge edge = bruteForceSearchArray[i];
                    if(edge.Contains(c)) {
                        return edge.Target;
                    }
                }
            }

            // A null result means there is no transition for the character.
            return null;
        }
    }

    /// <summary>
    /// Represents the class for a cache item.
    /// </summary>
    private class CacheItem {
        /// <summary>
        /// Represents a character of the item.
        /// </summary>
        public char Character;

        /// <summary>
        /// Represents an edge of the item.
        /// </summary>
        public FAEdge Edge;

        /// <summary>
        /// Determines whether the object is equals to this object.
        /// </summary>
        /// <param name="obj">An object to test.</param>
        /// <returns>true if the object is same.</returns>
        public override bool Equals(object obj) {
            CacheItem item = obj as CacheItem;
            return item != null && item.Character == Character && object.ReferenceEquals(item.Edge, Edge);
        }

        /// <summary>
        /// Returns the hash code of the object.
        /// </summary>
        /// <returns>A 32-bit signed integer hash code.</returns>
        public override int GetHashCode() {
            // Uses only the character, which agrees with Equals because equal items always have
            // equal characters.
            return Character.GetHashCode();
        }

        /// <summary>
        /// Initializes an instance.
        /// </summary>
        /// <param name="character">Character of the item.</param>
        /// <param name="edge">Edge of the item.</param>
        public CacheItem(char character, FAEdge edge) {
            Character = character;
            Edge = edge;
        }
    }
}
}
