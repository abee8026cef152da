namespace AlignToSurface.Entities.TopoSimplifierNS
{
    using System.Collections.Generic;

    /// <summary>
    /// The accessors of the simplifier's triangles and kept points.
    /// </summary>
    public partial class TopoSimplifier
    {
        private sealed partial class TriangleIndices
        {
            public IList<int> GetIndices()
            {
                return this._indices;
            }
        }

        private sealed partial class RTreeEntry
        {
            public int GetNewIndex()
            {
                return this._index;
            }
        }
    }
}
