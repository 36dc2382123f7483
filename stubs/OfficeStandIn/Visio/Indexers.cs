// Stand-in for the host program (Microsoft Visio), NOT the real Visio interop assembly.
// C# cannot declare COM-style indexed properties (shape.Cells["Width"], shape.CellsSRC[s, r, c]),
// so the stand-in's properties of that kind return one of these small indexer objects.
using System;

namespace Microsoft.Office.Interop.Visio.StandIn
{
    /// <summary>An indexed property with one index.</summary>
    public sealed class IndexedProperty<TIndex, TValue>
    {
        private readonly Func<TIndex, TValue> _get;

        internal IndexedProperty(Func<TIndex, TValue> get) { _get = get; }

        public TValue this[TIndex index] => _get(index);
    }

    /// <summary>An indexed property with two indices.</summary>
    public sealed class IndexedProperty<TIndex1, TIndex2, TValue>
    {
        private readonly Func<TIndex1, TIndex2, TValue> _get;

        internal IndexedProperty(Func<TIndex1, TIndex2, TValue> get) { _get = get; }

        public TValue this[TIndex1 index1, TIndex2 index2] => _get(index1, index2);
    }

    /// <summary>An indexed property with three indices.</summary>
    public sealed class IndexedProperty<TIndex1, TIndex2, TIndex3, TValue>
    {
        private readonly Func<TIndex1, TIndex2, TIndex3, TValue> _get;

        internal IndexedProperty(Func<TIndex1, TIndex2, TIndex3, TValue> get) { _get = get; }

        public TValue this[TIndex1 index1, TIndex2 index2, TIndex3 index3] => _get(index1, index2, index3);
    }
}
