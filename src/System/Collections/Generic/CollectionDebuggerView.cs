/*
 * Presents a collection, or a collection of key-value pairs, to the debugger as a flat array. Each
 * class keeps the collection passed to its constructor and builds a new snapshot array on every
 * read of Items.
 */
using System.Diagnostics;

namespace System.Collections.Generic
{
    internal sealed class CollectionDebuggerView<T>
    {
        private readonly ICollection<T> c;

        public CollectionDebuggerView(ICollection<T> col)
        {
            this.c = col;
        }

        /// <summary>
        /// RootHidden makes the debugger list the array's elements directly instead of under an
        /// Items node.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        public T[] Items
        {
            get
            {
                // Sized from Count at read time, so CopyTo from index 0 fills it exactly.
                T[] a = new T[this.c.Count];
                this.c.CopyTo(a, 0);
                return a;
            }
        }
    }

    internal sealed class CollectionDebuggerView<T, U>
    {
        private readonly ICollection<KeyValuePair<T, U>> c;

        public CollectionDebuggerView(ICollection<KeyValuePair<T, U>> col)
        {
            this.c = col;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        public KeyValuePair<T, U>[] Items
        {
            get
            {
                KeyValuePair<T, U>[] a = new KeyValuePair<T, U>[this.c.Count];
                this.c.CopyTo(a, 0);
                return a;
            }
        }
    }
}
